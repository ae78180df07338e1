/*
 * Registers every configured product with Unity Purchasing as non-consumable under its shared id,
 * mapped to its Google and Apple ids, and keeps the controller once OnInitialized arrives. BuyIap
 * allows one pending purchase at a time, parking the caller's callback in currentCallback until
 * ProcessPurchase or OnPurchaseFailed answers. ProcessPurchase validates the receipt locally, and
 * for receipts with a transaction id it confirms with brainCloud and updates profile currencies
 * before reporting success. HasBoughtIap treats a product as owned when every one of its
 * brainCloud currencies has a positive balance on the active profile.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using System.Linq;
using Assets.Scripts.BraincloudAPI;
using ArabicSupport;
using BitStrap;
using BrainCloud;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Fabric.Crashlytics;

public class IAPDatabase : BitStrap.Singleton<IAPDatabase>, IStoreListener
{
    [Serializable]
    public class Entry
    {
        /// <summary>
        /// Shared product id used by Unity Purchasing; braincloudCurrencies lists the balances
        /// HasBoughtIap checks.
        /// </summary>
        public string id;
        public string googleSKU;
        public string iosProductId;
        public bool availableInSinglePlayer;
        public string[] braincloudCurrencies;
    }

    /// <summary>
    /// Null until OnInitialized; IsInitialized requires both this and the extension provider.
    /// </summary>
    private IStoreController storeController;
    private IExtensionProvider storeExtensionProvider;

    public string androidPublicKey;
    public List<Entry> iaps;

    /// <summary>
    /// Non-null while a purchase is pending; it blocks further BuyIap calls.
    /// </summary>
    private Action<Entry, bool> currentCallback;

    void Start()
    {
        if (storeController == null)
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

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (Entry iap in iaps)
        {
            IDs ids = new IDs
            {
                { iap.googleSKU, GooglePlay.Name },
                { iap.iosProductId, AppleAppStore.Name }
            };
            builder.AddProduct(iap.id, ProductType.NonConsumable, ids);
        }

        // Asynchronous; the outcome arrives in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    public Entry FindIap(string id)
    {
        // Returns null when no entry has that id.
        return iaps.FirstOrDefault(iap => iap.id == id);
    }

    public void BuyIap(Entry iap, Action<Entry, bool> callback)
    {
        if (!IsInitialized())
        {
            Callback.Trigger(callback, iap, false);
            return;
        }

        Product product = storeController.products.WithID(iap.id);
        // Unknown or unavailable products, or a purchase already pending, return without invoking
        // the callback.
        if (product == null || !product.availableToPurchase || currentCallback != null)
        {
            return;
        }

        currentCallback = callback;
        storeController.InitiatePurchase(product);
    }

    public void RestoreIap(Entry iap, Action<Entry, bool> callback)
    {
        if (!IsInitialized())
        {
            Callback.Trigger(callback, iap, false);
            return;
        }

        // Restoring runs only on iOS and macOS players; other platforms return without calling
        // back.
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXPlayer)
        {
            return;
        }

        IAppleExtensions extension = storeExtensionProvider.GetExtension<IAppleExtensions>();
        extension.RestoreTransactions(result =>
        {
            // nothing
        });
    }

    public bool HasBoughtIap(string productId)
    {
        Entry iap = iaps.FirstOrDefault(x => x.id == productId);
        PlayerProfile profile = PlayerProfile.ActiveProfile;

        if (iap == null || profile == null)
        {
            return false;
        }

        // An entry with an empty currency list counts as bought. For currencies {a, b}, a zero or
        // missing balance for b returns false.
        foreach (string currency in iap.braincloudCurrencies)
        {
            if (!profile.currency.ContainsKey(currency) || profile.currency[currency].balance <= 0)
            {
                return false;
            }
        }

        return true;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Crashlytics.RecordCustomException("UnityPurchasingInitializeFailed", error.ToString(), string.Empty);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Null if the purchased id is not in iaps.
        Entry boughtIap = iaps.FirstOrDefault(x => x.id == args.purchasedProduct.definition.id);
        // Copied locally because currentCallback is cleared at the end of this method, before the
        // asynchronous brainCloud reply can arrive.
        Action<Entry, bool> callback = currentCallback;

        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, the receipts contains multiple products.
            IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt receipt in result)
            {
                GooglePlayReceipt google = (GooglePlayReceipt)receipt;
                // Without a transaction id, success is reported at once through the still-set
                // currentCallback, with no server confirmation.
                if (string.IsNullOrEmpty(google.transactionID))
                {
                    Callback.Trigger(currentCallback, boughtIap, true);
                }
                else
                {
                    BrainCloudClient.Instance.ProductService.ConfirmGooglePlayPurchase(
                        google.transactionID,
                        google.productID,
                        google.purchaseToken,
                        (json, obj) =>
                        {
                            // The reply's playerCurrency replaces the profile's currencies before
                            // the caller is told of success.
                            BcPlayerCurrency currency = JsonReader.Deserialize<BcResponse<BcIapResponse>>(json).data.playerCurrency;
                            PlayerProfile.ActiveProfile.UpdateCurrencies(currency);
                            Callback.Trigger(callback, boughtIap, true);
                        },
                        (status, code, error, cbObject) =>
                        {
                            Callback.Trigger(callback, boughtIap, false);
                        });
                }
            }
        }
        catch (IAPSecurityException)
        {
            // A receipt that fails validation is reported as a failed purchase.
            Callback.Trigger(currentCallback, boughtIap, false);
        }

        // Cleared here so a new purchase can start even while a brainCloud confirmation is still
        // pending.
        currentCallback = null;
        // Always returns Complete, whatever the validation outcome, so Unity Purchasing treats the
        // transaction as finished.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Entry boughtIap = iaps.FirstOrDefault(x => x.id == product.definition.id);
        // Reports failure to the pending caller, frees the purchase slot, and records the reason
        // with Crashlytics.
        Callback.Trigger(currentCallback, boughtIap, false);
        currentCallback = null;
        Crashlytics.RecordCustomException("PurchaseFailed", failureReason.ToString(), string.Empty);
    }
}
