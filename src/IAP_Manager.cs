/*
 * Manages in-app purchases through Unity IAP. It builds the store catalog from a shop list asset,
 * initializes the store with itself as listener, starts purchases, and reports outcomes through
 * two events. ProcessPurchase always returns Pending, so every delivered purchase stays open with
 * the store and is kept in a dictionary until server validation through DB_Manager answers Success
 * or ValidationError; ConfirmPendingPurchase then closes it and drops the entry. On iPhone and
 * OSX, pending entries are also mirrored into a device info list with DB_Manager's transaction ID
 * and saved, so UpdateLocalPendingProducts can later reconcile that list with the store.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine.UI;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

/// <summary>
/// A scene singleton that the store calls back through IStoreListener. Most public methods first
/// check IsInitialized.
/// </summary>
public class IAP_Manager : SingletonBehaviour<IAP_Manager>, IStoreListener
{
    /// <summary>
    /// Gets UnknownError when a purchase cannot start and UnknownItem for a product the catalog
    /// lacks. It gets PendingTest when auto-validation is off; otherwise it gets the server's
    /// validation response.
    /// </summary>
    public event Action<string /* productId */, DBServerResponse /*response*/> actionPurchaseResult;
    /// <summary>
    /// Raised only from OnPurchaseFailed, carrying the store's own failure reason.
    /// </summary>
    public event Action<string /* productId */, PurchaseFailureReason /*reason*/> actionPurchaseFailed;

    /// <summary>
    /// Stays null until OnInitialized stores it; Start and IsInitialized test for that.
    /// </summary>
    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;

    public shop_list_sobj shopListObj;

    /// <summary>
    /// Set by OnInitializeFailed and cleared on each new attempt or on success. Nothing in this
    /// class retries initialization by itself.
    /// </summary>
    public bool initializeFailed = false;

    /// <summary>
    /// When true, ProcessPurchase sends the purchase for server validation at once. This class only
    /// ever sets it to true, in BuyProductID, so purchases delivered before any BuyProductID call
    /// are reported as PendingTest instead.
    /// </summary>
    public bool autoPendingValidate = false;

    [Header("Debug")]
    public bool debugAllPending = false;
    public bool debugIllegalPurchase = false;

    /// <summary>
    /// Keyed by product id, so it holds at most one Product per id; a later purchase of the same id
    /// replaces the earlier entry.
    /// </summary>
    private Dictionary<string, Product> pendingProducts = new Dictionary<string, Product>();

    [Header("Credits")]
    public credit_list_sobj creditShopList;

    // ====================

    protected override void Awake()
    {
        base.Awake();

        // Works on clones of the assigned assets, so changes made at runtime do not touch the
        // shared assets.
        shopListObj = Instantiate(shopListObj);

		creditShopList = Instantiate (creditShopList);
    }

    private void Start()
    {
        // Could check not still initializing
        if (m_StoreController == null)
        {
            // InitializePurchasing also returns early once initialized, so a second call from
            // elsewhere is harmless.
            InitializePurchasing();
        }
    }

    #region Instance
    public void InitializePurchasing()
    {
        // IsInitialized also needs DB_Manager.instance. If DB_Manager is absent, a call made here
        // starts a fresh initialization even when the store is ready.
        if (IsInitialized())
        {
            return;
        }
        Debug.LogFormat("InitializePurchasing > time:{0}", Time.time);
        initializeFailed = false;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Each entry registers its generic productId together with its App Store and Google Play
        // ids. Later lookups use WithID with the generic id.
        for (int i = 0, count = shopListObj.productList.Count; i < count; ++i)
        {
            builder.AddProduct(
                shopListObj.productList[i].productId,
                shopListObj.productList[i].productType,
                new IDs()
            { { shopListObj.productList[i].productIdSubscription.ios, AppleAppStore.Name },
                { shopListObj.productList[i].productIdSubscription.android, GooglePlay.Name }
            }
                );
        }

        // This call is asynchronous; the result arrives later in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    /* Is initialization successed. */
    public bool IsInitialized()
    {
        if (m_StoreController == null || m_StoreExtensionProvider == null)
        {
            return false;
        }

        if (DB_Manager.instance == null)
        {
            return false;
        }
        return true;
    }

    public shop_list_sobj.ProductInfo GetProductInfo(string productId)
    {
        // Returns the first entry whose productId matches, or the type's default value when none
        // does.
        shop_list_sobj.ProductInfo tempInfo = shopListObj.productList.Find(info => info.productId == productId);

        return tempInfo;
    }

    public Product GetProduct(string productId)
    {
        if (IsInitialized())
        {
            // WithID gives null for an id the catalog lacks.
            Product product = m_StoreController.products.WithID(productId);
            return product;
        }
        return null;
    }

    public void BuyProductID(string productId, string developerPayload = null)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Set before the purchase starts, so the ProcessPurchase that follows validates
                // with the server instead of only reporting PendingTest.
                autoPendingValidate = true;
                // The wait panel shown here is cleared by ProcessPurchase or OnPurchaseFailed,
                // whichever the store calls.
                DB_Manager.instance.InstanceLoadingWaitPanel();

                // The developer payload is passed only on Android; on other platforms it is
                // dropped.
                if (Application.platform != RuntimePlatform.Android)
                {
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    m_StoreController.InitiatePurchase(product, developerPayload);
                }
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                // A purchase that cannot start goes to actionPurchaseResult with UnknownError, not
                // to actionPurchaseFailed.
                if (actionPurchaseResult != null)
                {
                    actionPurchaseResult(productId, DBServerResponse.UnknownError);
                }
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
            if (actionPurchaseResult != null)
            {
                actionPurchaseResult(productId, DBServerResponse.UnknownError);
            }
        }
    }

    /* Restore purchases. */
    public void RestorePurchases(Action<bool> callback)
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting for longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        // Restored products reach ProcessPurchase one by one; the callback below only reports
        // whether the restore request completed.
        Debug.Log("RestorePurchases started ...");

        // Fetch the Apple store-specific subsystem.
        var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
        // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
        // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
        apple.RestoreTransactions((result) =>
        {
            if (result)
            {
                // This does not mean anything was restored,
                // merely that the restoration process succeeded.
                Debug.Log("This does not mean anything was restored, merely that the restoration process succeeded.");
            }
            else
            {
                // Restoration failed.
                Debug.Log("Restoration failed.");
            }

            // The caller receives the store's result flag whether it is true or false.
            if (callback != null)
            {
                callback(result);
            }
        });
    }


    //  
    // --- IStoreListener
    //
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: IAP PASS Success");
        // Storing both values makes IsInitialized true, as long as DB_Manager exists.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        initializeFailed = false;

        // On AOS auto restore
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.OSXPlayer)
        {
            var apple = extensions.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) =>
            {
                if (result)
                {
                    // This does not mean anything was restored,
                    // merely that the restoration process succeeded.
                    Debug.Log("This does not mean anything was restored, merely that the restoration process succeeded.");
                }
                else
                {
                    // Restoration failed.
                    Debug.Log("Restoration failed.");
                }
            });
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        // Leaves the store fields null, so IsInitialized stays false and purchase calls report
        // failure.
        initializeFailed = true;
    }

    /// <summary>
    /// Every path returns Pending, so the store keeps each transaction open until
    /// ConfirmPendingPurchase. Unknown items are never confirmed here.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        DB_Manager.instance.ClearLoadingWaitPanel();
        if (GetProduct(args.purchasedProduct.definition.id) != null)
        {
            Debug.LogFormat("ProcessPurchase OK:{0}  > time:{1}", args.purchasedProduct.definition.id, Time.time);

            // Recorded before validation starts, so a validation that never ends in Success or
            // ValidationError leaves the entry for GetPendingProducts to offer again.
            UpdatePendingProduct(args.purchasedProduct.definition.id, args.purchasedProduct);

            if (autoPendingValidate)
            {
                ValidatePurchase(args.purchasedProduct);
            }
            else
            {
                if (actionPurchaseResult != null)
                {
                    // With auto-validation off, listeners decide when to call ValidatePurchase.
                    actionPurchaseResult(args.purchasedProduct.definition.id, DBServerResponse.PendingTest);
                }
            }
            return PurchaseProcessingResult.Pending;
        }

        Debug.Log("ProcessPurchase NG (Unknown Item): " + args.purchasedProduct.definition.id);
        if (actionPurchaseResult != null)
        {
            actionPurchaseResult(args.purchasedProduct.definition.id, DBServerResponse.UnknownItem);
        }

        // The unknown product stays pending with the store and is not added to pendingProducts.
        return PurchaseProcessingResult.Pending;
    }

    private void OnProductsRetrieved(List<ProductDescription> products)
    {
        Debug.Log("OnProductsRetrieved");
    }

    public void ValidatePurchase(Product product)
    {
        //------------------------------------
        // Validate  Product
        string receipt = string.Empty;

        if (product.hasReceipt)
        {
            receipt = product.receipt; // Entire Receipt as Base64 encoded string.
        }

        // Validate purchase receipt to server (by DB_Manager)
        StartCoroutine(DB_Manager.instance._purchiseValidate(
            product,
            (DBServerResponse response) =>
            {
                // Only these two responses are final, so they close the transaction. Any other
                // response leaves the product pending so validation can be tried again.
                if (response == DBServerResponse.Success || response == DBServerResponse.ValidationError)
                {
                    // These should be completed regardless of whether validation succeeds or fails
                    ConfirmPendingPurchase(product);
                }

                // Listeners are told the response after confirmation, whatever the response is.
                if (actionPurchaseResult != null)
                {
                    actionPurchaseResult(product.definition.id, response);
                }
            }));
    }

    /// <summary>
    /// Runs validation ten times in a row, each run waiting for the previous coroutine to finish.
    /// Each Success or ValidationError answer confirms the purchase again and raises
    /// actionPurchaseResult again.
    /// </summary>
    private IEnumerator ValidatePurchaseTest(Product product)
    {
        for (int i = 0; i < 10; ++i)
        {
            yield return StartCoroutine(DB_Manager.instance._purchiseValidate(
            product,
            (DBServerResponse response) =>
            {
                if (response == DBServerResponse.Success || response == DBServerResponse.ValidationError)
                {
                    // These should be completed regardless of whether validation succeeds or fails
                    ConfirmPendingPurchase(product);
                }

                if (actionPurchaseResult != null)
                {
                    actionPurchaseResult(product.definition.id, response);
                }
            }));
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // The failed product is not removed from pendingProducts or from the device list.
        DB_Manager.instance.ClearLoadingWaitPanel();

        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.id, failureReason));
        if (actionPurchaseFailed != null)
        {
            actionPurchaseFailed(product.definition.id, failureReason); // purchae pop is close
        }
    }

    public void ConfirmPendingPurchase(Product product)
    {
        // Needs the store controller, so it throws if called before OnInitialized. It then removes
        // the entry from the dictionary and, on Apple platforms, from the saved device list.
        m_StoreController.ConfirmPendingPurchase(product);
        UpdatePendingProduct(product.definition.id, product, true);
    }
    #endregion


    // ------------------------------------
    #region Global Methods
    /* Is pending purchase list. */
    public bool IsPendingProducts()
    {
        return pendingProducts.Count == 0 ? false : true;
    }

    /* Is pending purchase by product id. */
    public bool IsPendingProduct(string productId)
    {
        return pendingProducts.ContainsKey(productId);
    }

    /* Get pending purchase product list. */
    public Product[] GetPendingProducts()
    {
        // The keys are copied first because the loop removes entries through UpdatePendingProduct,
        // and changing a Dictionary while enumerating it throws.
        string[] keys = new string[pendingProducts.Count];
        pendingProducts.Keys.CopyTo(keys, 0);

        List<Product> products = new List<Product>(keys.Length);
        foreach (string key in keys)
        {
            Product product = pendingProducts[key];
            // A null entry or one without a receipt is dropped and confirmed instead of returned.
            // For example, with A holding a receipt and B without one, the result is [A] and B is
            // closed with the store.
            if (product != null && product.hasReceipt)
            {
                products.Add(product);
            }
            else
            {
                UpdatePendingProduct(key, product, true);
                if (product != null)
                {
                    // ConfirmPendingPurchase removes the key a second time; that does nothing
                    // because it is already gone.
                    ConfirmPendingPurchase(product);
                }
            }
        }
        if (products.Count >= 1)
        {
            return products.ToArray();
        }

        // Returns null rather than an empty array when nothing qualifies, so callers must check
        // for null.
        return null;
    }

    /// <summary>
    /// Removing and then adding acts as insert-or-replace. With isRemove set, the entry is only
    /// deleted.
    /// </summary>
    private void UpdatePendingProduct(string key, Product product, bool isRemove = false)
    {
        if (pendingProducts.ContainsKey(key))
        {
            pendingProducts.Remove(key);
        }

        if (!isRemove)
        {
            pendingProducts.Add(key, product);
        }

        // Only Apple platforms mirror pending purchases into the saved device info.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        { // Device save
            U_Device_Info deviceInfo = uManager_script.instance.deviceObj;
            U_Device_Info.PendingProducts pendingItem = deviceInfo.pendingProducts.Find(pending => pending.key.CompareTo(key) == 0);
            if (!isRemove)
            {
                // A device record is created only when none exists for the key and DB_Manager
                // holds a nonzero transaction ID. An existing record keeps its first transaction
                // ID.
                if (pendingItem == null && DB_Manager.instance.purchaseTransactionID != 0)
                {
                    pendingItem = new U_Device_Info.PendingProducts();
                    // The key is taken from the product id. This matches the key argument on the
                    // add path, since ProcessPurchase passes that same id.
                    pendingItem.key = string.Copy(product.definition.id);
                    pendingItem.purchaseTransactionID = DB_Manager.instance.purchaseTransactionID;

                    deviceInfo.pendingProducts.Add(pendingItem);
                    DataFormat.Save();
                }
            }
            else
            {
                if (pendingItem != null)
                {
                    deviceInfo.pendingProducts.Remove(pendingItem);
                    DataFormat.Save();
                }
            }
        }

    }


    public bool IsIOS()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            return true;
        }
        return false;
    }

    public long GetTransactionId(string key)
    {
        // Returns 0 on other platforms or when no record exists. Zero is also the value that
        // UpdatePendingProduct refuses to store.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            U_Device_Info deviceInfo = uManager_script.instance.deviceObj;
            U_Device_Info.PendingProducts pendingItem = deviceInfo.pendingProducts.Find(pending => pending.key.CompareTo(key) == 0);
            if (pendingItem != null)
            {
                return pendingItem.purchaseTransactionID;
            }
        }
        return 0;
    }

    public bool IsLocalPendingProduct()
    {
        // There is no platform check here, but only Apple platforms ever add to this list, so
        // elsewhere it is normally empty.
        U_Device_Info deviceInfo = uManager_script.instance.deviceObj;
        return deviceInfo.pendingProducts.Count > 0;
    }

    public void ClearLocalPendingProduct()
    {
        U_Device_Info deviceInfo = uManager_script.instance.deviceObj;
        // Unlike the other methods that change this list, this one does not call DataFormat.Save
        // itself.
        deviceInfo.pendingProducts.Clear();
    }

    public void UpdateLocalPendingProducts()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            string msg = string.Empty;
            // GetPendingProducts also confirms and drops receipt-less entries as a side effect,
            // before the comparison below runs.
            Product[] pending = GetPendingProducts();
            List<U_Device_Info.PendingProducts> localList = uManager_script.instance.deviceObj.pendingProducts;
            List<U_Device_Info.PendingProducts> removeProducts = new List<U_Device_Info.PendingProducts>();
            foreach (U_Device_Info.PendingProducts pendingObj in localList)
            {
                // A device record survives only if some returned Product has its key. A record
                // with a null key is always removed.
                bool isFind = false;
                if (pending != null)
                {
                    foreach (Product product in pending)
                    {
                        if (pendingObj.key != null && product.definition.id.CompareTo(pendingObj.key) == 0)
                        {
                            isFind = true;
                            break;
                        }
                    }
                }

                if (!isFind)
                {
                    // For example, with device records A and B and only A pending with a receipt,
                    // the message becomes "Remove Products: B".
                    string temp = (pendingObj.key == null) ? "UnknownId" : pendingObj.key;
                    if (msg.Length == 0)
                    {
                        msg = "Remove Products: " + temp;
                    }
                    else
                    {
                        msg += ", " + temp;
                    }
                    removeProducts.Add(pendingObj);
                }
            }
            // Removal happens after the loop because removing from a list during foreach throws.
            // Matching is by reference.
            localList.RemoveAll(local => removeProducts.Find(remove => remove == local) != null);

            // Saves only when at least one record was removed.
            if (msg.Length != 0)
            {
                Debug.Log(msg);
                DataFormat.Save();
            }
        }
    }
    #endregion
}
