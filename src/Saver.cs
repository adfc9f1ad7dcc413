/*
 * Holds saved progress as a ScriptableObject: location, stage, level, coins, lives, sound
 * settings, pet states, the heart timer and moves. AfterLoad links every pet in Data.consts.pets
 * to its PetSaver, creating missing entries. StartHeartDT keeps a DateTime in step with startHeart
 * ticks, since Unity does not serialize DateTime. Setting Coins saves the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class PetSaver
{
    public PetType pt;

    public bool isOpn;

    public bool isTk;

    public int cnt;
}

[CreateAssetMenu(fileName = "Saver", menuName = "SO/Saver", order = 0)]
public class Saver : ScriptableObject
{
    public int location;
    public int stage;
    public int level;

    [SerializeField] int coins;
    public int lifes;
    public bool isMusicOn;
    public bool isSoundOn;
    public bool needTook;

    public List<PetSaver> petSaver;

    public int cntR;

    [SerializeField]
    public long startHeart;
    public DateTime startHeartDT;

    public int moves;

    public void AfterLoad()
    {
        for (int i = 0; i < Data.consts.pets.Length; i++)
        {
            // Matches by pet type; if several entries share a type, the first one is used.
            var pS = petSaver.Where(v => v.pt == Data.consts.pets[i].petType).FirstOrDefault();
            if (pS == null)
            {
                pS = new PetSaver();
                pS.pt = Data.consts.pets[i].petType;
                petSaver.Add(pS);
            }

            Data.consts.pets[i].petSaver = pS;
        }

        // A positive move count from the save is reset to 0.
        if (moves > 0)
            moves = 0;
    }
	
    public DateTime StartHeartDT {
        get {
            // Rebuilt from the stored ticks when the field is at MinValue; stored ticks of 0 also
            // give MinValue, which RestoreHearts reads as no timer.
            if (startHeartDT == DateTime.MinValue)
            {
                startHeartDT = new DateTime(startHeart);
            }
            return startHeartDT;
        }
        // Writes both the DateTime and its ticks so the saved value stays in step.
        set {
            startHeartDT = value;
            startHeart = startHeartDT.Ticks;
        }
    }

    public int Coins { 
        get => coins; 
        // Every assignment triggers SaveData, so a change such as adding 1000 coins is stored at
        // once.
        set {
            coins = value; 
            Data.consts.SaveData();
        }
    }

    /// <summary>
    /// Restores starting values with 5 lives and an empty pet list; the sound settings and moves
    /// are left unchanged.
    /// </summary>
    public void Reset()
    {
        coins = 0;
        level = 0;
        location = 0;
        stage = 0;
        startHeartDT = DateTime.MinValue;
        startHeart = DateTime.MinValue.Ticks;
        cntR = 0;
        petSaver.Clear();
        lifes = 5;
        needTook = false;
    }
}
