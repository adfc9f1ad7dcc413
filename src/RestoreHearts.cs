/*
 * While lives are below the cap, regains one life per 25 minutes counted from
 * Data.saver.StartHeartDT and formats the wait for the next life as mm:ss in Countdown; at the
 * cap, Countdown is "Full".
 */
using UnityEngine;

public class RestoreHearts : MonoBehaviour
{
    public static RestoreHearts instance;
    string countdown = "";
    public string Countdown { get => countdown; set => countdown = value; }

    private void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (Data.saver.lifes < Data.consts.capOfLife)
        {
            // MinValue means no timer is running, so timing starts now.
            if (Data.saver.StartHeartDT == System.DateTime.MinValue)
            {
                Data.saver.StartHeartDT = System.DateTime.Now;
            }

            if (Data.saver.StartHeartDT.AddMinutes(25) < System.DateTime.Now)
            {
                // Example: cap 5, 2 lives, timer started 60 minutes ago gives 60/25 = 2 more
                // lives, 4 in all; the 10 leftover minutes move the start to now minus 10 minutes,
                // so the next life comes in 15.
                Data.saver.lifes = Mathf.Min(Data.consts.capOfLife, Data.saver.lifes + (int)((System.DateTime.Now - Data.saver.StartHeartDT).TotalMinutes / 25));
                Debug.Log((int)((System.DateTime.Now - Data.saver.StartHeartDT).TotalMinutes / 25));
                if (Data.saver.lifes == Data.consts.capOfLife)
                    Data.saver.StartHeartDT = System.DateTime.MinValue;
                else
                    Data.saver.StartHeartDT = System.DateTime.Now.AddMinutes(-((System.DateTime.Now - Data.saver.StartHeartDT).TotalMinutes % 25));
            }

            // Remaining seconds split into minutes and seconds, so 900 seconds shows "15:00".
            Countdown = ((int)(Data.saver.StartHeartDT.AddMinutes(25) - System.DateTime.Now).TotalSeconds / 60).ToString("00") + ":"
                + ((int)(Data.saver.StartHeartDT.AddMinutes(25) - System.DateTime.Now).TotalSeconds % 60).ToString("00");
        }
        else
            Countdown = "Full";
    }
}
