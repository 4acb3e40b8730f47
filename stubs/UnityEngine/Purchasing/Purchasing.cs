// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Every purchase fails as cancelled on
// the next frame and no product has a receipt, unless a test calls StandInStore.MarkOwned.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(IEnumerable<Product> products)
        {
            all = products.ToArray();
        }

        public Product[] all { get; }
        public HashSet<Product> set => new HashSet<Product>(all);

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
        public Product WithStoreSpecificID(string id) => all.FirstOrDefault(p => p.definition.storeSpecificId == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    /// <summary>
    /// Unity IAP's IAppleExtensions declares members such as RestoreTransactions. This one has
    /// none, so it can be obtained but not used.
    /// </summary>
    public interface IAppleExtensions : IStoreExtension
    {
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() => s_instance;
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                m_ids[store] = id;
            }
        }

        internal string For(string store) => m_ids.TryGetValue(store, out string id) ? id : null;

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => m_ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        private ConfigurationBuilder()
        {
        }

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored, and StandInStore always plays the store. In Unity IAP the
            // module picks the store for the platform.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        // The device is an Android one: a Google Play id given in storeIDs is the product's store id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, storeIDs?.For(GooglePlay.Name) ?? id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Initialize(listener, builder.products);
        }
    }

    // The store's side. Only a test's own call to MarkOwned makes a product owned; nothing is kept between runs.
    public static class StandInStore
    {
        private class Controller : IStoreController, IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
        {
            public IStoreListener Listener;
            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    EngineLoop.Post(() => Listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                if (s_pending != null)
                {
                    EngineLoop.Post(() => Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                s_pending = product;
                EngineLoop.Post(() =>
                {
                    // The user never pays: the store's sheet is dismissed unless a test marked the product owned meanwhile.
                    if (s_pending == product)
                    {
                        s_pending = null;
                        Listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                    }
                });
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            public void RestoreTransactions(Action<bool> callback)
            {
                EngineLoop.Post(() =>
                {
                    foreach (Product product in products.all.Where(p => p.hasReceipt))
                    {
                        // The returned PurchaseProcessingResult is ignored here and in MarkOwned.
                        // In Unity IAP, Pending keeps the transaction open until
                        // ConfirmPendingPurchase is called, and this controller has no such
                        // method.
                        Listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    callback?.Invoke(true);
                });
            }
        }

        private static readonly HashSet<string> s_owned = new HashSet<string>();
        private static Controller s_controller;
        private static Product s_pending;
        private static int s_transactions;

        static StandInStore()
        {
            EngineLoop.Resetting += () =>
            {
                s_owned.Clear();
                s_controller = null;
                s_pending = null;
                s_transactions = 0;
            };
        }

        internal static void Initialize(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            var controller = new Controller { Listener = listener, products = new ProductCollection(definitions.Select(d => new Product(d))) };
            EngineLoop.Post(() =>
            {
                if (controller.products.all.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                foreach (Product product in controller.products.all.Where(p => s_owned.Contains(p.definition.id)))
                {
                    GiveReceipt(product);
                }
                s_controller = controller;
                listener.OnInitialized(controller, controller);
            });
        }

        // Test hook: the user has paid for this product. It gets a receipt, and the initialised listener receives
        // ProcessPurchase on the next frame (this also settles a pending purchase of it).
        public static void MarkOwned(string productId)
        {
            s_owned.Add(productId);
            Product product = s_controller?.products.WithID(productId);
            if (product == null)
            {
                return;
            }
            if (s_pending == product)
            {
                s_pending = null;
            }
            GiveReceipt(product);
            IStoreListener listener = s_controller.Listener;
            EngineLoop.Post(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
        }

        private static void GiveReceipt(Product product)
        {
            s_transactions++;
            product.transactionID = "standin-" + s_transactions;
            // The Payload is empty here. A Google Play receipt from Unity IAP carries the store's
            // purchase data and signature in it, which receipt validators read.
            product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
        }
    }
}
