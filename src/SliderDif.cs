/*
 * Exposes a UI Slider through a static instance assigned in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderDif : MonoBehaviour
{
    public static SliderDif instance;
    public Slider slider;

    private void Awake()
    {
        instance = this;
    }
}
