/*
 * Connects the game's catalog to Unity IAP: it registers catalog products with the purchasing
 * builder, copies the store's localized prices back into the server catalog, and sends each
 * completed purchase to the game server for receipt validation before granting it. Initialize
 * builds the product list and calls UnityPurchasing.Initialize, whose OnInitialized callback
 * stores the controller and extensions and sets isInited. Purchase returns early until that has
 * happened, and Restore also needs the Apple extension. Purchase shows the loading canvas, and the
 * server callbacks in ProcessPurchase or OnPurchaseFailed hide it. ProcessPurchase always returns
 * Pending and confirms the transaction with ConfirmPendingPurchase only once the server has
 * answered. Subscription receipts are checked by CheckIfProductIsAvailableForSubscriptionManager
 * before SubscriptionManager reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;


/// <summary>
/// Implements IStoreListener, so Unity IAP calls back into this component. It is reached through
/// Instance rather than created in code.
/// </summary>
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Cached by Instance on first successful lookup.
    /// </summary>
    static PurchaseManager instance;

    /// <summary>
    /// Null until OnInitialized runs; every method that uses it checks isInited first.
    /// </summary>
    IStoreController storeController;
    IExtensionProvider storeExtensionProvider;
    IAppleExtensions appleExtensions;

    /// <summary>
    /// Serialized, so it shows in the Inspector. OnInitialized sets it true and nothing here resets
    /// it.
    /// </summary>
    [SerializeField]
    bool isInited;
    /// <summary>
    /// Becomes true once one non-expired subscription receipt has been let through ProcessPurchase.
    /// Later subscription transactions are then confirmed and dropped. Restore clears it so a
    /// restore pass can forward one again.
    /// </summary>
    bool isNonExpiredSubscriptionReceiptValidated = false;

    public static PurchaseManager Instance
    {
        get
        {
            // FindObjectOfType runs on every access while nothing is cached, and Instance stays
            // null if no object in the loaded scenes carries this component.
            if (instance == null)
            {
                instance = FindObjectOfType<PurchaseManager>();
            }

            return instance;
        }
    }

    public bool IsInited
    {
        get
        {
            return isInited;
        }
    }

    public void Initialize(List<GoodsModel> goodsItems, List<PackageModel> normalPackageItems, List<PackageModel> vipSubscriptionPackageItems, List<SubscriptionPackageModel> subscriptionPackageItems, List<PackageModel> sandboxPackageItems, ResetTicketModel ResetTicketItem)
    {
        // On a repeat call the stored controller is replayed through OnInitialized, which copies
        // prices into the current catalog and reruns the Android subscription check. Unity IAP is
        // not initialized again, and the lists passed in are ignored.
        if (isInited)
        {
            OnInitialized(storeController, storeExtensionProvider);
            return;
        }

        StandardPurchasingModule module = StandardPurchasingModule.Instance();
        // This mode only affects the fake store that Unity IAP uses when no real store is present,
        // such as in the editor.
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

        foreach (var goods in goodsItems)
        {
            
            // Only cash-priced goods become store products. The id fps_gem_free_tier1 is skipped
            // even when it is cash-priced.
            if (goods.PriceType == GoodsPriceType.CASH && goods.Id != "fps_gem_free_tier1")
            {
                builder.AddProduct(goods.Id, UnityEngine.Purchasing.ProductType.Consumable);
            }
        }

        foreach (var pack in normalPackageItems)
        {
            builder.AddProduct(pack.Id, UnityEngine.Purchasing.ProductType.Consumable);
        }

        foreach (var vipPack in vipSubscriptionPackageItems)
        {
            // Only VIP packages are registered as Subscription. This type is what the Android
            // check in OnInitialized and the subscription branch of ProcessPurchase test for, so
            // every other list bypasses those paths.
            builder.AddProduct(vipPack.Id, UnityEngine.Purchasing.ProductType.Subscription);
        }

        foreach (var proPack in subscriptionPackageItems)
        {
            builder.AddProduct(proPack.Id, UnityEngine.Purchasing.ProductType.Consumable);
        }

        foreach (var sandbox in sandboxPackageItems)
        {
            builder.AddProduct(sandbox.Id, UnityEngine.Purchasing.ProductType.Consumable);
        }

        // ResetTicketItem must not be null; its single id is added as a consumable.
        builder.AddProduct(ResetTicketItem.Id, UnityEngine.Purchasing.ProductType.Consumable);

        // Asynchronous. The result arrives later in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void Restore(System.Action onComplete)
    {
        Debug.Log("PurchaseManger.Restore");
        // The flag is cleared before the early return, so even a skipped restore lets the next
        // non-expired subscription receipt through.
        isNonExpiredSubscriptionReceiptValidated = false;

        // appleExtensions is assigned only in OnInitialized, so no restore happens before the
        // store is ready.
        if (!isInited || appleExtensions == null)
        {
            return;
        }


        UIManager.Instance.ShowCanvas("Loading Canvas");
        // The loading canvas is hidden and onComplete runs whatever the result. Restored
        // transactions themselves arrive through ProcessPurchase.
        appleExtensions.RestoreTransactions((bool result) =>
        {
            if (result)
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                if (onComplete != null)
                {
                    onComplete();
                }
            }
            else
            {
                UIManager.Instance.HideCanvas("Loading Canvas");

                if (onComplete != null)
                {
                    onComplete();
                }
            }
        });
    }

    public void Purchase(string id)
    {
        Debug.Log("PurchaseManger.Purchase: " + id);

        if (!isInited)
        {
            return;
        }


        // The canvas shown here is hidden by the ProcessPurchase server callbacks or by
        // OnPurchaseFailed.
        UIManager.Instance.ShowCanvas("Loading Canvas");
        // WithID returns null for an id that Initialize never registered.
        UnityEngine.Purchasing.Product product = storeController.products.WithID(id);

        if (product != null && product.availableToPurchase)
        {
            Debug.Log(string.Format("PurchaseManager.Purchase: '{0}'", product.definition.id));
            storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.LogWarning("PurchaseManager.Purchase: FAIL. Not purchasing product, either is not found or is not available for purchase");
        }
    }

    /// <summary>
    /// Called by Unity IAP after UnityPurchasing.Initialize succeeds, and directly by Initialize on
    /// later calls with the stored objects.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("PurchaseManager.OnInitialized");

        isInited = true;
        storeController = controller;
        storeExtensionProvider = extensions;

        appleExtensions = storeExtensionProvider.GetExtension<IAppleExtensions>();
        // Deferred purchases are routed to OnDeferred, which only logs them.
        appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);


        UnityEngine.Purchasing.Product[] products = controller.products.all;

        // Each store product writes its localized price into the first catalog list that holds its
        // id, checked in the order goods, VIP, normal, subscription, sandbox, reset ticket. For
        // example, an id in both GoodsList and NormalPackageList only updates GoodsList. Goods
        // update only their first match, but the package branches update every entry with that id.
        foreach (var product in products)
        {
            if (ServerNetworkManager.Instance.CatalogInfo.GoodsList.Exists(n => n.Id == product.definition.id))
            {
                ServerNetworkManager.Instance.CatalogInfo.GoodsList.First(n => n.Id == product.definition.id).Price = product.metadata.localizedPriceString;
            }
            else if (ServerNetworkManager.Instance.CatalogInfo.VIPPackageList.Exists(n => n.Id == product.definition.id))
            {
                foreach (var vipPack in ServerNetworkManager.Instance.CatalogInfo.VIPPackageList)
                {
                    if (vipPack.Id == product.definition.id)
                    {
                        vipPack.Price = product.metadata.localizedPriceString;
                    }
                }
            }
            else if (ServerNetworkManager.Instance.CatalogInfo.NormalPackageList.Exists(n => n.Id == product.definition.id))
            {
                foreach (var pack in ServerNetworkManager.Instance.CatalogInfo.NormalPackageList)
                {
                    if (pack.Id == product.definition.id)
                    {
                        pack.Price = product.metadata.localizedPriceString;
                    }
                }
            }
            else if (ServerNetworkManager.Instance.CatalogInfo.SubscriptionPackageList.Exists(n => n.Id == product.definition.id))
            {
                foreach (var package in ServerNetworkManager.Instance.CatalogInfo.SubscriptionPackageList)
                {
                    if (package.Id == product.definition.id)
                    {
                        package.Price = product.metadata.localizedPriceString;
                    }
                }
            }
            else if (ServerNetworkManager.Instance.CatalogInfo.SandboxPackageList.Exists(n => n.Id == product.definition.id))
            {
                foreach (var pack in ServerNetworkManager.Instance.CatalogInfo.SandboxPackageList)
                {
                    if (pack.Id == product.definition.id)
                    {
                        pack.Price = product.metadata.localizedPriceString;
                    }
                }
            }
            else if (product.definition.id == ServerNetworkManager.Instance.CatalogInfo.ResetTicket.Id)
            {
                ServerNetworkManager.Instance.CatalogInfo.ResetTicket.Price = product.metadata.localizedPriceString;
            }

            // Android-only reconciliation for fps_vip_pack_30day_tier8. It runs only when the
            // receipt exists and SubscriptionManager can read it.
            if (Application.platform == RuntimePlatform.Android
                && product.receipt != null
                && product.definition.type == UnityEngine.Purchasing.ProductType.Subscription
                && product.definition.id == "fps_vip_pack_30day_tier8"
                && CheckIfProductIsAvailableForSubscriptionManager(product.receipt))
            {
                // The second argument is the introductory price JSON; null is passed here.
                SubscriptionManager p = new SubscriptionManager(product, null);
                SubscriptionInfo info = p.getSubscriptionInfo();

                Debug.Log("PurchaseManager.OnInitialized: product id is: " + info.getProductId());
                Debug.Log("PurchaseManager.OnInitialized: purchase date is: " + info.getPurchaseDate());
                Debug.Log("PurchaseManager.OnInitialized: subscription next billing date is: " + info.getExpireDate());
                Debug.Log("PurchaseManager.OnInitialized: is subscribed? " + info.isSubscribed().ToString());
                Debug.Log("PurchaseManager.OnInitialized: is expired? " + info.isExpired().ToString());
                Debug.Log("PurchaseManager.OnInitialized: is cancelled? " + info.isCancelled());
                Debug.Log("PurchaseManager.OnInitialized: product is in free trial peroid? " + info.isFreeTrial());
                Debug.Log("PurchaseManager.OnInitialized: product is auto renewing? " + info.isAutoRenewing());
                Debug.Log("PurchaseManager.OnInitialized: subscription remaining valid time until next billing date is: " + info.getRemainingTime());
                Debug.Log("PurchaseManager.OnInitialized: is this product in introductory price period? " + info.isIntroductoryPricePeriod());
                Debug.Log("PurchaseManager.OnInitialized: the product introductory localized price is: " + info.getIntroductoryPrice());
                Debug.Log("PurchaseManager.OnInitialized: the product introductory price period is: " + info.getIntroductoryPricePeriod());
                Debug.Log("PurchaseManager.OnInitialized: the number of product introductory price period cycles is: " + info.getIntroductoryPricePeriodCycles());

                // Only an explicit Result.False goes on; Result.True and Result.Unsupported both
                // skip the server call.
                if (info.isExpired() == Result.False)
                {
                    // If the server's VIP end time is earlier than the store's expiry in seconds
                    // since the Unix epoch, the server is asked to record the subscription. With
                    // no callbacks, the result is not observed here.
                    if (ServerNetworkManager.Instance.UserInventory.VIPPassEndTime < GetMostRecentSubscriptionInfoExpireDate(product.definition.id))
                    {
                        Debug.Log("PurchaseManager.OnInitialized: Need to call ServerNetworkManager.Instance.PurchaseSubscriptionPackage");
                        ServerNetworkManager.Instance.PurchaseVIPSubscription("fps_vip_pack_30day_tier8", null, null);
                    }
                }
            }
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only an alert and a log; isInited stays false, so Purchase and Restore keep returning
        // early.
        UIManager.Instance.ShowAlert("Error. In app purchase initialization failed!", null, null, false);
        Debug.Log("PurchaseManager.OnInitializeFailed: " + error);
    }

    /// <summary>
    /// Nothing is granted here; a deferred purchase is granted only if the store later delivers it
    /// to ProcessPurchase.
    /// </summary>
    private void OnDeferred(UnityEngine.Purchasing.Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Outside the Outgame scene the transaction is left unconfirmed, so Unity IAP keeps it
        // pending and delivers it again later.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Outgame")
        {
            Debug.Log("PurchaseManager.ProcessPurchase: Not Outgame");
            return PurchaseProcessingResult.Pending;
        }

        // Subscription filter: expired receipts are confirmed and dropped. After one non-expired
        // receipt has passed, any further subscription transactions are confirmed and dropped
        // until Restore clears the flag.
        if (args.purchasedProduct.receipt != null && args.purchasedProduct.definition.type == UnityEngine.Purchasing.ProductType.Subscription)
        {
            if (CheckIfProductIsAvailableForSubscriptionManager(args.purchasedProduct.receipt)
                && new SubscriptionManager(args.purchasedProduct, null).getSubscriptionInfo().isExpired() == Result.True)
            {
                Debug.Log("PurchaseManager.ProcessPurchase: Ignore expired transaction: " + args.purchasedProduct.transactionID);
                storeController.ConfirmPendingPurchase(args.purchasedProduct);
                return PurchaseProcessingResult.Pending;
            }

            if (isNonExpiredSubscriptionReceiptValidated)
            {
                Debug.Log("PurchaseManager.ProcessPurchase: Ignore duplicated transaction: " + args.purchasedProduct.transactionID);
                storeController.ConfirmPendingPurchase(args.purchasedProduct);
                return PurchaseProcessingResult.Pending;
            }

            isNonExpiredSubscriptionReceiptValidated = true;
        }

        Debug.Log("PurchaseManager.ProcessPurchase: id: " + args.purchasedProduct.definition.id);
        Debug.Log("receipt => " + args.purchasedProduct.receipt);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // A purchase without a currency code is confirmed without server validation or any
            // grant.
            if (args.purchasedProduct.metadata.isoCurrencyCode == null)
            {
                storeController.ConfirmPendingPurchase(args.purchasedProduct);
                return PurchaseProcessingResult.Pending;
            }

            // The server validates the receipt. The success callback grants the purchase, confirms
            // it and logs an analytics event. The failure callback confirms without granting.
            // Until one of them runs, the transaction stays pending in Unity IAP.
            ServerNetworkManager.Instance.ValidateiOSPurchase(args.purchasedProduct.definition.id, args.purchasedProduct.receipt, args.purchasedProduct.metadata.isoCurrencyCode, (double)args.purchasedProduct.metadata.localizedPrice, () =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");

                // The reset ticket id goes to the stat reset handler, and every other id to the
                // item handler. The reset ticket id is compared at callback time, not when the
                // purchase arrived.
                if (args.purchasedProduct.definition.id == ServerNetworkManager.Instance.CatalogInfo.ResetTicket.Id)
                {
                    FindObjectOfType<OutgameController>().OnPurchseStatReset();
                }
                else
                {
                    FindObjectOfType<OutgameController>().OnPurchseItem(args.purchasedProduct.definition.id);
                }

                // Confirmation comes after the grant, so a failure inside the grant leaves the
                // transaction pending.
                storeController.ConfirmPendingPurchase(args.purchasedProduct);

                Analytics.CustomEvent("purchase", new Dictionary<string, object> {
                    { "type", "cash" },
                    { "id", args.purchasedProduct.definition.id }
                 });
            },
            () =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                storeController.ConfirmPendingPurchase(args.purchasedProduct);
            });
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // The Unity receipt's Payload is itself JSON holding the Play Store purchase json and
            // its signature. Both are sent to the server for validation.
            var developerPayload = JsonUtility.FromJson<AndroidPurchaseReceipt>(args.purchasedProduct.receipt).Payload;

            Debug.Log(developerPayload);
            var playStoreData = JsonUtility.FromJson<AndroidPurchasePayload>(developerPayload);
            var playStoreJson = playStoreData.json;
            var playStoreSignature = playStoreData.signature;

            // Same success and failure handling as the iOS branch.
            ServerNetworkManager.Instance.ValidateAndroidPurchase(args.purchasedProduct.definition.id, playStoreJson, playStoreSignature, args.purchasedProduct.metadata.isoCurrencyCode, (double)args.purchasedProduct.metadata.localizedPrice, () =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");

                if (args.purchasedProduct.definition.id == ServerNetworkManager.Instance.CatalogInfo.ResetTicket.Id)
                {
                    FindObjectOfType<OutgameController>().OnPurchseStatReset();
                }
                else
                {
                    FindObjectOfType<OutgameController>().OnPurchseItem(args.purchasedProduct.definition.id);
                }

                storeController.ConfirmPendingPurchase(args.purchasedProduct);

                Analytics.CustomEvent("purchase", new Dictionary<string, object> {
                    { "type", "cash" },
                    { "id", args.purchasedProduct.definition.id}
                 });
            },
            () =>
            {
                UIManager.Instance.HideCanvas("Loading Canvas");
                storeController.ConfirmPendingPurchase(args.purchasedProduct);
            });
        }

        // Pending on every path; completion happens only through the ConfirmPendingPurchase calls
        // above.
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
    {
        // Outside Outgame the failure is only logged, and the loading canvas is left as it is.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Outgame")
        {
            Debug.Log("PurchaseManager.PurchaseProcessingResult: Not Outgame");
            return;
        }

        UIManager.Instance.HideCanvas("Loading Canvas");

        // A user cancellation shows the localized cancel message. Any other reason fills the
        // localized failure format with the store-specific id and the reason.
        if (failureReason == PurchaseFailureReason.UserCancelled)
        {
            UIManager.Instance.ShowAlertLocalized("UI.Message.purchase_canceled", null, null);
        }
        else
        {
            UIManager.Instance.ShowAlert(string.Format(
                SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Message.purchase_failed_reason"),
                product.definition.storeSpecificId,
                failureReason), null, null, false);
        }
    }

    /// <summary>
    /// Returns the subscription's expiry as seconds since 1970-01-01, or 0 when the store is not
    /// initialized or SubscriptionManager cannot read the receipt. For example, an expiry of
    /// 1970-01-02 00:00 gives 86400.
    /// </summary>
    public double GetMostRecentSubscriptionInfoExpireDate(string id)
    {
        if (!isInited)
        {
            return 0;
        }

        Product product = storeController.products.WithID(id);

        if (CheckIfProductIsAvailableForSubscriptionManager(product.receipt))
        {

            DateTime mostRecent = new SubscriptionManager(product, null).getSubscriptionInfo().getExpireDate().ToLocalTime();

            // Both instants go through ToLocalTime before subtracting, so the difference is
            // measured on the same clock.
            DateTime unixBase = new DateTime(1970, 1, 1).ToLocalTime();
            return (mostRecent - unixBase).TotalSeconds;
        }

        return 0;
    }

    /// <summary>
    /// Decides whether SubscriptionManager can parse a receipt. The wrapper needs Store and
    /// Payload. For Google Play, the payload's json field must hold a developerPayload containing
    /// is_free_trial and has_introductory_price_trial. The Apple, Amazon and Mac store names are
    /// accepted without checks, and any other store returns false.
    /// </summary>
    private bool CheckIfProductIsAvailableForSubscriptionManager(string receipt)
    {
        // The cast assumes the receipt decodes to a JSON object.
        var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
        if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
        {
            Debug.Log("PurchaseManager.CheckIfProductIsAvailableForSubscriptionManager: The product receipt does not contain enough information");
            return false;
        }
        var store = (string)receipt_wrapper["Store"];
        var payload = (string)receipt_wrapper["Payload"];

        // A null Payload value returns false, as does any store not listed below.
        if (payload != null)
        {
            switch (store)
            {
                case GooglePlay.Name:
                    {
                        var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                        if (!payload_wrapper.ContainsKey("json"))
                        {
                            Debug.Log("PurchaseManager.CheckIfProductIsAvailableForSubscriptionManager: The product receipt does not contain enough information, the 'json' field is missing");
                            return false;
                        }
                        // The json field is a string holding nested JSON, so it is decoded a
                        // second time.
                        var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                        if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload"))
                        {
                            Debug.Log("PurchaseManager.CheckIfProductIsAvailableForSubscriptionManager: The product receipt does not contain enough information, the 'developerPayload' field is missing");
                            return false;
                        }
                        // developerPayload is decoded a third time; both trial keys must be
                        // present for true.
                        var developerPayloadJSON = (Dictionary<string, object>)MiniJson.JsonDecode((string)original_json_payload_wrapper["developerPayload"]);
                        if (developerPayloadJSON == null || !developerPayloadJSON.ContainsKey("is_free_trial") || !developerPayloadJSON.ContainsKey("has_introductory_price_trial"))
                        {
                            Debug.Log("PurchaseManager.CheckIfProductIsAvailableForSubscriptionManager: The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                            return false;
                        }
                        return true;
                    }

                case AppleAppStore.Name:
                case AmazonApps.Name:
                case MacAppStore.Name:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        return false;
    }
}
