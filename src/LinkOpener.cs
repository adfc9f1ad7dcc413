/*
 * Opens the privacy policy page through Application.OpenURL when PrivacyClick is called.
 */
using UnityEngine;

public class LinkOpener : MonoBehaviour
{
    public void PrivacyClick()
    {
        Application.OpenURL("http://studio.example/privacy-policy");
    }
}
