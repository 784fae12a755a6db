// Stand-in for Unity IAP (UnityEngine.Purchasing): a store on this device that knows the products it
// is given and takes no money. A purchase ends in OnPurchaseFailed(UserCancelled) unless a test has
// called StandInStore.PayNextPurchase(receipt); restore completes with nothing restored.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Each listener callback here runs synchronously inside the call that triggers it, whereas
    /// Unity IAP answers initialization and purchases later, from the store; this stub never calls
    /// OnInitializeFailed.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum FakeStoreUIMode { Default, StandardUser }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseFailureReason { ProductUnavailable, UserCancelled }

    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IPurchasingModule
    {
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class AmazonApps
    {
        public const string Name = "AmazonAppStore";
    }

    public static class MacAppStore
    {
        public const string Name = "MacAppStore";
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        /// <summary>
        /// This stub never reads the mode; in Unity it chooses how the fake store's dialogs behave.
        /// </summary>
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The modules are ignored; Unity sets up its stores from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    /// <summary>The stand-in store has no price list: prices are empty and no currency is named.</summary>
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = "";
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Fixed at true; in Unity it depends on whether the store offers the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(IEnumerable<Product> products)
        {
            this.products = products.ToArray();
        }

        public Product[] all
        {
            get { return (Product[])products.Clone(); }
        }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.definitions.Select(d => new Product(d)));
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store behind IStoreController. It pays only after a test's own PayNextPurchase call, once
    /// per call; every other purchase is cancelled as a user who does not pay would cancel it.
    /// </summary>
    public sealed class StandInStore : IStoreController, IExtensionProvider
    {
        private readonly Queue<string> paidReceipts = new Queue<string>();
        private readonly IStoreListener listener;
        private readonly ProductCollection collection;
        private readonly AppleExtensions apple = new AppleExtensions();

        internal StandInStore(IStoreListener listener, IEnumerable<Product> products)
        {
            this.listener = listener;
            collection = new ProductCollection(products);
        }

        /// <summary>Test only: this store's next InitiatePurchase pays and hands ProcessPurchase a product with this receipt.</summary>
        public void PayNextPurchase(string receipt)
        {
            paidReceipts.Enqueue(receipt);
        }

        public ProductCollection products
        {
            get { return collection; }
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null || collection.WithID(product.definition.id) != product)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (paidReceipts.Count == 0)
            {
                Debug.Log("StandInStore: purchase of " + product.definition.id + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                return;
            }
            string receipt = paidReceipts.Dequeue();
            product.receipt = receipt;
            product.transactionID = TransactionIdOf(receipt);
            Debug.Log("StandInStore: purchase of " + product.definition.id + " paid, transaction " + product.transactionID);
            // The PurchaseProcessingResult returned is ignored and ConfirmPendingPurchase does
            // nothing, so a Pending answer is not held until confirmation as Unity holds it.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void ConfirmPendingPurchase(Product product)
        {
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (apple is T)
                return (T)(object)apple;
            return default(T);
        }

        private static string TransactionIdOf(string receipt)
        {
            Dictionary<string, object> wrapper = MiniJson.JsonDecode(receipt) as Dictionary<string, object>;
            object id;
            if (wrapper != null && wrapper.TryGetValue("TransactionID", out id) && id is string && (string)id != "")
                return (string)id;
            return Guid.NewGuid().ToString("N");
        }

        private sealed class AppleExtensions : IAppleExtensions
        {
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("StandInStore: restore found nothing to restore");
                if (callback != null)
                    callback(true);
            }

            /// <summary>
            /// The callback is dropped, so no purchase is ever reported as deferred, unlike Unity's
            /// Apple store, which calls it for a deferred purchase.
            /// </summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
            }
        }
    }
}
