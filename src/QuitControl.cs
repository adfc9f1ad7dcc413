/*
 * With no moves made, sets the level status to QuitLevel directly; otherwise it shows the
 * QuitLevel popup instead.
 */
using UnityEngine;

public class QuitControl : MonoBehaviour
{
    public void Quit()
    {
        if (Data.saver.moves == 0)
        {
            LevelManager.instance.GameStatus = GameState.QuitLevel;
        }
        else
        {
            PopUpManager.instance.Show(GameState.QuitLevel);
        }
    }
}
