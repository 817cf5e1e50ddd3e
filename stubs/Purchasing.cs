// Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Security, IAPButton): the product
// catalog is IAPProductCatalog.json in the game's data folder; the store answers unpaid (every purchase
// fails). A receipt is JSON with Store, TransactionID, ProductId, PackageName and PurchaseDate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public override string ToString() { return "id:" + id; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
		public decimal localizedPrice { get; internal set; }
		public string isoCurrencyCode { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		/// <summary>
		/// Always true here; in real Unity IAP this depends on the store.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCatalogItem
	{
		public string id { get; set; }
		public decimal price { get; set; }
		public string currency { get; set; }
	}

	public class ProductCatalog
	{
		public List<ProductCatalogItem> products { get; set; } = new List<ProductCatalogItem>();
		public ICollection<ProductCatalogItem> allProducts { get { return products; } }
		public static ProductCatalog LoadDefaultCatalog()
		{
			string root = Application.streamingAssetsPath;
			string[] f = Directory.Exists(root) ? Directory.GetFiles(root, "IAPProductCatalog.json", SearchOption.AllDirectories) : new string[0];
			if (f.Length == 0) return new ProductCatalog();
			return JsonSerializer.Deserialize<ProductCatalog>(File.ReadAllText(f[0]));
		}
	}

	/// <summary>The store: it is told of a purchase and reports through IAPButton.IAPButtonStoreManager.</summary>
	public interface IStoreController { void InitiatePurchase(Product product); }

	class UnpaidStore : IStoreController
	{
		/// <summary>
		/// Every purchase fails with PurchasingUnavailable on the next frame, while a real store
		/// asks the user to pay and can complete the purchase.
		/// </summary>
		public void InitiatePurchase(Product product)
		{
			Console.WriteLine("[IAP] purchase " + product.definition.id + ": not paid");
			EngineHost.Later(() => IAPButton.IAPButtonStoreManager.Instance.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
		}
	}

	public interface IAppleConfiguration { bool canMakePayments { get; } }
	class AppleConfiguration : IAppleConfiguration { public bool canMakePayments { get { return true; } } }
	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}
	public class ConfigurationBuilder
	{
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		/// <summary>
		/// canMakePayments is always true here, whereas on a device it reflects whether payments
		/// are allowed.
		/// </summary>
		public T Configure<T>() where T : IAppleConfiguration { return (T)(IAppleConfiguration)new AppleConfiguration(); }
	}

	public class IAPButton : MonoBehaviour
	{
		public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
		public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }
		public string productId;
		public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
		public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

		public void PurchaseProduct() { IAPButtonStoreManager.Instance.Purchase(this); }

		public class IAPButtonStoreManager
		{
			static IAPButtonStoreManager _instance;
			public static IAPButtonStoreManager Instance { get { return _instance ?? (_instance = new IAPButtonStoreManager()); } }
			readonly Dictionary<string, Product> _products = new Dictionary<string, Product>();
			readonly Dictionary<string, IAPButton> _pending = new Dictionary<string, IAPButton>();
			/// <summary>The store; the stand-in's own one never takes payment.</summary>
			public IStoreController StoreController { get; set; } = new UnpaidStore();

			IAPButtonStoreManager()
			{
				foreach (ProductCatalogItem i in ProductCatalog.LoadDefaultCatalog().allProducts)
				{
					// The price text comes from the catalog, not from the store: 1200 JPY gives
					// "¥1,200" and 0.99 USD gives "USD 0.99".
					string price = (i.currency == "JPY" ? "¥" : i.currency + " ") + i.price.ToString("#,0.##");
					_products[i.id] = new Product
					{
						definition = new ProductDefinition { id = i.id },
						metadata = new ProductMetadata { localizedPrice = i.price, isoCurrencyCode = i.currency, localizedPriceString = price }
					};
				}
			}
			public Product GetProduct(string id) { return _products.TryGetValue(id, out Product p) ? p : null; }

			internal void Purchase(IAPButton b)
			{
				Product p = GetProduct(b.productId);
				if (p == null) { b.onPurchaseFailed.Invoke(null, PurchaseFailureReason.ProductUnavailable); return; }
				_pending[p.definition.id] = b;
				StoreController.InitiatePurchase(p);
			}
			/// <summary>The store reports a paid purchase with its receipt.</summary>
			public void ProcessPurchase(Product p, string receipt, string transactionID)
			{
				p.receipt = receipt; p.transactionID = transactionID;
				if (_pending.TryGetValue(p.definition.id, out IAPButton b)) { _pending.Remove(p.definition.id); b.onPurchaseComplete.Invoke(p); }
			}
			public void OnPurchaseFailed(Product p, PurchaseFailureReason reason)
			{
				if (_pending.TryGetValue(p.definition.id, out IAPButton b)) { _pending.Remove(p.definition.id); b.onPurchaseFailed.Invoke(p, reason); }
			}
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception { public IAPSecurityException(string m) : base(m) { } }

	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
	}
	public class GooglePlayReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
	}
	public class AppleInAppPurchaseReceipt : IPurchaseReceipt
	{
		public string productID { get; internal set; }
		public DateTime purchaseDate { get; internal set; }
	}

	public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
	public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }

	/// <summary>Checks a receipt's own fields: a known store, a product id, and the app's bundle id.</summary>
	public class CrossPlatformValidator
	{
		readonly string _bundleId;
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { _bundleId = appBundleId; }
		/// <summary>
		/// Both keys are ignored and no signature is checked, whereas the real validator verifies
		/// the receipt's signature and throws on a bad one.
		/// </summary>
		public IPurchaseReceipt[] Validate(string receipt)
		{
			Dictionary<string, string> r;
			try { r = JsonSerializer.Deserialize<Dictionary<string, string>>(receipt); }
			catch (Exception) { throw new IAPSecurityException("receipt is not JSON"); }
			string Get(string k) { return r != null && r.TryGetValue(k, out string v) && v != null ? v : string.Empty; }
			if (Get("PackageName") != _bundleId) throw new IAPSecurityException("wrong bundle id");
			if (Get("ProductId").Length == 0) throw new IAPSecurityException("no product");
			DateTime.TryParse(Get("PurchaseDate"), out DateTime date);
			if (Get("Store") == "GooglePlay") return new IPurchaseReceipt[] { new GooglePlayReceipt { productID = Get("ProductId"), purchaseDate = date } };
			if (Get("Store") == "AppleAppStore") return new IPurchaseReceipt[] { new AppleInAppPurchaseReceipt { productID = Get("ProductId"), purchaseDate = date } };
			throw new IAPSecurityException("unknown store");
		}
	}
}
