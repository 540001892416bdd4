// Stand-in for Unity IAP: it initializes with the products it is given and answers every purchase unpaid.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>();
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule { }

	public enum ProductType { NonConsumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { UserCancelled }
	public enum InitializationFailureReason { }

	public class AppleAppStore { public const string Name = "AppleAppStore"; }
	public class GooglePlay { public const string Name = "GooglePlay"; }
	public class MacAppStore { public const string Name = "MacAppStore"; }
	public class WinRT { public const string Name = "WinRT"; }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	/// <summary>Store-specific product ids, one per store name.</summary>
	public class IDs : IEnumerable
	{
		Dictionary<string, string> ids = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (string s in stores) ids[s] = id; }
		public IEnumerator GetEnumerator() { return ids.GetEnumerator(); }
	}

	public class ConfigurationBuilder
	{
		internal List<Product> products = new List<Product>();
		ConfigurationBuilder() { }
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		/// <summary>
		/// The product type and store ids are ignored in this stub, while Unity IAP uses them to
		/// map products onto each store.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) { products.Add(new Product(id)); return this; }
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductDefinition(string id) { this.id = id; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public bool availableToPurchase { get { return true; } }
		public Product(string id) { definition = new ProductDefinition(id); }
	}

	public class ProductCollection
	{
		List<Product> all;
		internal ProductCollection(List<Product> products) { all = new List<Product>(products); }
		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// This calls OnInitialized at once with every added product. Unity IAP initializes
			// asynchronously against the store and can report OnInitializeFailed.
			listener.OnInitialized(new StoreController(listener, builder.products), new ExtensionProvider());
		}
	}

	/// <summary>Nothing is ever paid: every purchase is reported to the listener as failed.</summary>
	class StoreController : IStoreController
	{
		IStoreListener listener;
		public ProductCollection products { get; private set; }
		public StoreController(IStoreListener listener, List<Product> list) { this.listener = listener; products = new ProductCollection(list); }
		public void InitiatePurchase(Product product)
		{
			Console.WriteLine("Store: purchase of " + product.definition.id + " failed (unpaid)");
			// Every purchase fails here at once with UserCancelled, whereas Unity IAP opens the
			// store's purchase flow and calls ProcessPurchase on success.
			listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
		}
	}

	class ExtensionProvider : IExtensionProvider
	{
		AppleExtensions apple = new AppleExtensions();
		public T GetExtension<T>() { return apple is T ? (T)(object)apple : default(T); }
	}

	/// <summary>Restore succeeds and finds nothing to restore.</summary>
	class AppleExtensions : IAppleExtensions
	{
		public void RestoreTransactions(Action<bool> callback) { callback(true); }
	}
}
