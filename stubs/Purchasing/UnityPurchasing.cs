// Stand-in for Unity IAP (UnityEngine.Purchasing, billing; not rebuilt): UnityPurchasing.Initialize answers on a
// later frame with a store holding the products the game registered; every purchase answers unpaid on a later
// frame (OnPurchaseFailed with PaymentDeclined). Only a test may make a purchase pay, through
// UnityPurchasing.PayNextPurchaseForTest(); nothing in the game or the start calls it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        ExistingPurchasePending = 1,
        ProductUnavailable,
        PaymentDeclined = 5,
        Unknown = 7
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable = 1
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public class StandardPurchasingModule
    {
        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>
        /// The product type is not kept, and a repeated id is dropped.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!Products.Exists(p => p.id == id))
                Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static readonly List<KeyValuePair<int, Action>> s_Pending = new List<KeyValuePair<int, Action>>();
        static bool s_PayNextPurchase;

        static UnityPurchasing()
        {
            EngineLoop.OnFrameEnd += Deliver;
            EngineLoop.OnReset += () =>
            {
                s_Pending.Clear();
                s_PayNextPurchase = false;
            };
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<ProductDefinition>(builder.Products);
            // Every registered product counts as available and no store is asked; the answer is
            // delivered at the end of a later frame.
            Later(() =>
            {
                if (products.Count == 0)
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else
                {
                    var store = new Store(listener, new ProductCollection(products));
                    listener.OnInitialized(store, store);
                }
            });
        }

        /// <summary>TEST ONLY: the next purchase started pays (ProcessPurchase) instead of being declined.
        /// Cleared by EngineLoop.Reset. Never called by the game or the start.</summary>
        public static void PayNextPurchaseForTest() { s_PayNextPurchase = true; }

        internal static bool TakePayNextPurchase()
        {
            bool pay = s_PayNextPurchase;
            s_PayNextPurchase = false;
            return pay;
        }

        // Store answers come on a later frame, at its end, as Unity IAP answers asynchronously.
        internal static void Later(Action answer)
        {
            s_Pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
        }

        static void Deliver()
        {
            var due = s_Pending.FindAll(p => p.Key < Time.frameCount);
            s_Pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var answer in due)
            {
                try
                {
                    answer.Value();
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                }
            }
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener m_Listener;
            bool m_Purchasing;

            public Store(IStoreListener listener, ProductCollection products)
            {
                m_Listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    Debug.LogWarning("Unity IAP: Trying to purchase null Product");
                    return;
                }
                if (m_Purchasing)
                {
                    Later(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }
                if (products.WithID(product.definition.id) != product)
                {
                    Later(() => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                m_Purchasing = true;
                // No payment flow runs: unless the test flag was set, the purchase is declined on
                // a later frame, where the real store asks the user to pay.
                bool pay = TakePayNextPurchase();
                Later(() =>
                {
                    m_Purchasing = false;
                    if (!pay)
                        m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    else if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                        Debug.Log("Unity IAP: purchase of " + product.definition.id + " left pending");
                });
            }
        }
    }
}
