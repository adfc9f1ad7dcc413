/*
 * Loads the scene named MetaScene 10.5 seconds after Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadMetaScene : MonoBehaviour
{
    public void Start()
    {
        // Invoke finds the method by name, so this string must match LoadMeta exactly.
        Invoke("LoadMeta", 10.5f);
    }

    public void LoadMeta()
    {
        SceneManager.LoadScene("MetaScene");
    }
}
