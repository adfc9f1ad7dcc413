/*
 * One point on a level path: marks the player's current level, shows an optional reward sprite,
 * and can switch the point to the big chip image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PathUI : MonoBehaviour
{
    public Image rewardImage;
    public Sprite bigChip;
    public GameObject player, reward;
    public Transform point;

    public void Init(int x, Sprite rewardSprite = null)
    {
        // The player marker appears only on the point whose x equals the saved level.
        if (x == Data.saver.level)
            player.SetActive(true);
        else
            player.SetActive(false);

        reward.SetActive(rewardSprite != null);
        if (rewardSprite != null)
            rewardImage.sprite = rewardSprite;

        // Seeds Unity's global random generator with x, so random calls after Init repeat for the
        // same point.
        Random.seed = x;
    }

    public void BigChip()
    {
        // The point is resized to the sprite's native pixel size.
        point.gameObject.GetComponent<Image>().sprite = bigChip;
        point.gameObject.GetComponent<Image>().rectTransform.sizeDelta = bigChip.rect.size;
    }
}
