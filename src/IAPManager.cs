using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// App store purchases. A product index is the server package id plus 9; the store knows each
/// product as "product_" + index.
/// </summary>
public class IAPManager : MonoSingleton<IAPManager>, IStoreListener
{
    // Season packs 17-22, remove-ad offers 23-25, booster bundles 30-34, unlimited lives 35-38.
    static readonly int[] productIndexes = { 17, 18, 19, 20, 21, 22, 23, 24, 25, 30, 31, 32, 33, 34, 35, 36, 37, 38 };

    IStoreController storeController;
    Action<PurchaseEventArgs> onPurchaseSuccess;
    Action<PurchaseFailureReason> onPurchaseFailed;

    void Awake()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (var index in productIndexes)
        {
            builder.AddProduct(GetProductId(index), ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    static string GetProductId(int index)
    {
        return "product_" + index;
    }

    public Product GetProduct(int index)
    {
        return storeController == null ? null : storeController.products.WithID(GetProductId(index));
    }

    public string GetPrettyLocalizedPriceString(string price)
    {
        return price.Trim();
    }

    /// <summary>
    /// False when the store has no such product; otherwise the purchase starts and one of the two
    /// callbacks runs when the store answers.
    /// </summary>
    public bool BuyProduct(int index, Action<PurchaseEventArgs> onSuccess, Action<PurchaseFailureReason> onFailed)
    {
        var product = GetProduct(index);
        if (product == null)
        {
            return false;
        }

        AppEventManager.m_TempBox.PurchaseFunnelStepElapsedTime = DateTime.Now;
        onPurchaseSuccess = onSuccess;
        onPurchaseFailed = onFailed;
        storeController.InitiatePurchase(product);
        return true;
    }

    public static void ConvertUnityIAPReceiptToDorteriaServerReceiptData(PurchaseEventArgs e, ReqPacketControlBuyPackage req)
    {
        if (e == null)
        {
            return;
        }
        req.product_id = e.purchasedProduct.definition.id;
        req.transaction_id = e.purchasedProduct.transactionID;
        req.receipt = e.purchasedProduct.receipt;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAPManager: store initialization failed, " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        onPurchaseSuccess?.Invoke(e);
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("IAPManager: purchase of " + product.definition.id + " failed, " + reason);
        onPurchaseFailed?.Invoke(reason);
    }
}
