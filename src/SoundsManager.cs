/*
 * Serializable holders for arrays of audio clips, so sound and music slots can be edited in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using KHD;

    [System.Serializable]
    public class SoundSlots
    {
        public AudioClip[] sounds;
    }

    [System.Serializable]
    public class MusicSlots
    {
        public AudioClip[] music;
    }
