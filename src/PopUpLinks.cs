/*
 * Per-popup references and button handlers; ClosePopUp only hides the popup so it can be shown
 * again, while GetReward fires OnGot and then destroys it.
 */
using TMPro;
using UnityEngine;

public class PopUpLinks : MonoBehaviour
{
    public Transform Targets;
    public TextMeshProUGUI LevelTMP;
    public delegate void OnGotClick();
    public OnGotClick OnGot;
    public Transform PetsParent;
    public GameObject variant1;
    public GameObject variant2;
    
    public void SetLevelText(string text)
    {
        LevelTMP.text = text;
    }

    public void RemovePets()
    {
        // Pets are cleared only when the game is neither Playing nor in BoughtMoves.
        if (LevelManager.instance.gameStatus != GameState.Playing && LevelManager.instance.gameStatus != GameState.BoughtMoves)
        {
            LevelManager.instance.ClearPets();
        }
    }
    public void ClosePopUp() 
    {
        gameObject.SetActive(false);
    }
    public void GetReward() 
    {
        OnGot?.Invoke();
        Destroy(gameObject);
    }
}
