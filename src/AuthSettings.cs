/*
 * Shows sign-in or log-out controls for the current AuthController user and forwards button clicks
 * to it. UpdateUI offers the Google and Facebook buttons when nobody is signed in or the user is
 * anonymous. It shows log-out only for a signed-in, non-anonymous user and labels that user by
 * email, or by user id when the email is empty.
 */
using TMPro;
using UnityEngine;

public class AuthSettings : MonoBehaviour
{

    [SerializeField]
    private GameObject googleSignIn;

    [SerializeField]
    private GameObject facebookSignIn;

    [SerializeField]
    private GameObject logOut;
    public TextMeshProUGUI uId;

    private bool signedIn, isAnon;

    public void UpdateUI()
    {
        signedIn = AuthController.instance.user != null;
        isAnon = false;

        if (signedIn)
        {
            isAnon = AuthController.instance.user.IsAnonymous;

        }

        googleSignIn.SetActive(!signedIn || (signedIn && isAnon));
        facebookSignIn.SetActive(!signedIn || (signedIn && isAnon));

        logOut.SetActive(signedIn && !isAnon);


        // With no user the label is not touched and keeps whatever text it had before.
        if (signedIn)
        {
            if (string.IsNullOrEmpty(AuthController.instance.user.Email))
                uId.text = "UserId: " + AuthController.instance.user.UserId;
            else
                uId.text = AuthController.instance.user.Email;
        }
    }

    public void SignInGoogle()
    {
        AuthController.instance.GoogleSignIn_Click();
    }

    public void SignInFacebook()
    {
        AuthController.instance.FacebookSignIn_Click();
    }

    public void LogOut()
    {
        AuthController.instance.Logout_Click();
    }

}
