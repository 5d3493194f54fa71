// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in that initialises at once and answers every purchase unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	/// <summary>
	/// Initialize builds all configured products and calls the listener back before it returns,
	/// where Unity IAP answers only after contacting the store; a purchase either fails or gets a
	/// generated transaction and a Google Play style receipt, and a Pending result blocks that
	/// product until ConfirmPendingPurchase.
	/// </summary>
	public interface IPurchasingModule { }
	public abstract class AbstractPurchasingModule : IPurchasingModule { }

	public class ProductDescription
	{
		public string storeSpecificId { get; private set; }
		public string receipt { get; private set; }
		public string transactionId { get; set; }
		public ProductDescription(string id, string receipt, string transactionId) { storeSpecificId = id; this.receipt = receipt; this.transactionId = transactionId; }
	}
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public static class AppleAppStore { public const string Name = "AppleAppStore"; }
	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public class ProductDefinition
	{
		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
		public bool enabled { get { return true; } }
		public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
		public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
	}

	public class ProductMetadata
	{
		public string isoCurrencyCode { get; internal set; }
		public ProductMetadata(string currencyCode) { isoCurrencyCode = currencyCode; }
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
	}

	public class ProductCollection
	{
		readonly Product[] products;
		internal ProductCollection(Product[] products) { this.products = products; }
		public Product[] all { get { return products; } }
		public HashSet<Product> set { get { return new HashSet<Product>(products); } }
		public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
		public Product WithStoreSpecificID(string id) { return products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> m_Dic = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (var s in stores) m_Dic[s] = id; }
		public void Add(string id, params object[] stores) { foreach (var s in stores) m_Dic[s.ToString()] = id; }
		internal string SpecificIDForStore(string store, string defaultValue) { string v; return m_Dic.TryGetValue(store, out v) ? v : defaultValue; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Dic.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return m_Dic.GetEnumerator(); }
	}

	public class ConfigurationBuilder
	{
		readonly HashSet<ProductDefinition> m_Products = new HashSet<ProductDefinition>();
		public HashSet<ProductDefinition> products { get { return m_Products; } }
		/// <summary>
		/// The modules are ignored here; in Unity IAP they decide which store is used.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// The Google Play ID is taken on every platform, while Unity IAP picks the ID of the
			// store in use.
			string specific = storeIDs != null ? storeIDs.SpecificIDForStore(GooglePlay.Name, id) : id;
			m_Products.Add(new ProductDefinition(id, specific, type));
			return this;
		}
	}

	public class StandardPurchasingModule : AbstractPurchasingModule
	{
		// Test-only: when true, purchases are paid and delivered through ProcessPurchase.
		internal static bool payForTests;
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public interface IStoreExtension { }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload);
		void InitiatePurchase(string productId, string payload);
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			// Currency is always USD here; Unity IAP reads product metadata from the store.
			var products = builder.products.Select(d => new Product(d, new ProductMetadata("USD"))).ToArray();
			if (products.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
			var store = new StandInStore(listener, new ProductCollection(products));
			listener.OnInitialized(store, store);
		}
	}

	class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener listener;
		readonly HashSet<string> pending = new HashSet<string>();
		static int orderCount;
		public ProductCollection products { get; private set; }

		public StandInStore(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

		public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }
		/// <summary>
		/// Answers true at once and restores nothing, while Unity's Apple extension asks the App
		/// Store first.
		/// </summary>
		public void RestoreTransactions(Action<bool> callback) { if (callback != null) callback(true); }

		public void InitiatePurchase(Product product) { InitiatePurchase(product, string.Empty); }
		public void InitiatePurchase(string productId) { InitiatePurchase(productId, string.Empty); }
		public void InitiatePurchase(string productId, string payload) { InitiatePurchase(products.WithID(productId), payload); }
		public void InitiatePurchase(Product product, string payload)
		{
			if (product == null) { Debug.LogWarning("Trying to purchase null Product"); return; }
			if (!product.availableToPurchase) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable); return; }
			if (pending.Contains(product.definition.id)) { listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending); return; }
			if (!StandardPurchasingModule.payForTests) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
			product.transactionID = "GPA.3300-0000-0000-" + (++orderCount).ToString("00000");
			product.receipt = Receipt(product, payload ?? string.Empty);
			if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) pending.Add(product.definition.id);
		}

		public void ConfirmPendingPurchase(Product product) { if (product != null) pending.Remove(product.definition.id); }

		// Unity's Google Play receipt: Payload is a JSON string holding {"json": purchase data as a string, "signature"}.
		// Quotes inside the purchase data are written as \u0022, an equivalent JSON escape.
		static string Receipt(Product product, string payload)
		{
			string order = "{\"orderId\":\"" + product.transactionID + "\",\"productId\":\"" + product.definition.storeSpecificId
				+ "\",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ",\"purchaseState\":0,\"developerPayload\":\"" + payload.Replace("\\", "").Replace("\"", "")
				+ "\",\"purchaseToken\":\"token." + product.transactionID + "\"}";
			// A base64 SHA-256 digest stands in for the RSA signature of real Google Play
			// receipts, so checking it against Google's public key fails.
			string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(order)));
			string inner = "{\"json\":\"" + order.Replace("\"", "\\u0022") + "\",\"signature\":\"" + signature + "\"}";
			return "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + Escape(inner) + "\"}";
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\"", "\\\""); }
	}
}
