/*
 * Describes level goals: TargetData names a target with a count and index, and TargetDataProgress
 * copies one and tracks progress, completing once CurCount reaches collectCount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TargetData
{
    public Target target;
    public int collectCount;
    public int collectIndex;


    public TargetData() { }

    /// <summary>
    /// Copies the three goal fields one by one.
    /// </summary>
    public TargetData(TargetData toCopy)
    {
        target = toCopy.target;
        collectCount = toCopy.collectCount;
        collectIndex = toCopy.collectIndex;
    }
}

[Serializable]
public class TargetDataProgress : TargetData
{
    private int curCount;
    public int CurCount
    {
        get { return curCount; }
        set
        {
            // Writes after completion are ignored, so the completion sound and event fire at most
            // once.
            if (isCompleted == true)
                return;
            curCount = value;
            if (curCount >= collectCount)
            {
                AudioManager.PlaySound(SoundID.TASK_COMPLETED);
                isCompleted = true;

                // Position of this object in LevelManager's list, matched by reference, or -1 if
                // absent.
                var index = LevelManager.instance.targetDataProgresses
                    .FindIndex(v => v == this);
                var eventName = "TargetReached";
                // movesDone is limitCount minus remaining Limit, and percentage divides that by
                // limitCount: limit 20 with 5 left gives 15 and 0.75.
                var eventParams = new Dictionary<string, object>
                {
                    { "level", Data.consts.CurLevel() },
                    { "tryCount", Data.saver.cntR },
                    { "index", index },
                    { "movesDone", LevelManager.instance.curLevel.limitCount - LevelManager.instance.Limit },
                    { "percentage", ((float)LevelManager.instance.curLevel.limitCount - LevelManager.instance.Limit) / LevelManager.instance.curLevel.limitCount },
                };
                AnaliticsEventsManager.SendEvent(eventName, eventParams);
            }
        }
    }
    public int flyCount;
    public bool isCompleted;

    public ParamTarget param;

    public TargetDataProgress(TargetData toCopy) : base(toCopy)
    {
    }

    public TargetDataProgress() : base()
    {

    }
}
