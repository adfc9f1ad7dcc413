using System.IO;
using UnityEngine;

/// <summary>
/// Scene object holding the game's assets; the first to wake loads the save.
/// </summary>
public class Data : MonoBehaviour
{
    public static Consts consts;
    public static Saver saver;

    [SerializeField] Consts constsAsset;
    [SerializeField] Saver saverAsset;

    public static string SavePath => Path.Combine(Application.persistentDataPath, "save.json");

    private void Awake()
    {
        consts = constsAsset;
        saver = saverAsset;
        // A first run has no save file and starts from a reset saver.
        if (File.Exists(SavePath))
            JsonUtility.FromJsonOverwrite(File.ReadAllText(SavePath), saver);
        else
            saver.Reset();
        saver.AfterLoad();
    }

    public static float GameSpeed()
    {
        return consts.gameSpeed;
    }

    /// <summary>
    /// Reading applies the saved flag to the mixer (0 dB on, -80 dB off); writing saves and applies it.
    /// </summary>
    public static bool SoundVolume
    {
        get { return Apply("SoundVolume", saver.isSoundOn); }
        set
        {
            saver.isSoundOn = value;
            consts.SaveData();
            Apply("SoundVolume", value);
        }
    }

    public static bool MusicVolume
    {
        get { return Apply("MusicVolume", saver.isMusicOn); }
        set
        {
            saver.isMusicOn = value;
            consts.SaveData();
            Apply("MusicVolume", value);
        }
    }

    static bool Apply(string parameter, bool on)
    {
        AudioManager.instance.MasterMixer.SetFloat(parameter, on ? 0f : -80f);
        return on;
    }
}
