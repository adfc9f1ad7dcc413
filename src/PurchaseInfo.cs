/*
 * Carries one purchase from VerifyReceipt to PurchaseVerification; startTime is
 * realtimeSinceStartup in seconds, later subtracted from the current time to report milliseconds.
 */
using UnityEngine;

public class PurchaseInfo
{
    public string appName;
    public string pId;
    public string token;
    public float startTime;
    public decimal localPrice;
    public string currencyCode;

    public PurchaseInfo(string appName, string pId, string token, float startTime, decimal localPrice, string currencyCode)
    {
        this.appName = appName;
        this.pId = pId;
        this.token = token;

        this.startTime = startTime;
        this.localPrice = localPrice;
        this.currencyCode = currencyCode;
    }
}
