/*
 * Handles the shop. Real-money coin packs are passed on to Purchase.instance. Coin-priced items
 * check Data.saver.Coins, change saved data or the level's move limit, play a sound and send a
 * SoftPurchase analytics event. Pet boosts work differently: they spawn a pop-up from
 * ShopLocalItemsEnd under the shop pop-up object and defer the pet count increase and coin
 * deduction to that pop-up's OnGot callback. Other scripts reach the shop through the static
 * instance set in Awake, so a ShopManager must have awoken before any call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several ShopManagers exist, the last one to awake is the one all
    /// callers reach.
    /// </summary>
    public static ShopManager instance;
    /// <summary>
    /// Pop-up prefabs indexed by the integer value of ShopInAppItems, so their Inspector order must
    /// follow the enum order.
    /// </summary>
    [SerializeField] GameObject[] ShopInAppItemsEnd;
    /// <summary>
    /// Same rule for ShopLocalItems: one element per enum value, in enum order, or BoughtPopUp
    /// indexes out of range.
    /// </summary>
    [SerializeField] GameObject[] ShopLocalItemsEnd;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Values other than the three coin packs match no case and do nothing.
    /// </summary>
    public void Buy(ShopInAppItems shopInAppItems)
    {
        switch (shopInAppItems)
        {
            case ShopInAppItems.coins1000:
                Purchase.instance.BuyGold1();
                break;
            case ShopInAppItems.coins5000:
                Purchase.instance.BuyGold2();
                break;
            case ShopInAppItems.coins10000:
                Purchase.instance.BuyGold3();
                break;
        }
    }

    public GameObject BoughtPopUp(ShopInAppItems shopInAppItems)
    {
        // Spawns the prefab as a child of the shop pop-up object that PopUpManager returns, and
        // hands the new instance back to the caller.
        return GameObject.Instantiate(instance.ShopInAppItemsEnd[(int)shopInAppItems], PopUpManager.instance.GetPopUpObject(GameState.Shop).transform);
    }

    public GameObject BoughtPopUp(ShopLocalItems shopLocalItems)
    {
        return GameObject.Instantiate(instance.ShopLocalItemsEnd[(int)shopLocalItems], PopUpManager.instance.GetPopUpObject(GameState.Shop).transform);
    }

    /// <summary>
    /// Each heart costs 100 coins: for n = 3 the player needs at least 300 coins, gains 3 lifes and
    /// loses 300 coins. With too few coins nothing changes and false is returned.
    /// </summary>
    public bool BuyHearts(int n)
    {
        if (Data.saver.Coins >= n * 100)
        {
            Data.saver.lifes += n;
            Data.saver.Coins -= n * 100;
            // new DateTime() is the default value, DateTime.MinValue, which is stored as the heart
            // start time.
            Data.saver.StartHeartDT = new System.DateTime();

            string event_name = "SoftPurchase";
            var dictionary = new Dictionary<string, object>();
            dictionary.Add("level", Data.consts.CurLevel());
            dictionary.Add("tryCount", Data.saver.cntR);
            dictionary.Add("product", "MoreHearts");
            dictionary.Add("price", n * 100);
            AnaliticsEventsManager.SendEvent(event_name, dictionary);

            return true;
        }
        return false;

    }

    public bool Buy(ShopLocalItems shopLocalItems)
    {
        switch (shopLocalItems)
        {
            case ShopLocalItems.boostCat:

                if (Data.saver.Coins >= 450)
                {
                    AudioManager.PlaySound(SoundID.SHOP_BUY_ITEM);
                    for (int i = 0; i < Data.saver.petSaver.Count; i++)
                        if (Data.saver.petSaver[i].pt == PetType.Cat)
                        {
                            // The pop-up is shown now, but the +5 count and the 450-coin deduction
                            // run only when the pop-up's OnGot is invoked; the coin check above
                            // happens before that.
                            BoughtPopUp(shopLocalItems).GetComponent<PopUpLinks>().OnGot = delegate
                            {

                                Data.saver.petSaver[i].cnt += 5;

                                Data.saver.Coins -= 450;
                                // Refreshes the level's pet UI for the matching type; the
                                // null-conditional skips the call when the level has no such pet.
                                LevelManager.instance.pets.Find(x => x.pet.petType == Data.saver.petSaver[i].pt)?.UpdateUI();

                            };

                            string event_name = "SoftPurchase";
                            var dictionary = new Dictionary<string, object>();
                            dictionary.Add("level", Data.consts.CurLevel());
                            dictionary.Add("tryCount", Data.saver.cntR);
                            dictionary.Add("product", "BoostCat");
                            dictionary.Add("price", 450);
                            AnaliticsEventsManager.SendEvent(event_name, dictionary);
                            // Leaves the loop at the first Cat entry, so i keeps that index for
                            // the delegate, which reads i only when it runs.
                            break;
                        }
                }
                break;
            case ShopLocalItems.boostRabbit:

                // Same flow as the cat boost, with a price of 600 and the first Rabbit entry.
                if (Data.saver.Coins >= 600)
                {
                    AudioManager.PlaySound(SoundID.SHOP_BUY_ITEM);
                    for (int i = 0; i < Data.saver.petSaver.Count; i++)
                        if (Data.saver.petSaver[i].pt == PetType.Rabbit)
                        {
                            BoughtPopUp(shopLocalItems).GetComponent<PopUpLinks>().OnGot = delegate
                            {

                                Data.saver.petSaver[i].cnt += 5;

                                Data.saver.Coins -= 600;
                                LevelManager.instance.pets.Find(x => x.pet.petType == Data.saver.petSaver[i].pt)?.UpdateUI();

                            };

                            string event_name = "SoftPurchase";
                            var dictionary = new Dictionary<string, object>();
                            dictionary.Add("level", Data.consts.CurLevel());
                            dictionary.Add("tryCount", Data.saver.cntR);
                            dictionary.Add("product", "BoostRabbit");
                            dictionary.Add("price", 600);
                            AnaliticsEventsManager.SendEvent(event_name, dictionary);
                            break;
                        }
                }
                break;
            case ShopLocalItems.boostWolf:

                // Same flow again, for the first Wolf entry at 750 coins.
                if (Data.saver.Coins >= 750)
                {
                    AudioManager.PlaySound(SoundID.SHOP_BUY_ITEM);
                    for (int i = 0; i < Data.saver.petSaver.Count; i++)
                        if (Data.saver.petSaver[i].pt == PetType.Wolf)
                        {
                            BoughtPopUp(shopLocalItems).GetComponent<PopUpLinks>().OnGot = delegate
                            {

                                Data.saver.petSaver[i].cnt += 5;

                                Data.saver.Coins -= 750;
                                LevelManager.instance.pets.Find(x => x.pet.petType == Data.saver.petSaver[i].pt)?.UpdateUI();

                            };

                            string event_name = "SoftPurchase";
                            var dictionary = new Dictionary<string, object>();
                            dictionary.Add("level", Data.consts.CurLevel());
                            dictionary.Add("tryCount", Data.saver.cntR);
                            dictionary.Add("product", "BoostWolf");
                            dictionary.Add("price", 750);
                            AnaliticsEventsManager.SendEvent(event_name, dictionary);
                            break;
                        }
                }
                break;
            case ShopLocalItems.lifes5:

                if (Data.saver.Coins >= 500)
                {
                    AudioManager.PlaySound(SoundID.SHOP_BUY_ITEM);
                    // Unlike the boosts, lifes are added and coins taken at once, with no pop-up.
                    Data.saver.lifes += 5;
                    Data.saver.Coins -= 500;

                    string event_name = "SoftPurchase";
                    var dictionary = new Dictionary<string, object>();
                    dictionary.Add("level", Data.consts.CurLevel());
                    dictionary.Add("tryCount", Data.saver.cntR);
                    dictionary.Add("product", "Lifes5");
                    dictionary.Add("price", 500);
                    AnaliticsEventsManager.SendEvent(event_name, dictionary);

                    return true;
                }
                break;
            case ShopLocalItems.moves5:

                if (Data.saver.Coins >= 500)
                {
                    AudioManager.PlaySound(SoundID.SHOP_BUY_ITEM);
                    // Raises the current level's move limit on LevelManager rather than a saved
                    // value.
                    LevelManager.instance.Limit += 5;
                    Data.saver.Coins -= 500;

                    string event_name = "SoftPurchase";
                    var dictionary = new Dictionary<string, object>();
                    dictionary.Add("level", Data.consts.CurLevel());
                    dictionary.Add("tryCount", Data.saver.cntR);
                    dictionary.Add("product", "Moves5");
                    dictionary.Add("price", 500);
                    AnaliticsEventsManager.SendEvent(event_name, dictionary);

                    return true;
                }
                break;
        }
        
        // Reached when coins are too few and after every boost case, since those cases end with
        // break rather than return true.
        return false;
    }
}
