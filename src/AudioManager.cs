using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Single audio player for the scene. The static methods go through instance, so they throw if
/// called before Awake has run.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Список стандартных часто вызываемых звуков. В инспекторе подписываются именно в такой последовательности.
    /// Логика позиционирования звуков подразумевает, что стоит пользоваться именно этим списком по идентификатору.
    /// Желательно добавлять новый звук с стоку слота с аналогичным действием.
    /// </summary>
    [Header("Sounds")]
    public SoundSlots soundSlots;

    /// <summary>
    /// Список стандартной музыки. В инспекторе подписываются именно в такой последовательности.
    /// Логика позиционирования музыки подразумевает, что стоит пользоваться именно этим списком по идентификатору.
    /// При добавлении музыкальный фай принято добвлять в конец списка.
    /// </summary>
    [Header("Music")]
    public MusicSlots musicSlots;

    [Header("Sources")] 
    [SerializeField]
    private AudioSource musicSource;
    [SerializeField]
    private AudioSource soundSource;
    [SerializeField]
    private AudioSource soundSource1;
    [SerializeField]
    private AudioSource soundSource2;

    public AudioMixer MasterMixer;

    /// <summary>
    /// Статичная ссылка на экземпляр класса AudioManager. Доступно для обращения из любого места программы.
    /// </summary>
    public static AudioManager instance;

    /// <summary>
    /// Прикрепление ссылки instance к самому классу.
    /// </summary>
    private void Awake()
    {
        // Each Awake overwrites the reference, so if there are two AudioManagers, the one woken
        // last is used.
        instance = this;
    }

    /// <summary>
    /// Воспроизведение звука по идентификатору. 
    /// При необходимости написание перегрузки метода с последеющим подстановлением ссылки на аудиоисточник.
    /// </summary>
    /// <param name="soundID">Перечисляемый тип SoundID - идентификатор звука для воспроизведения.</param>
    public static void PlaySound(SoundID soundID)
    {
        // The enum value is used as the list index, so SoundID order must match the clip order in
        // soundSlots.sounds. An out-of-range value throws.
        AudioManager.instance.soundSource.PlayOneShot(instance.soundSlots.sounds[(int)soundID]);
    }

    /// <summary>
    /// Воспроизведение звука по идентификатору. 
    /// При необходимости написание перегрузки метода с последеющим подстановлением ссылки на аудиоисточник.
    /// </summary>
    /// <param name="soundID">Перечисляемый тип SoundID - идентификатор звука для воспроизведения.</param>
    public static void PlaySound1(SoundID soundID)
    {
        // While soundSource1 is still playing the request is dropped, not queued, so sounds on
        // this source never overlap.
        if(!AudioManager.instance.soundSource1.isPlaying)
        AudioManager.instance.soundSource1.PlayOneShot(instance.soundSlots.sounds[(int)soundID]);
    }

    public static void PlaySound2(SoundID soundID)
    {
        AudioManager.instance.soundSource2.PlayOneShot(instance.soundSlots.sounds[(int)soundID]);
    }

    /// <summary>
    /// Воспроизведение музыки по идентификатору. 
    /// При необходимости написание перегрузки метода с последеющим подстановлением ссылки на аудиоисточник.
    /// </summary>
    /// <param name="musicID">Перечисляемый тип musicID - идентификатор фоновой музыки для воспроизведения.</param>
    public static void PlayMusic(MusicID musicID)
    {
        // Play restarts the track from the start even if the same clip is already playing. Only
        // one music track plays at a time.
        AudioManager.instance.musicSource.clip = instance.musicSlots.music[(int)musicID];
        AudioManager.instance.musicSource.Play();
    }

    /// <summary>
    /// Метод переключения громкости звука (когда off - false) Активт из UI компонента Button->On Click.
    /// </summary>
    public bool SwitchSoundVolume()
    {
        // Returns the new state, where true means on. Callers use it to pick which icon to show.
        bool state = !Data.SoundVolume;
        Data.SoundVolume = state;
        return state;        
    }

    /// <summary>
    /// Метод переключения громкости музыки (когда off - false) Активт из UI компонента Button->On Click.
    /// </summary>
    public bool SwitchMusicVolume()
    {
        bool state = !Data.MusicVolume;
        Data.MusicVolume = state;
        return state;
    }

    private void Start()
    {
        _ = Data.SoundVolume;
        _ = Data.MusicVolume;
    }

    /// <summary>
    /// Takes a plain int so it can be chosen in a UI event in the inspector. The number is an index
    /// into soundSlots.sounds.
    /// </summary>
    public void PlaySound(int soundID)
    {
        soundSource.PlayOneShot(soundSlots.sounds[soundID]);
    }
}
