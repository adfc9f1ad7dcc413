/*
 * Scene singleton that shows and hides popups by using a GameState value as the index into
 * popUpSlots.popUps, so that array must follow the enum's order; empty slots are skipped.
 */
using UnityEngine;

public class PopUpManager : MonoBehaviour
{
    public static PopUpManager instance;

    [Header("PopUps")]
    public PopUpSlots popUpSlots;

    /// <summary>
    /// The last PopUpManager to run Awake becomes the static instance.
    /// </summary>
    public void Awake()
    {
        instance = this;
    }
    public void Show(GameState pt)
    {
        GameObject g = popUpSlots.popUps[(int)pt];
        if (g)
            g.SetActive(true);
    }
    public void Close(GameState pt)
    {
        GameObject g = popUpSlots.popUps[(int)pt];
        if (g)
            g.SetActive(false);
    }
    public void CloseAll()
    {
       
        for (int i = 0; i < popUpSlots.popUps.Length; i++)
        {
            GameObject g = popUpSlots.popUps[i];
           
            if (g)
                g.SetActive(false);
        }
    }
    public GameObject GetPopUpObject(GameState pt)
    {
        return popUpSlots.popUps[(int)pt];
    }
}
