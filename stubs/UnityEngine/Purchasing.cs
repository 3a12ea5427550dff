// Stand-in for the billing service in Unity IAP's shape (UnityEngine.Purchasing): no real store; every purchase answers unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;

// Only the test assembly sees the internal switch StoreStandIn.AnswerPaid.
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine.Purchasing;

public enum ProductType { Consumable, NonConsumable }

public enum PurchaseFailureReason
{
    PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
    UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
}

public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

public enum PurchaseProcessingResult { Complete, Pending }

public class ProductDefinition
{
    public string id;
    public ProductType type;
}

public class ProductMetadata
{
    public string localizedPriceString;
}

public class Product
{
    public ProductDefinition definition;
    public ProductMetadata metadata;
    public string receipt;
    public string transactionID;
    public bool availableToPurchase;
}

public class ProductCollection
{
    internal readonly List<Product> list = new List<Product>();

    // Null when the store does not sell that id.
    public Product WithID(string id) => list.Find(p => p.definition.id == id);
}

public class PurchaseEventArgs
{
    public Product purchasedProduct;
}

public interface IStoreListener
{
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    void OnInitializeFailed(InitializationFailureReason error);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    void OnPurchaseFailed(Product i, PurchaseFailureReason p);
}

public interface IExtensionProvider
{
}

public interface IStoreController
{
    ProductCollection products { get; }
    void InitiatePurchase(Product product);
}

public class StandardPurchasingModule
{
    static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

    public static StandardPurchasingModule Instance() => instance;
}

public class ConfigurationBuilder
{
    internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

    /// <summary>
    /// The module argument is ignored here, whereas in Unity IAP it supplies the stores that the
    /// builder configures.
    /// </summary>
    public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

    public ConfigurationBuilder AddProduct(string id, ProductType type)
    {
        definitions.Add(new ProductDefinition { id = id, type = type });
        return this;
    }
}

public static class UnityPurchasing
{
    // Registered products that store_listing.txt lists ("id=price" or "id TAB price") are for sale at that
    // price; the others are left out. Answers the listener at once.
    public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
    {
        var prices = new Dictionary<string, string>();
        var file = Path.Combine(AppContext.BaseDirectory, "store_listing.txt");
        foreach (var line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
        {
            // For "coins=0.99" cut is 5, giving id "coins" and price "0.99"; a line starting with
            // its separator gives cut 0 and is skipped, and a later line for the same id wins.
            int cut = line.IndexOfAny(new[] { '\t', '=' });
            if (cut > 0 && !line.StartsWith("#"))
            {
                prices[line.Substring(0, cut).Trim()] = line.Substring(cut + 1).Trim();
            }
        }
        var controller = new StoreController(listener);
        foreach (var d in builder.definitions)
        {
            if (prices.TryGetValue(d.id, out var price) && controller.products.WithID(d.id) == null)
            {
                var metadata = new ProductMetadata { localizedPriceString = price };
                controller.products.list.Add(new Product { definition = d, metadata = metadata, availableToPurchase = true });
            }
        }
        if (controller.products.list.Count == 0)
        {
            listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            return;
        }
        StoreStandIn.controller = controller;
        listener.OnInitialized(controller, controller);
    }
}

// The billing stand-in's switches: none is public, and no setting, argument or command reads them.
public static class StoreStandIn
{
    // Only a test's own call sets this; GameLoop.Reset puts it back to unpaid.
    internal static bool AnswerPaid;

    // The store as last initialized; GameLoop.Reset clears it.
    internal static IStoreController controller;

    internal static void Answer(IStoreController from, IStoreListener listener, Product product)
    {
        var id = product.definition.id;
        if (from != controller)
        {
            Debug.Log("Billing stand-in: the store is not initialized; " + id + " is unavailable");
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
        }
        else if (!AnswerPaid)
        {
            Debug.Log("Billing stand-in: declined " + id + " (no real store: every purchase answers unpaid)");
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
        else
        {
            product.transactionID = Guid.NewGuid().ToString();
            // This receipt carries Store and TransactionID like Unity IAP's unified receipt, but a
            // ProductId where that receipt carries the store's Payload.
            product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["Store"] = "StandIn", ["TransactionID"] = product.transactionID, ["ProductId"] = id
            });
            // The result is ignored, so a Pending answer is dropped, unlike Unity IAP, which
            // delivers a pending purchase again until it is confirmed.
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }
    }
}

class StoreController : IStoreController, IExtensionProvider
{
    readonly IStoreListener listener;

    public StoreController(IStoreListener listener)
    {
        this.listener = listener;
    }

    public ProductCollection products { get; } = new ProductCollection();

    // The answer comes on the next frame.
    public void InitiatePurchase(Product product) => GameLoop.Post(() => StoreStandIn.Answer(this, listener, product));
}
