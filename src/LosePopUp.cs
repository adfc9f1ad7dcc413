/*
 * A PopUpLinks popup that plays the NEED_MOVES sound each time it is enabled.
 */
using UnityEngine;

public class LosePopUp : PopUpLinks
{
    private void OnEnable()
    {
        AudioManager.PlaySound(SoundID.NEED_MOVES);
    }
}
