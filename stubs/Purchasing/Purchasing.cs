// Stand-in for the in-app purchasing SDK: a local store holding the configured products. A purchase
// answers unpaid (OnPurchaseFailed) unless a test sets StandardPurchasingModule.TestPurchasesPay;
// then ProcessPurchase gets a plain JSON receipt that the Security validator reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        /// <summary>
        /// Only NonConsumable exists in this stub; the real enum also has Consumable (0) and
        /// Subscription.
        /// </summary>
        NonConsumable = 1
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>Set by tests only: purchases then succeed instead of being declined.</summary>
        public static bool TestPurchasesPay;

        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    /// <summary>Store-specific ids of one product, keyed by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            ids[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        public string id;
        internal string storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase;
        public string receipt;
    }

    public class ProductCollection
    {
        internal Product[] all;

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored, and each call gives a new, empty builder.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>The stand-in store plays Google Play, so the product gets its Google Play id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs.Where(x => x.Key == GooglePlay.Name).Select(x => x.Value).FirstOrDefault();
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition { id = id, storeSpecificId = storeId ?? id });
            return this;
        }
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
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// The listener is called back before Initialize returns, whereas the real SDK answers
        /// later, asynchronously.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            LocalStore store = new LocalStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    internal class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static int transactions;
        private readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        public LocalStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection { all = definitions.Select(d => new Product { definition = d, availableToPurchase = true }).ToArray() };
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null || !products.all.Contains(product) || !product.availableToPurchase)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!StandardPurchasingModule.TestPurchasesPay)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            int n = ++transactions;
            product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", "GPA.0000-" + n.ToString("D4") },
                { "productId", product.definition.storeSpecificId },
                { "packageName", Application.bundleIdentifier },
                { "purchaseToken", "token-" + n.ToString("D4") }
            });
            // ProcessPurchase runs before InitiatePurchase returns, and its result is ignored; the
            // real store calls back asynchronously and keeps the transaction pending until
            // Complete is returned.
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        /// <summary>
        /// Always answers false at once and restores nothing, unlike the real Apple extension,
        /// which restores from the store first.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
