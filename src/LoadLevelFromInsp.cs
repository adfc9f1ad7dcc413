/*
 * Records the LevelData passed to LoadLevel as curLevel without loading anything itself.
 */
using UnityEngine;

public class LoadLevelFromInsp : MonoBehaviour
{
    public LevelManager lm;

    public LevelData curLevel;

    public void LoadLevel(LevelData ld)
    {
        curLevel = ld;
    }
}
