/*
 * Serializable container holding the array of stages for one location.
 */
using UnityEngine;

[System.Serializable]
public class GameLocation
{
    public GameStage[] gameStages;
}
