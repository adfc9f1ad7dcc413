/*
 * Links a button to a rewarded ad: a click asks AdsManager.instance to show the chosen placement
 * with this component as caller. Every frame, the button and its two waiter objects are updated to
 * match whether that placement is ready.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AdsShow : MonoBehaviour
{
    public enum AdsType { rewardedVideo, video};
    Button button;
    [SerializeField]  UnityEvent rewardedEvent;
    [SerializeField] GameObject waiter;
    [SerializeField] GameObject waiterActive;
    [SerializeField] AdsType adsType;
    public Button fallbackButton;
    /// <summary>
    /// Maps the enum to the placement id string; any other value gives an empty string.
    /// </summary>
    string getStringType(AdsType adsType)
    {
        switch (adsType)
        {
            case AdsType.rewardedVideo:
                return "rewardedVideo";
            case AdsType.video:
                return "video";
        }

        return "";
    }
    void Start()
    {
        button = gameObject.GetComponent<Button>();
        button.onClick.AddListener(()=> AdsManager.instance.ShowRewardedAd(rewardedEvent, getStringType(adsType), this));
    }
    private void Update()
    {
        // Checked every frame, so a change in readiness shows without any event.
        if (Advertisement.IsReady(getStringType(adsType))) {
            button.interactable = true;
            waiter.SetActive(false);
            waiterActive.SetActive(true);
        }
        else
        {
            button.interactable = false;
            waiter.SetActive(true);
            waiterActive.SetActive(false);
        }
    }
}
