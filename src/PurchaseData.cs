/*
 * JsonUtility targets for the receipt payload and its Google Play fields.
 */
using UnityEngine;

public class ReceiptPayload
{
    public string json;
}

public class GooglePlayPurchaseData
{
    public string packageName = "";
    public string productId = "";
    public string purchaseToken = "";
}
