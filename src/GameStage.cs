/// <summary>
/// Serializable so a stage's levels and rewards can be set in the inspector.
/// </summary>
[System.Serializable]
public class GameStage
{
    public LevelData[] levels;
    public PetReward[] rewards;
}
