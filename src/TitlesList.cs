/*
 * Serializable Inspector data: UnlockableItem pairs a Pet with location, stage and level numbers;
 * Phrase holds a portrait Sprite.
 */
using UnityEngine;

[System.Serializable]
public class UnlockableItem
{
    public int UnlockAtLocation;
    public int UnlockAtStage;
    public int UnlockAtLevel;

    public Pet newPet;
    public bool spawned = false;
}

[System.Serializable]
public class Phrase
{
    public Sprite Portrait;
}
