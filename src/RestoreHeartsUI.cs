/*
 * Each frame, copies RestoreHearts.instance.Countdown into this object's TextMeshProUGUI, or into
 * its legacy Text when no TextMeshProUGUI exists.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RestoreHeartsUI : MonoBehaviour
{
    TextMeshProUGUI tmText;
    Text text;

    void Start()
    {
        tmText = GetComponent<TextMeshProUGUI>();
        text = GetComponent<Text>();
    }

    void Update()
    {
        if (tmText != null)
            tmText.text = RestoreHearts.instance.Countdown;
        else if(text != null)
            text.text = RestoreHearts.instance.Countdown;
    }
}
