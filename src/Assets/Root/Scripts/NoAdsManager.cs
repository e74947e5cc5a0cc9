/*
 * Keeps a one-time no-ads purchase through Unity IAP. The first read of Instance builds the
 * manager, which registers the single non-consumable product and starts store initialization with
 * itself as listener. OnInitialized later stores the controller that BuyRequest needs, so a
 * request before then, or after a failed initialization, only logs. A finished purchase of that
 * product stores 1 in the prefs, saves, and raises StateChanged with true; nothing here sets it
 * back to false.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Root.Scripts
{
    /// <summary>
    /// Whether no-ads was bought, kept in prefs. A purchase goes through the store; only its
    /// ProcessPurchase sets the state.
    /// </summary>
    public class NoAdsManager : IStoreListener
    {
        private const string ProductId = "no_ads";

        private static NoAdsManager _instance;

        private IStoreController _storeController;

        public event EventHandler<bool> StateChanged;

        private NoAdsManager()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(ProductId, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        public static NoAdsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NoAdsManager();
                }
                return _instance;
            }
        }

        public bool State
        {
            // Any stored value other than 1 reads as false, including a missing one that gets the
            // default 0.
            get { return ZPlayerPrefs.GetInt(ProductId, 0, true) == 1; }
            private set
            {
                ZPlayerPrefs.SetInt(ProductId, value ? 1 : 0);
                ZPlayerPrefs.Save();
                StateChanged?.Invoke(this, value);
            }
        }

        public void BuyRequest()
        {
            if (_storeController == null)
            {
                Debug.Log("Store is not initialized");
                return;
            }
            _storeController.InitiatePurchase(ProductId);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Store initialization failed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            if (e.purchasedProduct.definition.id == ProductId)
            {
                State = true;
            }
            // Complete is returned for every product, so Unity IAP treats each purchase as
            // finished and does not deliver it again.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
        }
    }
}
