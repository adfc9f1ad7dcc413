using System.IO;
using UnityEngine;

[CreateAssetMenu(fileName = "Consts", menuName = "SO/Consts", order = 0)]
public class Consts : ScriptableObject
{
    [Header("Sprites")]
    public Sprite[] modItems;
    public Sprite[] modItemShadows;
    public Sprite[] specialItems;
    public Sprite[] specialItemShadows;
    public Sprite[] ingridients;
    public Sprite[] ingridientShadows;

    public Pet[] pets;
    public int capOfLife = 5;
    public float gameSpeed = 1f;

    public GameLocation[] locations;
    public UnlockableItem[] unlockableItems;

    /// <summary>
    /// Blocks hold no piece; a chained piece stays but cannot move.
    /// </summary>
    public SquareType CastToNewSquareType(SquareTypes squareTypes)
    {
        // Any value not listed maps to None, with no flags set.
        switch (squareTypes)
        {
            case SquareTypes.EMPTY:
                return SquareType.COMMON | SquareType.HAS_ITEM | SquareType.MOVABLE_ITEM;
            case SquareTypes.GLASS:
                return SquareType.GLASS | SquareType.HAS_ITEM | SquareType.MOVABLE_ITEM;
            case SquareTypes.ICE:
                return SquareType.ICE | SquareType.HAS_ITEM | SquareType.MOVABLE_ITEM;
            case SquareTypes.CHAINS:
                return SquareType.CHAINS | SquareType.HAS_ITEM;
            case SquareTypes.SOLIDBLOCK:
                return SquareType.SOLIDBLOCK;
            case SquareTypes.THRIVINGBLOCK:
                return SquareType.THRIVINGBLOCK;
        }
        return SquareType.None;
    }

    /// <summary>
    /// The saved level's number counted from 1 across locations and stages.
    /// </summary>
    public int CurLevel()
    {
        // Adds every level of earlier locations and of earlier stages in the saved location to the
        // level index plus one. With 3 stages of 10 levels per location, location 1, stage 2,
        // level 4 gives 30 + 20 + 5 = 55.
        int n = Data.saver.level + 1;
        for (int l = 0; l <= Data.saver.location && l < locations.Length; l++)
            for (int s = 0; s < locations[l].gameStages.Length && (l < Data.saver.location || s < Data.saver.stage); s++)
                n += locations[l].gameStages[s].levels.Length;
        return n;
    }

    public void SaveData()
    {
        // Replaces the whole file with the current progress.
        File.WriteAllText(Data.SavePath, JsonUtility.ToJson(Data.saver));
    }

    /// <summary>
    /// Rewards the stage finished last: the saved progress already points at the stage after it
    /// (the first one again after the last).
    /// </summary>
    public void GetStageReward()
    {
        int l = Data.saver.location, s = Data.saver.stage - 1;
        if (s < 0)
        {
            // Adding Length keeps the index non-negative: from location 0 of 4 this gives 3, the
            // last location.
            l = (l + locations.Length - 1) % locations.Length;
            s = locations[l].gameStages.Length - 1;
        }

        Transform parent = PopUpManager.instance.GetPopUpObject(GameState.Reward).GetComponent<PopUpLinks>().PetsParent;
        for (int i = parent.childCount - 1; i >= 0; i--)
            Destroy(parent.GetChild(i).gameObject);

        foreach (PetReward reward in locations[l].gameStages[s].rewards)
        {
            // Each rewarded pet type must already have an entry in petSaver, since Find gives null
            // for a missing one.
            Data.saver.petSaver.Find(v => v.pt == reward.pet.petType).cnt += reward.charge;
            Instantiate(reward.pet.RewardPet, parent).Init(reward.charge);
        }
        Data.saver.needTook = false;
        SaveData();
    }
}
