/*
 * Loads the scene named "MetaScene" in the background and mirrors its progress on a fill image.
 * Start waits 0.1 seconds, then a coroutine polls the load each frame, holding scene activation
 * until loading reaches 0.9. Only then does it fill the bar to 1 and let the scene switch in.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class PreloadManager : MonoBehaviour
{
    public Image LoadingBar;
    private bool isLoadedMain = false;
    private bool isClicked = false;

    // Start is called before the first frame update
    void Start()
    {
        // The method is looked up by its string name, so renaming StartLoading without changing
        // this string silently stops loading.
        Invoke("StartLoading", .1f);
    }

    void StartLoading()
    {
        StartCoroutine(LoadAsyncMain());
    }

    IEnumerator LoadAsyncMain()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("MetaScene");

        // With activation held back, Unity stops reported progress at 0.9, which is why the loop
        // below ends there rather than at 1.
        asyncLoad.allowSceneActivation = false;

        while (asyncLoad.progress < 0.9f)
        {
            // The bar only moves forward, so a progress value lower than the current fill leaves
            // it unchanged.
            if (asyncLoad.progress > LoadingBar.fillAmount)
                LoadingBar.fillAmount = asyncLoad.progress;

            yield return null;
        }
        yield return null;
        LoadingBar.fillAmount = 1.0f;
        isLoadedMain = true;
        asyncLoad.allowSceneActivation = true;
    }
}
