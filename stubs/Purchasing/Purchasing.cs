// Stand-in for Unity IAP (not the real one): no store and no payment. A purchase fails as declined unless a test called StandardPurchasingModule.PayNextPurchase().
using System;
using System.Collections.Generic;
using LitJson;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IPurchasingModule { }
	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static bool s_PayNext;

		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}

		// Test hook (not Unity's API): the next purchase is paid; later ones are declined again.
		public static void PayNextPurchase()
		{
			s_PayNext = true;
		}

		internal static bool TakePayment()
		{
			bool paid = s_PayNext;
			s_PayNext = false;
			return paid;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			storeSpecificId = id;
			this.type = type;
		}

		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(string priceString, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			this.localizedPrice = localizedPrice;
		}

		public string localizedPriceString { get; private set; }
		public decimal localizedPrice { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			// No store answers with prices, so the metadata is empty.
			metadata = new ProductMetadata(string.Empty, 0m);
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		/// <summary>
		/// Always true here, unlike Unity IAP, where a product the store does not offer is not
		/// available to purchase.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly Dictionary<string, Product> m_Products = new Dictionary<string, Product>();

		internal ProductCollection(IEnumerable<ProductDefinition> definitions)
		{
			foreach (var d in definitions) {
				m_Products[d.id] = new Product(d);
			}
		}

		public Product WithID(string id)
		{
			Product p;
			return m_Products.TryGetValue(id, out p) ? p : null;
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; private set; }
	}

	public class ConfigurationBuilder
	{
		readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

		ConfigurationBuilder() { }

		/// <summary>
		/// The modules passed in are ignored and products come only from AddProduct, unlike Unity
		/// IAP, whose module picks the store.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		public List<ProductDefinition> products { get { return m_Products; } }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			m_Products.RemoveAll(p => p.id == id);
			m_Products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0) {
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var store = new StandInStore(listener, new ProductCollection(builder.products));
			// Unity IAP calls OnInitialized later, once the store has answered; here it runs
			// before Initialize returns, with this one object as both controller and extensions.
			listener.OnInitialized(store, store);
		}
	}

	// The receipts this billing issued for paid purchases, by transaction id; the validator accepts only these.
	internal static class ReceiptLedger
	{
		internal static readonly Dictionary<string, Security.IPurchaseReceipt> issued = new Dictionary<string, Security.IPurchaseReceipt>();
		internal static readonly Dictionary<string, string> receipts = new Dictionary<string, string>();
	}

	class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		readonly IStoreListener m_Listener;
		readonly ProductCollection m_Products;

		internal StandInStore(IStoreListener listener, ProductCollection products)
		{
			m_Listener = listener;
			m_Products = products;
		}

		public ProductCollection products { get { return m_Products; } }

		public void InitiatePurchase(string productId)
		{
			var product = m_Products.WithID(productId);
			if (product == null) {
				m_Listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable);
				return;
			}
			InitiatePurchase(product);
		}

		public void InitiatePurchase(Product product)
		{
			if (product == null || m_Products.WithID(product.definition.id) != product) {
				m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			if (!StandardPurchasingModule.TakePayment()) {
				m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			string transactionId = Guid.NewGuid().ToString("N");
			DateTime date = DateTime.UtcNow;
			var payload = new JsonData();
			payload["productId"] = product.definition.id;
			payload["purchaseTime"] = new DateTimeOffset(date).ToUnixTimeMilliseconds();
			var receipt = new JsonData();
			// The receipt follows Unity IAP's Store, TransactionID and Payload layout, but the
			// payload is plain unsigned JSON made here, not a store's signed data.
			receipt["Store"] = "StandIn";
			receipt["TransactionID"] = transactionId;
			receipt["Payload"] = payload.ToJson();
			product.receipt = receipt.ToJson();
			ReceiptLedger.issued[transactionId] = new Security.StandInReceipt(product.definition.id, date, transactionId);
			ReceiptLedger.receipts[transactionId] = product.receipt;
			// The listener runs before InitiatePurchase returns and its result is ignored, so
			// returning Pending does not keep the purchase waiting as it would in Unity IAP.
			m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return this is T ? (T)(object)this : default(T);
		}

		// Every product here is consumable and nothing is owned, so a restore finds nothing and ends well.
		public void RestoreTransactions(Action<bool> callback)
		{
			callback(true);
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		DateTime purchaseDate { get; }
		string transactionID { get; }
	}

	internal class StandInReceipt : IPurchaseReceipt
	{
		internal StandInReceipt(string productID, DateTime purchaseDate, string transactionID)
		{
			this.productID = productID;
			this.purchaseDate = purchaseDate;
			this.transactionID = transactionID;
		}

		public string productID { get; private set; }
		public DateTime purchaseDate { get; private set; }
		public string transactionID { get; private set; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	// No signing key exists here (the Tangle classes are empty), so a receipt is valid only if it is one this billing issued for a paid purchase.
	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			string transactionId;
			try {
				transactionId = JsonMapper.ToObject(unityIAPReceipt)["TransactionID"].ToString();
			} catch (Exception) {
				throw new IAPSecurityException("Receipt is not a store receipt");
			}
			string issued;
			// The receipt text must match the issued one exactly, where Unity IAP's validator
			// checks the store's signature instead.
			if (!ReceiptLedger.receipts.TryGetValue(transactionId, out issued) || issued != unityIAPReceipt) {
				throw new IAPSecurityException("Receipt was not issued by the store");
			}
			return new IPurchaseReceipt[] { ReceiptLedger.issued[transactionId] };
		}
	}
}
