// Stands in for Unity IAP (UnityEngine.Purchasing): products as asked; every purchase answers unpaid unless a test sets FakeStore.bTestPaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IPurchasingModule { }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string _id, ProductType _type) { id = _id; type = _type; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true here; the real value comes from the store.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        /// <summary>
        /// Every product gets the fixed price 0.99 USD; real metadata comes from the store listing.
        /// </summary>
        public Product(ProductDefinition _def) { definition = _def; metadata = new ProductMetadata { localizedPrice = 0.99m, isoCurrencyCode = "USD" }; }
    }

    public class ProductCollection
    {
        private readonly List<Product> listProduct = new List<Product>();
        public Product WithID(string id) { return listProduct.Find(p => p.definition.id == id); }
        internal void Add(Product p) { listProduct.Add(p); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> listDef = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { listDef.Add(new ProductDefinition(id, type)); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            FakeStore store = new FakeStore(listener);
            foreach (ProductDefinition def in builder.listDef)
            {
                if (store.products.WithID(def.id) == null)
                    store.products.Add(new Product(def));
            }
            Engine.Calls.Add("IAP.Initialize " + builder.listDef.Count);
            // OnInitialized runs inside Initialize, and initialization never fails here; Unity IAP
            // answers later, after asking the store.
            listener.OnInitialized(store, store);
        }
    }

    // The fake store: controller and extension provider in one.
    public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Only a test's own code sets this; then purchases answer paid.
        public static bool bTestPaid = false;
        private static int nTransaction = 0;
        private readonly IStoreListener listener;
        public ProductCollection products { get; private set; }

        internal FakeStore(IStoreListener _listener) { listener = _listener; products = new ProductCollection(); }

        public void InitiatePurchase(Product product)
        {
            Engine.Calls.Add("IAP.InitiatePurchase " + product.definition.id + (bTestPaid ? " paid" : " unpaid"));
            if (!bTestPaid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"T" + (++nTransaction) + "\",\"Payload\":\"" + product.definition.id + "\"}";
            // The result of ProcessPurchase is ignored here; Unity IAP keeps a purchase pending
            // until it answers Complete or the purchase is confirmed later.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            Engine.Calls.Add("IAP.RestoreTransactions");
            // Always answers false, as if the restore failed; Unity IAP answers true when a
            // restore succeeds.
            if (callback != null) callback(false);
        }
    }
}

namespace UnityEngine.Purchasing.MiniJSON
{
    public static class Json { }
}
