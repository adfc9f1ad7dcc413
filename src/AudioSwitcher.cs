/*
 * Keeps paired on/off indicator objects for sound and music in step with the audio settings. Start
 * sets them from the saved flags. The two Change methods flip a setting through the AudioManager
 * singleton and show the object that matches the state it returns, so AudioManager's Awake must
 * have run before either is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioSwitcher : MonoBehaviour
{
    public GameObject SoundOn;
    public GameObject SoundOff;
    public GameObject MusicOn;
    public GameObject MusicOff;

    // Start is called before the first frame update
    void Start()
    {
        if (Data.saver.isSoundOn)
        {
            SoundOn.SetActive(true);
            SoundOff.SetActive(false);
        }
        else
        {
            SoundOff.SetActive(true);
            SoundOn.SetActive(false);
        }

        if (Data.saver.isMusicOn)
        {
            MusicOn.SetActive(true);
            MusicOff.SetActive(false);
        }
        else
        {
            MusicOff.SetActive(true);
            MusicOn.SetActive(false);
        }

    }

    public void ChangeTermSound()
    {
        // SwitchSoundVolume returns the state after the toggle, so true means sound is now on and
        // SoundOn is shown.
        if (AudioManager.instance.SwitchSoundVolume())
        {
            SoundOn.SetActive(true);
            SoundOff.SetActive(false);           
        }
        else
        {
            SoundOff.SetActive(true);
            SoundOn.SetActive(false);         
        }
    }

    public void ChangeTermMusic()
    {
        if (AudioManager.instance.SwitchMusicVolume())
        {
            MusicOn.SetActive(true);
            MusicOff.SetActive(false);            
        }
        else
        {
            MusicOff.SetActive(true);
            MusicOn.SetActive(false);           
        }
    }

}
