// Stand-in for Unity's in-app purchasing (a billing service, not rebuilt): Initialize answers
// OnInitialized, and every purchase stays unpaid (OnPurchaseFailed, PaymentDeclined) unless a
// test itself sets StandardPurchasingModule.useFakeStoreAlways, which approves it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable = 1
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined = 5
    }

    public enum InitializationFailureReason
    {
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        public bool useFakeStoreAlways { get; set; }

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> _products = new List<Product>();
        internal StandardPurchasingModule _module;

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder { _module = module };
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.Add(new Product { definition = new ProductDefinition { id = id } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitialized runs at once, inside Initialize, with two separate Store objects as
            // controller and extensions; in Unity the answer comes asynchronously once the store
            // has set up.
            listener.OnInitialized(new Store(listener, builder), new Store(listener, builder));
        }

        private class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;
            private readonly ConfigurationBuilder _builder;

            public Store(IStoreListener listener, ConfigurationBuilder builder)
            {
                _listener = listener;
                _builder = builder;
            }

            public void InitiatePurchase(string productId)
            {
                // An id never added to the builder makes First throw here, where Unity reports a
                // failed purchase to the listener; the result ProcessPurchase returns is also
                // ignored.
                var product = _builder._products.First(p => p.definition.id == productId);
                if (_builder._module.useFakeStoreAlways)
                {
                    _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }
    }
}
