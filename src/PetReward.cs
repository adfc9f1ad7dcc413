/*
 * Serializable pairing of a pet with an integer charge amount.
 */
using UnityEngine;

[System.Serializable]
public class PetReward
{
    public Pet pet;
    public int charge;
}
