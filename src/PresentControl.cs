/*
 * Switches the play-button view and the present view on Data.saver.needTook, and lets a present be
 * opened for its stage reward. The static instance points at the object whose Awake ran last.
 */
using UnityEngine;

public class PresentControl : MonoBehaviour
{
    public static PresentControl instance;

    public GameObject playButtonGO;
    public GameObject playPresentGO;
    public GameObject presentOnLocation;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        // When needTook is true, the play button and the on-location present are hidden and the
        // present button is shown; when false, the reverse.
        playButtonGO.SetActive(!Data.saver.needTook);
        presentOnLocation.SetActive(!Data.saver.needTook);

        playPresentGO.SetActive(Data.saver.needTook);
    }

    /// <summary>
    /// Clears the tutorial step, shows the reward popup, calls GetStageReward, then refreshes the
    /// stage scale, in that order.
    /// </summary>
    public void OpenPresent()
    {
        TutorialController.instance.ShowTutorStep(TutorState.NONE);
        PopUpManager.instance.Show(GameState.Reward);
        Data.consts.GetStageReward();
        LevelManager.instance.stageScale.SetNewAmount();
    }
}
