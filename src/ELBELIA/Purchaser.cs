/*
 * Wraps Unity IAP for the app: Initialize registers the given products once with a
 * ConfigurationBuilder and starts UnityPurchasing, which later calls OnInitialized or
 * OnInitializeFailed on this listener. Once the store controller is held, price lookups,
 * BuyProduct and RestorePurchases go through it. The store's ProcessPurchase and OnPurchaseFailed
 * callbacks funnel into CompletePurchase, which raises a purchased, restored or failed static
 * event depending on the shared _restoring flag. CheckSubscriptionValidity reads each subscription
 * receipt as Google purchase data and works out an expiry date from the purchase time and the
 * product's configured SubscriptionType.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;

namespace ELBELIA
{
    public class Purchaser : HMSingleton<Purchaser>, IStoreListener
	{
		/// <summary>
		/// Static events let listeners subscribe before the singleton exists; each is raised from
		/// store callbacks that arrive asynchronously after Initialize, BuyProduct or
		/// RestorePurchases.
		/// </summary>
		public static event Action OnPurchaserInitialized;
		public static event Action OnRestoringFinished = null;
		public static event Action<Product> OnProductPurchased = null;
        public static event Action<Product> OnProductRestored = null;
		public static event Action<Product> OnProductPurchaseFailed = null;

		/// <summary>
		/// Set true by both OnInitialized and OnInitializeFailed, so it means the initialization
		/// attempt has ended, not that it succeeded; IsInitialized tells success.
		/// </summary>
		private bool m_Ready = false;

		private int _verificationStrenght;
        /// <summary>
        /// Products passed to Initialize, in caller order; the index-based key getters and
        /// ProductInfoById read it, and it stays null until Initialize runs.
        /// </summary>
        private ProductInfo[] _productsInfo;

        /// <summary>
        /// Non-null once Initialize has run; it both blocks a second Initialize and is the source
        /// of the Apple configuration read by AppleReceipt.
        /// </summary>
        private ConfigurationBuilder m_builder = null;

		// Returns the store controller
		private IStoreController m_StoreController;
		// Returns a stores extensions
		private IExtensionProvider m_StoreExtensionProvider;

		/// <summary>
		/// Chooses which event a successful purchase raises: RestorePurchases sets it on Apple
		/// platforms and only BuyProduct clears it, so purchases delivered after a restore count as
		/// restored until the next buy.
		/// </summary>
		private bool _restoring = false;

		private bool _testSubscription;

		private static void LogString(string x)
		{
		}

        public bool IsInitialized()
        {
            // Both references are assigned together in OnInitialized, so this turns true only
            // after a successful store initialization.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
		
		public bool IsReady()
		{
			return m_Ready;
		}

        public void Initialize(ProductInfo[] productsInfo, int verificationStrenght = 0, bool testSubscription = false)
        {
            // A second call returns at once, keeping the first product list and settings, even
            // when the first initialization failed.
            if (m_builder != null)
            {
                return;
            }

            LogString($"Purchaser: Initialize: {productsInfo.Length}");

            _verificationStrenght = verificationStrenght;
            _productsInfo = productsInfo;

			_testSubscription = testSubscription;

            m_builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            for(int i = 0; i < _productsInfo.Length; ++i)
            {
                // Each product is registered under productId, which is the Android identifier on
                // every platform.
                m_builder.AddProduct(_productsInfo[i].productId, _productsInfo[i].productType);
            }

            // Initialization is asynchronous: the result comes back through OnInitialized or
            // OnInitializeFailed on this object.
            UnityPurchasing.Initialize(this, m_builder);
        }

		/// <summary>
		/// ind indexes the array passed to Initialize; an index outside it, or a call before
		/// Initialize, throws.
		/// </summary>
		public string ProductHeaderKey(int ind)
		{
			return _productsInfo[ind].headerKey;
		}

		public string ProductDescriptionKey(int ind)
		{
			return _productsInfo[ind].descriptionKey;
		}

		private ProductInfo ProductInfoById(string productId)
		{
			// Before Initialize every id resolves to null; otherwise the first entry whose
			// productId matches exactly, case-sensitive, wins.
			if (_productsInfo == null)
			{
				return null;
			}

			foreach (var productInfo in _productsInfo)
			{
				if (productInfo.productId.Equals(productId))
				{
					return productInfo;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Returns the store's localized decimal price narrowed to float; 0 covers both the
		/// not-initialized and the unknown-id cases.
		/// </summary>
		public float ProductCostValue(string productId)
		{
			if (!IsInitialized())
			{
				LogString("ProductCost FAIL. Purchaser is not initialized.");
				return 0;
			}
			var product = m_StoreController.products.WithID(productId);
			if (product != null)
			{
				return (float)product.metadata.localizedPrice;
			}
			return 0;
		}

		/// <summary>
		/// ISO currency code from store metadata, or null when not initialized or the id is
		/// unknown.
		/// </summary>
		public string ProductCurrency(string productId)
		{
			if (!IsInitialized())
			{
				LogString("ProductCost FAIL. Purchaser is not initialized.");
				return null;
			}

			var product = m_StoreController.products.WithID(productId);
			if (product != null)
			{
				return product.metadata.isoCurrencyCode;
			}
			return null;
		}

		/// <summary>
		/// Formatted price string as the store supplies it for display; null when not initialized
		/// or the id is unknown.
		/// </summary>
		public string ProductCost(string productId)
		{
			if (!IsInitialized())
			{
				LogString("ProductCost FAIL. Purchaser is not initialized.");
				return null;
			}

			if (m_StoreController != null && m_StoreController.products != null)
			{
				Product product = m_StoreController.products.WithID(productId);
				if (product != null)
				{
					return product.metadata.localizedPriceString;
				}
			}

			return null;
		}
		
        public bool BuyProduct(string productId)
        {
            if (!IsInitialized())
            {
                LogString("BuyProduct FAIL. Purchaser is not initialized.");
                return false;
            }
            Product product = m_StoreController.products.WithID(productId);

			// If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase)
			{
				LogString(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.

                _restoring = false;

                if (product.definition.type == ProductType.Subscription)
				{
					m_StoreController.InitiatePurchase(product);
				}
				else
				{
					m_StoreController.InitiatePurchase(product);
				}
				// true only means the purchase was started; the outcome arrives later through
				// ProcessPurchase or OnPurchaseFailed.
				return true;
			}
			// Otherwise ...
			else
			{
				LogString("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				return false;
			}
		}

		public bool RestoreSupported()
		{
			return false;
		}

		public bool RestorePurchases()
		{
			// If Purchasing has not yet been set up ...
			if (!IsInitialized())
			{
				// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
				LogString("RestorePurchases FAIL. Purchaser is not initialized.");
				return false;
			}

			// If we are running on an Apple device ... 
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer)
			{
				// ... begin restoring purchases
				LogString("RestorePurchases started ...");

                // Set before the restore begins so purchases replayed through ProcessPurchase
                // raise OnProductRestored, and failures during it raise nothing.
                _restoring = true;

				// Fetch the Apple store-specific subsystem, for which we need to use a platform-specific
				// platform-specific sub-interface of IStoreController
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

				// Runs when the Apple restore finishes, whatever its result: it rechecks
				// subscriptions through the singleton, passing true so a Week product counts as 7
				// days, discards the returned SubscriptionInfo, then raises OnRestoringFinished.
				Action<bool> process = (bool purchaseResult) =>
				{
					LogString("RestorePurchases continuing: " + purchaseResult + ". If no further messages, no purchases available to restore.");
					Purchaser.Instance.CheckSubscriptionValidity(true);
					OnRestoringFinished?.Invoke();
				};

				// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
				// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
				apple.RestoreTransactions(process);

				// true means the restore was started; completion comes through the callback above.
				return true;
			}
			// Otherwise ...
			else
			{
				LogString($"RestorePurchases FAIL. Not supported on this platform. Current = {Application.platform}");
				return false;
			}
		}

        //  
        // --- IStoreListener
        //

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            LogString("OnInitialized: PASS");
            
            // Marked ready before the controller references are stored; the OnPurchaserInitialized
            // handlers below run only after both are set.
            m_Ready = true;
            
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;

            foreach (Product p in m_StoreController.products.all)
            {
                LogString(p.definition.id + ": " + p.metadata.localizedPriceString);
                LogString("Country code: " + p.metadata.localizedTitle);
            }

            if (OnPurchaserInitialized != null)
            {
                OnPurchaserInitialized();
            }
        }
     

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            LogString($"OnInitializeFailed InitializationFailureReason:{error}");
            // Ready even on failure, so code waiting on IsReady stops waiting, while IsInitialized
            // stays false and each guarded store call returns its failure value.
            m_Ready = true;
        }

		#region IStoreListener

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            LogString(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			Product purchasedProduct = args.purchasedProduct;
            CompletePurchase(purchasedProduct, true);

            // Complete tells Unity IAP the transaction is finished right away, so it is not kept
            // pending; the app learns of it through the event raised in CompletePurchase.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
        {
            LogString(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

            // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
            // this reason with the user to guide their troubleshooting actions.
            CompletePurchase(product, false);
        }

        /// <summary>
        /// Precondition: OnInitialized must have run, since the controller is read without a check;
        /// returns null when no definition id matches.
        /// </summary>
        public Product ProductWithId(string productId)
        {
            foreach (var product in m_StoreController.products.all)
            {
                if (product.definition.id.Equals(productId))
                {
                    return product;
                }
            }

            return null;
        }

        public string AppleReceipt()
        {
            if (m_builder != null)
            {
                // Reads the app receipt through the builder's Apple configuration; a null receipt
                // and a missing builder both come back as an empty string.
                var apple = m_builder.Configure<IAppleConfiguration>();
                return apple.appReceipt == null ? string.Empty : apple.appReceipt;
            }

            return string.Empty;
        }

		public SubscriptionInfo CheckSubscriptionValidity(bool freeTrialUsed)
		{
			LogString($"SUB: Checking subscription validity");

			// The default result has active false, so a caller sees no subscription unless a
			// product below qualifies.
			SubscriptionInfo subscriptionInfo = new SubscriptionInfo();

			// Before Initialize there are no products to read, so the empty default is returned.
			if (m_builder == null)
			{
				LogString($"SUB: ConfigurationBuilder = null");
				return subscriptionInfo;
			}

			// Walks products from last to first; when several subscriptions are active the fields
			// are overwritten each time, so the one nearest the start of the list is reported.
			for (int i = m_StoreController.products.all.Length - 1; i >= 0; i--)
			{
				var product = m_StoreController.products.all[i];
				string productId = product.definition.id;

				LogString($"SUB: check product: {productId}");

				// Products never bought have no receipt and are skipped.
				if (string.IsNullOrEmpty(productId) || string.IsNullOrEmpty(product.receipt))
				{
					LogString($"SUB: product is NOT VALID: {productId}");
					continue;
				}

				if (product.definition.type != ProductType.Subscription)
				{
					LogString($"SUB: product is NOT SUBSCRIPTION: {productId}");
					continue;
				}

				// The receipt is read in Google Play form whatever the platform; purchaseData is
				// the inner JSON string, empty when parsing failed.
				GooglePurchaseData googleReceipt = new GooglePurchaseData(product.receipt);

				LogString($"SUB: DATA {googleReceipt.purchaseData}");

				var dict =
					(Dictionary<string, object>)MiniJson.JsonDecode(googleReceipt.purchaseData);
				// Only purchaseState 0 is counted below; purchaseTime is milliseconds since the
				// Unix epoch.
				int purchaseState = int.Parse(dict["purchaseState"].ToString());
				double purchaseMillis =
					double.Parse((string)dict["purchaseTime"].ToString());

				// Example: purchaseTime 86400000 lands exactly one day after the epoch.
				DateTime datePurchase = new DateTime(1970, 1, 1).AddMilliseconds(purchaseMillis);

				var productInfo = ProductInfoById(productId);

				// Products without a matching ProductInfo are ignored, since their period is
				// unknown.
				if (productInfo != null && purchaseState == 0)
				{
					// freeTrialUsed in the result is set by any purchased Week product, expired or
					// not.
					if (productInfo.subscriptionType == SubscriptionType.Week)
					{
						subscriptionInfo.freeTrialUsed = true;
						LogString($"SUB: freeTrialUsed");
					}

					DateTime expiryDate = DateTime.MinValue;
					// A SubscriptionType not listed leaves expiryDate at MinValue, which is in the
					// past, so such a product never counts as active.
					switch (productInfo.subscriptionType)
					{
						case SubscriptionType.Week:
							// Week length follows the caller's flag: a purchase at epoch ms 0
							// expires at day 7 when true and at day 3 when false.
							expiryDate = datePurchase.AddDays(freeTrialUsed ? 7 : 3);
							break;
						case SubscriptionType.Month:
							expiryDate = datePurchase.AddMonths(1);
							break;
						case SubscriptionType.Year:
							expiryDate = datePurchase.AddYears(1);
							break;
					}

					// Active only while the expiry lies after the current UTC time; fractions of a
					// second count.
					double subscriptionTotalSeconds = (expiryDate - DateTime.UtcNow).TotalSeconds;
					if (subscriptionTotalSeconds > 0)
					{
						LogString($"SUB: Found valid subscription: {productId}");
						LogString($"SUB: purchaseDate: {datePurchase}");
						LogString($"SUB: expiryDate: {expiryDate}");
						subscriptionInfo.active = true;
						subscriptionInfo.expiryDate = expiryDate;
						subscriptionInfo.type = productInfo.subscriptionType;
						subscriptionInfo.productId = productId;
					}
				}
			}

			return subscriptionInfo;
		}

		/// <summary>
		/// Success raises OnProductRestored while _restoring is set and OnProductPurchased
		/// otherwise; failure raises OnProductPurchaseFailed only outside a restore; nothing
		/// happens when no handler is attached.
		/// </summary>
		private void CompletePurchase(Product product, bool successful)
        {
            if (successful)
            {
                if (_restoring)
                {
                    if (OnProductRestored != null)
                    {
                        OnProductRestored(product);
                    }
                }
                else
                {
                    if (OnProductPurchased != null)
                    {
                        OnProductPurchased(product);
                    }
                }
            }
            else
            {
                if (!_restoring)
                {
                    if (OnProductPurchaseFailed != null)
                    {
                        OnProductPurchaseFailed(product);
                    }
                }
            }
        }

        /// <summary>
        /// Reports failure but leaves the transaction pending with the store, unlike VerifyFail.
        /// </summary>
        private void VerifyServerError(Product product)
        {
            LogString("VerifyServerError: " + product.definition.id);
            CompletePurchase(product, false);
        }

        /// <summary>
        /// Listeners hear of the failure first, then the pending transaction is confirmed with the
        /// store so it is closed.
        /// </summary>
        private void VerifyFail(Product product)
        {
            LogString("VerifyFail: " + product.definition.id);
            CompletePurchase(product, false);
            m_StoreController.ConfirmPendingPurchase(product);
        }

		//  Simple wrapper to keep the code below similar to the UnityEngine.Purchasing version
		public class GooglePurchaseData
		{
			public string purchaseData;
			public string dataSignature;

			/// <summary>
			/// Expects the receipt JSON to carry a payload string that is itself JSON with json and
			/// signature fields; any exception in either parse leaves both fields empty instead of
			/// propagating.
			/// </summary>
			public GooglePurchaseData(string receipt)
			{
				try
				{
					GooglePurchaseReceipt purchaseReceipt = JsonUtility.FromJson<GooglePurchaseReceipt>(receipt);
					GooglePurchasePayload purchasePayload = JsonUtility.FromJson<GooglePurchasePayload>(purchaseReceipt.payload);
					purchaseData = purchasePayload.json;
					dataSignature = purchasePayload.signature;
					Log.White($"PayLoad!!!: {purchasePayload}");
				}
				catch
				{
					Log.White("Could not parse receipt: " + receipt);
					purchaseData = string.Empty;
					dataSignature = string.Empty;
				}
			}

			/// <summary>
			/// Empty unless both parts are present; otherwise purchaseData goes in raw as a JSON
			/// value and the signature as a quoted string, so data {"a":1} with signature S gives {
			/// "data":{"a":1}, "signature":"S"}.
			/// </summary>
			public string GetVerifierReceiptData()
			{
				if (string.IsNullOrEmpty(purchaseData) || string.IsNullOrEmpty(dataSignature))
				{
					return string.Empty;
				}

				return "{ \"data\":" + purchaseData + ", \"signature\":\"" + dataSignature + "\"}";
			}

			[Serializable]
			private struct GooglePurchaseReceipt
			{
				public string payload;
			}

			[Serializable]
			private struct GooglePurchasePayload
			{
				public string json;
				public string signature;
			}
		}

		#endregion
		
		[Serializable]
		public class DeveloperPayload
		{
			public string appsflyer_id;
			public string advertising_id;
			public string os_version;
			public string app_version;

			public DeveloperPayload()
			{
			}
		}

        /// <summary>
        /// Filled by CheckSubscriptionValidity, which sets active, type, expiryDate, productId and
        /// freeTrialUsed; the other fields keep their defaults there.
        /// </summary>
        [Serializable]
        public class SubscriptionInfo
        {
            public bool active;
            public SubscriptionType type;
            public DateTime purchaseDate;
            public DateTime expiryDate;
            public string productId;
            public string transactionId;
            public string originalTransactionId;
            public bool freeTrialUsed;
		}
		
		/// <summary>
		/// Per-product settings: productType decides how the product is registered with the store,
		/// subscriptionType decides the period used to compute its expiry.
		/// </summary>
		[Serializable]
		public class ProductInfo
		{
			public string productIdIos;
			public string productIdAndroid;
			public string headerKey;
			public string descriptionKey;
			public ProductType productType;
			public SubscriptionType subscriptionType;
			public float revenue;

			[HideInInspector]
			public string productId => productIdAndroid;
		}
	}
}
