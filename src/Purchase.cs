/*
 * Sells three consumable coin packs through Unity IAP. Start registers the products once, Buy
 * methods start a purchase and send an IAPStarted event, and the store answers through the
 * IStoreListener callbacks. ProcessPurchase checks the receipt locally, grants coins either at
 * once or through a shop popup, sends IAPFinished, and passes Google Play receipt fields on to
 * PurchaseVerification for a server check. The controller and extension provider are static, so
 * they outlive scene reloads and are shared by every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using UnityEngine.Events;

public class Purchase : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set only in OnInitialized; while it is null, every purchase and restore request just logs a
    /// failure.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// These IDs are registered with the store in InitializePurchasing and compared ordinally in
    /// ProcessPurchase to choose the coin amount.
    /// </summary>
    public static string gold1 = "gold_1";
    public static string gold2 = "gold_2";
    public static string gold3 = "gold_3";

    public static Purchase instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // A Purchase created after a scene reload finds the static controller already set and
        // skips initialization.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(gold1, ProductType.Consumable);
        builder.AddProduct(gold2, ProductType.Consumable);
        builder.AddProduct(gold3, ProductType.Consumable);

        // Initialization is asynchronous; its result arrives later through OnInitialized or
        // OnInitializeFailed, and a buy before then is refused.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both the controller and the extensions must be set for a purchase or restore to proceed.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    /// <summary>
    /// BuyProductID returns nothing, so the IAPStarted event is sent even when it only logs a
    /// failure.
    /// </summary>
    public void BuyGold1()
    {
        BuyProductID(gold1);

        var eventName = "IAPStarted";
        var eventValue = new Dictionary<string, object>();
        eventValue.Add("level", Data.consts.CurLevel());
        eventValue.Add("tryCount", Data.saver.cntR);
        eventValue.Add("productID", gold1);
        AnaliticsEventsManager.SendEvent(eventName, eventValue);
    }

    /// <summary>
    /// Same flow as BuyGold1, for gold2.
    /// </summary>
    public void BuyGold2()
    {
        BuyProductID(gold2);

        var eventName = "IAPStarted";
        var eventValue = new Dictionary<string, object>();
        eventValue.Add("level", Data.consts.CurLevel());
        eventValue.Add("tryCount", Data.saver.cntR);
        eventValue.Add("productID", gold2);
        AnaliticsEventsManager.SendEvent(eventName, eventValue);
    }

    /// <summary>
    /// Same flow as BuyGold1, for gold3.
    /// </summary>
    public void BuyGold3()
    {
        BuyProductID(gold3);

        var eventName = "IAPStarted";
        var eventValue = new Dictionary<string, object>();
        eventValue.Add("level", Data.consts.CurLevel());
        eventValue.Add("tryCount", Data.saver.cntR);
        eventValue.Add("productID", gold3);
        AnaliticsEventsManager.SendEvent(eventName, eventValue);
    }

    /// <summary>
    /// Starts a purchase only when the store is ready and the product exists and is available; the
    /// outcome comes back later through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Restoring works only on iPhone and macOS players through the Apple extension; the callback
    /// result is only logged.
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {

                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");});
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// Storing both values makes IsInitialized true and enables buying.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// Only logs; the controller stays null, so buys keep failing until InitializePurchasing
    /// succeeds on a later call.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Validates the receipt, grants coins by product ID, reports IAPFinished, then requests server
    /// verification when a receipt exists. Every path returns Complete, so the store treats the
    /// transaction as finished and does not deliver it again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string bundleId = "com.SelviVan.WildSetsMatch3"; // your app's bundle identifier

        // The validator checks the receipt against the Google Play and Apple tangle data and
        // against the given bundle identifier.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), bundleId);

        bool validPurchase = true; // Presume valid for platforms with no R.V.

        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");
            // Logs the transaction ID, purchase date and product ID of each receipt the validator
            // returns.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.LogFormat("Product[{0}, {1}, {2}]", productReceipt.transactionID, productReceipt.purchaseDate, productReceipt.productID);
            }
        }
        catch (IAPSecurityException e)
        {
            Debug.LogError("Invalid receipt, not unlocking content: " + e.Message);
            validPurchase = false;
        }
        if (!validPurchase)
        {
            Debug.Log("ProcessPurchase, Process not valid");
            // An invalid receipt is finished without coins, analytics or server verification.
            return PurchaseProcessingResult.Complete;
        }

        if (String.Equals(args.purchasedProduct.definition.id, gold1, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));


            // With no shop open, coins are credited right away, and the Coins setter saves the
            // data.
            if (ShopManager.instance == null)
            {
                Data.saver.Coins += 1000;
            }
            else
            {               
                var shopContent = ShopManager.instance.BoughtPopUp(ShopInAppItems.coins1000);
                // With a shop open, the 1000 coins are added only when the popup invokes OnGot;
                // this assignment replaces any earlier OnGot handler.
                shopContent.GetComponent<PopUpLinks>().OnGot = () => Data.saver.Coins += 1000;
            }

            var eventName = "IAPFinished";
            var eventValue = new Dictionary<string, object>();
            eventValue.Add("level", Data.consts.CurLevel());
            eventValue.Add("tryCount", Data.saver.cntR);
            eventValue.Add("productID", args.purchasedProduct.definition.id);
            // The localized price, a decimal, is sent as a float through a double conversion.
            eventValue.Add("price", (float)Convert.ToDouble(args.purchasedProduct.metadata.localizedPrice));
            eventValue.Add("currency", args.purchasedProduct.metadata.isoCurrencyCode);
            eventValue.Add("transactionID", args.purchasedProduct.transactionID);
            AnaliticsEventsManager.SendEvent(eventName, eventValue);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gold2, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // Same grant rule as gold1, with 5000 coins.
            if (ShopManager.instance == null)
            {
                Data.saver.Coins += 5000;
            }
            else
            {
                var shopContent = ShopManager.instance.BoughtPopUp(ShopInAppItems.coins5000);
                shopContent.GetComponent<PopUpLinks>().OnGot = () => Data.saver.Coins += 5000;
            }

            var eventName = "IAPFinished";
            var eventValue = new Dictionary<string, object>();
            eventValue.Add("level", Data.consts.CurLevel());
            eventValue.Add("tryCount", Data.saver.cntR);
            eventValue.Add("productID", args.purchasedProduct.definition.id);
            eventValue.Add("price", (float)Convert.ToDouble(args.purchasedProduct.metadata.localizedPrice));
            eventValue.Add("currency", args.purchasedProduct.metadata.isoCurrencyCode);
            eventValue.Add("transactionID", args.purchasedProduct.transactionID);
            AnaliticsEventsManager.SendEvent(eventName, eventValue);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, gold3, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // Same grant rule as gold1, with 10000 coins.
            if (ShopManager.instance == null)
            {
                Data.saver.Coins += 10000;
            }
            else
            {
                var shopContent = ShopManager.instance.BoughtPopUp(ShopInAppItems.coins10000);
                shopContent.GetComponent<PopUpLinks>().OnGot = () => Data.saver.Coins += 10000;
            }

            var eventName = "IAPFinished";
            var eventValue = new Dictionary<string, object>();
            eventValue.Add("level", Data.consts.CurLevel());
            eventValue.Add("tryCount", Data.saver.cntR);
            eventValue.Add("productID", args.purchasedProduct.definition.id);
            eventValue.Add("price", (float)Convert.ToDouble(args.purchasedProduct.metadata.localizedPrice));
            eventValue.Add("currency", args.purchasedProduct.metadata.isoCurrencyCode);
            eventValue.Add("transactionID", args.purchasedProduct.transactionID);
            AnaliticsEventsManager.SendEvent(eventName, eventValue);
        }
        else
        {
            // An unknown ID grants nothing, yet the purchase is still completed and still sent for
            // verification below.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Server verification is requested only for products that carry a receipt.
        if (args.purchasedProduct.hasReceipt)
        {
            Debug.Log("Verification request");
            VerifyReceipt(args.purchasedProduct.receipt, args.purchasedProduct.metadata);
        }
        else 
        {
            Debug.Log("Product without receipt");
        }


        return PurchaseProcessingResult.Complete;
    }



    /// <summary>
    /// Only logs the store-specific ID and the reason; no coins are granted.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// Unwraps three JSON layers: the Unity receipt, its Payload, and the Google Play purchase
    /// fields in that payload's json string. Fields missing from the JSON keep their empty-string
    /// defaults, which Upload rejects as wrong parameters. Any exception thrown while parsing or
    /// starting the request, including a missing PurchaseVerification instance, is logged as a
    /// warning and verification is skipped.
    /// </summary>
    public void VerifyReceipt(string receiptStr, ProductMetadata meta)
    {
        try
        {
			PurchaseReceipt receipt = new PurchaseReceipt();
            JsonUtility.FromJsonOverwrite(receiptStr, receipt);
			
			ReceiptPayload receiptPayload = new ReceiptPayload();
            JsonUtility.FromJsonOverwrite(receipt.Payload, receiptPayload);
			
			GooglePlayPurchaseData googlePlayData = new GooglePlayPurchaseData();
            JsonUtility.FromJsonOverwrite(receiptPayload.json, googlePlayData);

            // The start time is taken here, so the durations PurchaseVerification reports count
            // from this call.
            PurchaseInfo purchaseInfo = new PurchaseInfo(googlePlayData.packageName, googlePlayData.productId, googlePlayData.purchaseToken, Time.realtimeSinceStartup, meta.localizedPrice, meta.isoCurrencyCode);
            PurchaseVerification.instance.Request(purchaseInfo);
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex);
        }
    }


}
