/*
 * Loads a scene by build index additively and asynchronously, keeping the scenes already open;
 * instance points at the object whose Awake ran last.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneLoader : MonoBehaviour
{
    public int sceneIndex;
    public static SceneLoader instance;

    public void Awake()
    {
        instance = this;
    }

    public void LoadSceneAdditive(int index)
    {
        Debug.Log(index);
        SceneManager.LoadSceneAsync(index, LoadSceneMode.Additive);
    }
}
