// Stand-in for Unity Purchasing (package not in the repository): a store with no payment
// service behind it. Initialize hands the listener a controller holding the configured products;
// every purchase it starts is declined (OnPurchaseFailed with PaymentDeclined). Only a test's own
// call may make a purchase succeed: StandInStore.CompletePurchase (stand-in only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum InitializationFailureReason { NoProductsAvailable }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider { }

	public class StandardPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new Product(id));
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
	}

	public class ProductMetadata
	{
		/// <summary>No store reports prices here, so it is empty.</summary>
		public string localizedPriceString { get { return ""; } }
	}

	public class Product
	{
		internal Product(string id)
		{
			definition = new ProductDefinition { id = id, storeSpecificId = id };
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get; internal set; }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly List<Product> all;

		internal ProductCollection(List<Product> products)
		{
			all = products;
		}

		public Product WithID(string id)
		{
			return all.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}

		public Product purchasedProduct { get; private set; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			foreach (Product product in builder.products)
				product.availableToPurchase = true;
			StandInStore store = new StandInStore(listener, new ProductCollection(builder.products));
			StandInStore.Current = store;
			listener.OnInitialized(store, store);
		}
	}

	/// <summary>
	/// The store behind the stand-in: declines every purchase the game starts. Stand-in only:
	/// CompletePurchase lets a test deliver a paid purchase to the listener.
	/// </summary>
	public sealed class StandInStore : IStoreController, IExtensionProvider
	{
		internal static StandInStore Current;
		readonly IStoreListener listener;

		internal StandInStore(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public ProductCollection products { get; private set; }

		public void InitiatePurchase(Product product)
		{
			listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
		}

		/// <summary>
		/// Stand-in only: hands the listener of the latest Initialize a paid purchase of the given
		/// configured product, carrying receiptJson as its receipt, and returns the listener's answer.
		/// </summary>
		public static PurchaseProcessingResult CompletePurchase(string productId, string receiptJson)
		{
			if (Current == null)
				throw new InvalidOperationException("The store has not been initialized.");
			Product product = Current.products.WithID(productId);
			if (product == null)
				throw new ArgumentException("No configured product " + productId);
			product.receipt = receiptJson;
			return Current.listener.ProcessPurchase(new PurchaseEventArgs(product));
		}
	}
}
