// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid unless a test calls TestStore.ApproveNextPurchase().
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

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
	}

	public interface IStoreExtension { }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Fixed at 0.99 USD here; Unity IAP fills price and currency from the store's product
		/// data.
		/// </summary>
		public decimal localizedPrice { get; internal set; } = 0.99m;
		public string isoCurrencyCode { get; internal set; } = "USD";
	}

	public class Product
	{
		public ProductDefinition definition { get; } = new ProductDefinition();
		public ProductMetadata metadata { get; } = new ProductMetadata();
		/// <summary>
		/// Always true here; Unity IAP sets it from what the store reports.
		/// </summary>
		public bool availableToPurchase { get; internal set; } = true;
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			var p = new Product();
			p.definition.id = p.definition.storeSpecificId = id;
			products.all.Add(p);
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new TestStore(listener, builder.products);
			// Reports success at once, inside this call; Unity IAP initializes asynchronously and
			// may call OnInitializeFailed instead.
			listener.OnInitialized(store, store);
		}
	}

	/// The store: a purchase fails (PaymentDeclined) on the next frame unless ApproveNextPurchase was called;
	/// an approved one reaches ProcessPurchase with a Google Play shaped receipt.
	public class TestStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		static bool approveNext;
		static int transactions;
		static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// For tests only: the next InitiatePurchase is paid.
		public static void ApproveNextPurchase() { approveNext = true; }

		readonly IStoreListener listener;
		public ProductCollection products { get; }

		internal TestStore(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public void InitiatePurchase(Product product)
		{
			bool paid = approveNext;
			approveNext = false;
			Host.Later(() =>
			{
				if (!paid)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.transactionID = "GPA.TEST-" + ++transactions;
				string data = JsonSerializer.Serialize(new
				{
					packageName = Application.identifier,
					productId = product.definition.storeSpecificId,
					purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
					purchaseToken = "token-" + Guid.NewGuid().ToString("N")
				}, json);
				// The signature is empty here, where a real Google Play receipt carries the
				// store's signature of the purchase data.
				string payload = JsonSerializer.Serialize(new { json = data, signature = "" }, json);
				product.receipt = JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = product.transactionID, Payload = payload }, json);
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			});
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		// Nothing was bought earlier on this store, so there is nothing to replay.
		public void RestoreTransactions(Action<bool> callback) { Host.Later(() => callback(true)); }
	}
}
