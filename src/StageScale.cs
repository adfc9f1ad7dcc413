using UnityEngine;

/// <summary>
/// The map's path of the current stage: a node per level, the last one bigger and showing the reward.
/// </summary>
public class StageScale : MonoBehaviour
{
    public PathUI pathPrefab;
    public Transform content;
    public Sprite rewardSprite;

    void Start()
    {
        SetNewAmount();
    }

    public void SetNewAmount()
    {
        for (int i = content.childCount - 1; i >= 0; i--)
            Destroy(content.GetChild(i).gameObject);

        GameStage stage = Data.consts.locations[Data.saver.location].gameStages[Data.saver.stage];
        for (int i = 0; i < stage.levels.Length; i++)
        {
            PathUI node = Instantiate(pathPrefab, content);
            if (i == stage.levels.Length - 1)
            {
                node.Init(i, rewardSprite);
                node.BigChip();
            }
            else
                node.Init(i);
        }
    }
}
