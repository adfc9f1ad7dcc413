using UnityEngine;

public class TutorialController : MonoBehaviour
{
    public static TutorialController instance;

    /// <summary>
    /// Indexed by TutorState; the NONE slot may stay empty.
    /// </summary>
    public GameObject[] steps;

    private void Awake()
    {
        instance = this;
    }

    public void ShowTutorStep(TutorState state)
    {
        for (int i = 0; i < steps.Length; i++)
            if (steps[i] != null)
                steps[i].SetActive(i == (int)state);
    }
}
