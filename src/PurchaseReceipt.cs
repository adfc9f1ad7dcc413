/*
 * Outer receipt JSON; VerifyReceipt reads only Payload from it.
 */
using UnityEngine;

public class PurchaseReceipt
{
    public string Store = "";
    public string TransactionID = "";
    public string Payload;
}
