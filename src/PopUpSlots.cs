/*
 * Serializable array of popup objects indexed by GameState.
 */
using UnityEngine;
[System.Serializable]
public class PopUpSlots
{
    public GameObject[] popUps;
}
