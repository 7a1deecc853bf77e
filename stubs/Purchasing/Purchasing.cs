// Stand-in for Unity IAP (namespace UnityEngine.Purchasing), only what IAPManager uses: a store with no
// billing behind it. It lists the products it is given and answers unpaid: every purchase fails, unless a
// test itself sets StandInStore.approveNextPurchase (nothing in src, host or stubs sets it).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; }
		public string localizedTitle { get; }
		public string localizedDescription { get; }
		public string isoCurrencyCode { get; }
		public decimal localizedPrice { get; }
		public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal price)
		{
			localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; isoCurrencyCode = currencyCode; localizedPrice = price;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		/// <summary>
		/// Always true here, whereas in Unity IAP it shows whether the store offers the product.
		/// </summary>
		public bool availableToPurchase => true;
		public Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
	}

	public class ProductCollection
	{
		public Product[] all { get; }
		public ProductCollection(Product[] all) { this.all = all; }
		public Product WithID(string id) => Array.Find(all, p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		public PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		/// <summary>
		/// The purchasing modules passed in are ignored.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Calls OnInitialized at once, inside this call, and never OnInitializeFailed, whereas
			// Unity IAP reports later and asynchronously, and can fail.
			listener.OnInitialized(new StandInStore(listener, builder), new StandInStore.Extensions());
		}
	}

	// The store behind UnityPurchasing: fixed plain metadata for each product, and no billing.
	public class StandInStore : IStoreController
	{
		/// Test hook: when a test sets it, the next purchase succeeds (and it clears again).
		public static bool approveNextPurchase;

		internal class Extensions : IExtensionProvider { }

		readonly IStoreListener listener;

		public ProductCollection products { get; }

		internal StandInStore(IStoreListener listener, ConfigurationBuilder builder)
		{
			this.listener = listener;
			products = new ProductCollection(builder.products.ConvertAll(d => new Product(d, new ProductMetadata("$0.99", d.id, "", "USD", 0.99m))).ToArray());
		}

		public void InitiatePurchase(Product product)
		{
			if (product != null && approveNextPurchase)
			{
				approveNextPurchase = false;
				// The PurchaseProcessingResult returned is ignored, so Pending keeps nothing
				// pending, where Unity IAP holds the purchase until it is confirmed.
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
			else
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
			}
		}
	}
}
