// Stand-in for the in-app purchase service (UnityEngine.Purchasing): initialises the products it
// is given and answers every purchase unpaid (OnPurchaseFailed). Only a test's own call to
// PayForTest completes one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}
	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public class ProductDefinition { public string id, storeSpecificId; }
	public class ProductMetadata { public string localizedPriceString; }
	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase = true;
	}
	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}
	public class PurchaseEventArgs { public Product purchasedProduct; }

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}
	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition { id = id, storeSpecificId = id });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static Store store;

		class Store : IStoreController, IExtensionProvider
		{
			public IStoreListener listener;
			public ProductCollection products { get; } = new ProductCollection();
			public void InitiatePurchase(Product product)
			{
				Debug.Log("Store: purchase of " + product.definition.id + " not paid");
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
			/// <summary>
			/// Returns null for every extension, where Unity IAP hands back the store's extension
			/// object.
			/// </summary>
			public T GetExtension<T>() where T : IStoreExtension { return default(T); }
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			store = new Store { listener = listener };
			int i = 0;
			// Prices are made up in list order, "$0.99" for the first product, "$1.99" for the
			// second and so on, where Unity IAP fills localizedPriceString from the store.
			foreach (var d in builder.products)
				store.products.all.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = "$" + (0.99 + i++) } });
			// Called at once, inside Initialize; in Unity IAP, OnInitialized comes later, after
			// the store has answered.
			listener.OnInitialized(store, store);
		}

		/// For tests only: the store reports the product as paid, as after a real purchase.
		public static PurchaseProcessingResult PayForTest(string productId)
		{
			return store.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = store.products.WithID(productId) });
		}
	}
}
