// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service that answers unpaid. UnityPurchasing.Initialize
// completes with the products the ConfigurationBuilder defined (available, no receipt, empty store metadata), but a
// purchase always fails with PurchaseFailureReason.PaymentDeclined, unless a test sets UnityPurchasing.TestPurchaseReceipt,
// whose answer (a receipt, or null to decline) then decides. Nothing is restored.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable = 0,
		NonConsumable = 1,
		Subscription = 2,
	}

	public enum PurchaseProcessingResult
	{
		Complete = 0,
		Pending = 1,
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable = 0,
		NoProductsAvailable = 1,
		AppNotKnown = 2,
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable = 0,
		ExistingPurchasePending = 1,
		ProductUnavailable = 2,
		SignatureInvalid = 3,
		UserCancelled = 4,
		PaymentDeclined = 5,
		DuplicateTransaction = 6,
		Unknown = 7,
	}

	public interface IPurchasingModule { }

	public interface IExtensionProvider { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule s_Instance;

		public static StandardPurchasingModule Instance()
		{
			return s_Instance ?? (s_Instance = new StandardPurchasingModule());
		}
	}

	// Store name -> store-specific id.
	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores) m_Ids[store] = id;
		}

		internal string For(string store)
		{
			string id;
			return m_Ids.TryGetValue(store, out id) ? id : null;
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Ids.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return m_Ids.GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}

		public string id { get; private set; }
		public string storeSpecificId { get; private set; }
		public ProductType type { get; private set; }
	}

	public class ProductMetadata
	{
		public ProductMetadata(string localizedPriceString, string localizedTitle, string localizedDescription, string isoCurrencyCode, decimal localizedPrice)
		{
			this.localizedPriceString = localizedPriceString;
			this.localizedTitle = localizedTitle;
			this.localizedDescription = localizedDescription;
			this.isoCurrencyCode = isoCurrencyCode;
			this.localizedPrice = localizedPrice;
		}

		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string localizedDescription { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			// No store is reached, so the metadata stays empty.
			metadata = new ProductMetadata(string.Empty, string.Empty, string.Empty, string.Empty, 0m);
			availableToPurchase = true;
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public bool availableToPurchase { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		readonly List<Product> m_Products = new List<Product>();
		HashSet<Product> m_Set;

		internal ProductCollection(IEnumerable<Product> products)
		{
			m_Products.AddRange(products);
		}

		public HashSet<Product> set { get { return m_Set ?? (m_Set = new HashSet<Product>(m_Products)); } }

		public Product[] all { get { return m_Products.ToArray(); } }

		public Product WithID(string id)
		{
			foreach (Product p in m_Products)
				if (p.definition.id == id) return p;
			return null;
		}

		public Product WithStoreSpecificID(string id)
		{
			foreach (Product p in m_Products)
				if (p.definition.storeSpecificId == id) return p;
			return null;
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
		internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

		ConfigurationBuilder(IPurchasingModule module)
		{
			this.module = module;
		}

		internal IPurchasingModule module { get; private set; }

		public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(m_Products); } }

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			// Only the first module is kept and any in rest are ignored, unlike Unity IAP, which
			// takes all the modules given.
			return new ConfigurationBuilder(first);
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			return AddProduct(id, type, null);
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = storeIDs == null ? null : storeIDs.For(UnityPurchasing.StoreName);
			m_Products.RemoveAll(p => p.id == id);
			m_Products.Add(new ProductDefinition(id, string.IsNullOrEmpty(storeId) ? id : storeId, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// The store whose ids the products take (Unity picks the one of the build's platform).
		public static string StoreName
		{
			get
			{
				switch (Application.platform)
				{
					case RuntimePlatform.IPhonePlayer:
					case RuntimePlatform.OSXPlayer:
						return "AppleAppStore";
					case RuntimePlatform.Android:
						return "GooglePlay";
					default:
						return "fake";
				}
			}
		}

		// Test hook: given the product being bought, the receipt of a paid purchase, or null for a declined one.
		// Left null, every purchase is declined.
		public static Func<Product, string> TestPurchaseReceipt;

		static int s_NextTransaction;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			foreach (ProductDefinition d in builder.m_Products) products.Add(new Product(d));
			if (products.Count == 0)
			{
				listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			// The listener is called before Initialize returns, unlike Unity IAP, which reports
			// the end of initialization later, asynchronously.
			listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity IAP, which clears its log of handled
		/// transactions.
		/// </summary>
		public static void ClearTransactionLog() { }

		class ExtensionProvider : IExtensionProvider { }

		class StoreController : IStoreController
		{
			readonly IStoreListener m_Listener;
			readonly ProductCollection m_Products;

			public StoreController(IStoreListener listener, ProductCollection products)
			{
				m_Listener = listener;
				m_Products = products;
			}

			public ProductCollection products { get { return m_Products; } }

			public void InitiatePurchase(Product product)
			{
				if (product == null || !product.availableToPurchase)
				{
					m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
					return;
				}
				string receipt = TestPurchaseReceipt == null ? null : TestPurchaseReceipt(product);
				if (string.IsNullOrEmpty(receipt))
				{
					m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.receipt = receipt;
				product.transactionID = "T" + (++s_NextTransaction);
				// The Complete or Pending answer is ignored here, so a Pending purchase is not
				// held back or delivered again, as Unity IAP does until ConfirmPendingPurchase is
				// called.
				m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
			}

			public void ConfirmPendingPurchase(Product product)
			{
				if (product == null) return;
				product.receipt = null;
				product.transactionID = null;
			}
		}
	}
}
