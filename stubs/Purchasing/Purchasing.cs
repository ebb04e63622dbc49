// Stand-in for Unity IAP (UnityEngine.Purchasing; a store and its billing are not rebuilt).
// Initialize answers at once with a controller listing the products the builder was given, with
// no price. Every purchase answers unpaid (OnPurchaseFailed), unless a test's own call to
// StandInStore.LetNextPurchaseThrough() lets the next one through to ProcessPurchase. Apple's
// restore answers false. Purchases asked for are kept in StandInStore.log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public interface IAppleConfiguration
	{
		string appReceipt { get; }
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(IPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}

		/// <summary>
		/// Returns a new StandInStore, not the one Initialize builds, so its appReceipt is null;
		/// Unity returns the configuration of the active store for T.
		/// </summary>
		public T Configure<T>()
		{
			return (T)(object)new StandInStore();
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore();
			store.listener = listener;
			store.products = new ProductCollection(builder.definitions.Select(d => new Product(d)).ToArray());
			listener.OnInitialized(store, store);
		}
	}

	public class ProductDefinition
	{
		public string id;
		public string storeSpecificId;
		public ProductType type;

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			storeSpecificId = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString;
		public string localizedTitle;
		public string isoCurrencyCode;
		public decimal localizedPrice;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata = new ProductMetadata();
		public bool availableToPurchase = true;
		/// <summary>The store's receipt; none until a test gives one.</summary>
		public string receipt;

		public Product(ProductDefinition definition)
		{
			this.definition = definition;
		}
	}

	public class ProductCollection
	{
		public Product[] all;

		public ProductCollection(Product[] all)
		{
			this.all = all;
		}

		public Product WithID(string id)
		{
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;

		public PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IAppleConfiguration
	{
		static bool letNextThrough;

		/// <summary>What was asked of the store: "purchase ID: paid" or "purchase ID: unpaid".</summary>
		public static readonly List<string> log = new List<string>();

		/// <summary>A test's own call: the next purchase is paid.</summary>
		public static void LetNextPurchaseThrough()
		{
			letNextThrough = true;
		}

		internal IStoreListener listener;

		public ProductCollection products { get; internal set; }

		public string appReceipt
		{
			get { return null; }
		}

		public void InitiatePurchase(Product product)
		{
			bool paid = letNextThrough;
			letNextThrough = false;
			log.Add("purchase " + product.definition.id + ": " + (paid ? "paid" : "unpaid"));
			// The result of ProcessPurchase is dropped here, so Pending leaves nothing waiting for
			// ConfirmPendingPurchase as it does in Unity; an unpaid purchase always reports
			// PaymentDeclined.
			if (paid)
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			else
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		/// <summary>
		/// Empty here; in Unity this completes a purchase that was left pending.
		/// </summary>
		public void ConfirmPendingPurchase(Product product)
		{
		}

		/// <summary>
		/// Any T gets this store back, and a type it does not implement throws on the cast; Unity
		/// returns the extension of the active store.
		/// </summary>
		public T GetExtension<T>()
		{
			return (T)(object)this;
		}

		public void RestoreTransactions(Action<bool> callback)
		{
			log.Add("restore: false");
			callback(false);
		}
	}

	/// <summary>
	/// JSON decoding handed on to System.Text.Json: objects become Dictionary&lt;string, object&gt;,
	/// arrays List&lt;object&gt;, and the values string, double or bool.
	/// </summary>
	public static class MiniJson
	{
		public static object JsonDecode(string json)
		{
			try
			{
				using (System.Text.Json.JsonDocument document = System.Text.Json.JsonDocument.Parse(json))
					return Convert(document.RootElement);
			}
			catch (System.Text.Json.JsonException)
			{
				return null;
			}
		}

		static object Convert(System.Text.Json.JsonElement element)
		{
			switch (element.ValueKind)
			{
				case System.Text.Json.JsonValueKind.Object:
					return element.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
				case System.Text.Json.JsonValueKind.Array:
					return element.EnumerateArray().Select(Convert).ToList();
				case System.Text.Json.JsonValueKind.String:
					return element.GetString();
				case System.Text.Json.JsonValueKind.Number:
					return element.GetDouble();
				case System.Text.Json.JsonValueKind.True:
					return true;
				case System.Text.Json.JsonValueKind.False:
					return false;
			}
			return null;
		}
	}
}
