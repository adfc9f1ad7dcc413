/*
 * Button handler that plays the popup sound, optionally closes every popup first, opens the popup
 * for gameState and logs shop openings.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopUpControl : MonoBehaviour
{
    public GameState gameState;
    public bool closeOthers = false;
    public void Set()
    {
        AudioManager.PlaySound(SoundID.OPEN_POPUP);
        if(closeOthers)
            PopUpManager.instance.CloseAll();
        PopUpManager.instance.Show(gameState);
        if (gameState == GameState.Shop) 
        {
            AnaliticsEventsManager.SendEvent("ShopWindowShown", new Dictionary<string, object>() { { "sender", "ManualClick" } });
        }
    }
}
