/*
 * Forwards a button press to the shop manager with this object's in-app item.
 */
using UnityEngine;

public class BuyInApp : MonoBehaviour
{
    public ShopInAppItems inAppItems;

    public void Buy()
    {
        ShopManager.instance.Buy(inAppItems);
    }
}
