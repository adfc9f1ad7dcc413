using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook.Unity;
using Firebase.Auth;
using Firebase.Extensions;
using Google;
using UnityEngine;

/// <summary>
/// Signs the player in with Firebase: anonymously at start, or with a Google or Facebook account;
/// the settings panel is refreshed after every change.
/// </summary>
public class AuthController : MonoBehaviour
{
    public static AuthController instance;

    public FirebaseUser user;

    private FirebaseAuth auth;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        auth = FirebaseAuth.DefaultInstance;
        // Firebase keeps the signed-in user across scene loads; only a new session signs in anonymously.
        user = auth.CurrentUser;
        if (user == null)
            auth.SignInAnonymouslyAsync().ContinueWithOnMainThread(OnSignedIn);
        else
            UpdateUI();
    }

    public void GoogleSignIn_Click()
    {
        // A failed or cancelled Google step never reaches Firebase, so the current user and panel
        // stay as they were.
        GoogleSignIn.DefaultInstance.SignIn().ContinueWithOnMainThread(task =>
        {
            if (task.IsFaulted || task.IsCanceled)
            {
                Debug.LogError("Google sign-in failed: " + task.Exception);
                return;
            }
            auth.SignInWithCredentialAsync(GoogleAuthProvider.GetCredential(task.Result.IdToken, null)).ContinueWithOnMainThread(OnSignedIn);
        });
    }

    public void FacebookSignIn_Click()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile", "email" }, result =>
        {
            // A cancelled login has no error text but also no access token, so both are checked.
            if (!string.IsNullOrEmpty(result.Error) || result.AccessToken == null)
            {
                Debug.LogError("Facebook sign-in failed: " + result.Error);
                return;
            }
            auth.SignInWithCredentialAsync(FacebookAuthProvider.GetCredential(result.AccessToken.TokenString)).ContinueWithOnMainThread(OnSignedIn);
        });
    }

    public void Logout_Click()
    {
        // The player stays signed out until the next Start, since the anonymous sign-in only runs
        // there.
        auth.SignOut();
        user = null;
        UpdateUI();
    }

    /// <summary>
    /// Runs on the main thread; on failure, user and the panel keep their previous state.
    /// </summary>
    void OnSignedIn(Task<FirebaseUser> task)
    {
        if (task.IsFaulted || task.IsCanceled)
        {
            Debug.LogError("Sign-in failed: " + task.Exception);
            return;
        }
        user = task.Result;
        UpdateUI();
    }

    void UpdateUI()
    {
        // Passing true also finds an inactive panel, so a hidden settings screen is refreshed too;
        // with no panel nothing happens.
        AuthSettings settings = FindObjectOfType<AuthSettings>(true);
        if (settings != null)
            settings.UpdateUI();
    }
}
