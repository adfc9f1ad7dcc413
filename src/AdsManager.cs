/*
 * Keeps one persistent component that shows a Unity Ads placement and, when the result arrives,
 * reports it to analytics and invokes the stored reward event or the fallback. ShowRewardedAd
 * stores the event before calling Advertisement.Show and HandleShowResult reads it, so only one
 * request is tracked at a time.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;

    public AdsShow currentCaller;
    public UnityEvent currentFallback;

    UnityEvent currentEvent;

    /// <summary>
    /// A second copy destroys its own object, leaving the first copy as instance.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Only logs when the placement is not ready; the fallback is stored only when no caller is
    /// given.
    /// </summary>
    public void ShowRewardedAd(UnityEvent rewardedEvent, string adsType, AdsShow caller = null, UnityEvent fallbackEvent = null) {

        if (Advertisement.IsReady(adsType))
        {
            if (caller != null)
            {
                currentCaller = caller;
            }
            else if (fallbackEvent != null)
            {
                currentFallback = fallbackEvent;
            }
            currentEvent = rewardedEvent;
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show(adsType, options);
            return;
        }

        Debug.Log(adsType + "doesn`t ready");
    }

    private void HandleShowResult(ShowResult result)
    {
        // Finished and Skipped both invoke the reward event, and Failed invokes only the fallback.
        // After any result the caller and fallback are cleared, but the reward event is not.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                AnaliticsEventsManager.SendEvent("AdsWatched");
                currentEvent.Invoke();
                break;

            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                AnaliticsEventsManager.SendEvent("AdsWatched");
                currentEvent.Invoke();
                break;

            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                AnaliticsEventsManager.SendEvent("AdsFailed");
                if (currentFallback != null)
                {
                    currentFallback.Invoke();
                }
                break;
        }
        currentCaller = null;
        currentFallback = null;
    }
}
