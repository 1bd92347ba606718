/*
 * Unity IAP store listener that registers shop items as consumable products, buys them, and has
 * the backend validate each receipt before the purchase is confirmed. Initialize feeds ShopItems
 * to UnityPurchasing; once OnInitialized stores the controller, FetchDataFromStore wraps each
 * store product in an IAPProduct and SetPrices attaches it to the matching ShopItem.
 * PurchaseProduct starts a purchase and remembers the transaction; ProcessPurchase turns the
 * receipt into a ShopTransaction and hands it to ValidatePurchase. Every purchase stays pending
 * with the store until OnValidateSuccess confirms it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnityPaymentPlatform : BasePaymentPlatform, UnityEngine.Purchasing.IStoreListener
{
	protected UnityEngine.Purchasing.IStoreController storeController;

	protected UnityEngine.Purchasing.IExtensionProvider storeExtensionProvider;

	/// <summary>
	/// True only after OnInitialized has stored both the controller and the extension provider.
	/// </summary>
	private bool IsInitialized()
	{
		return storeController != null && storeExtensionProvider != null;
	}

	public override void Initialize(List<ShopItem> items)
	{
		base.Initialize(items);
		UnityEngine.Purchasing.ConfigurationBuilder builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());
		foreach (ShopItem item in items)
		{
			// Each item is registered under its itemId, with appStoreId as its Apple App Store id
			// and googlePlayId as its Google Play id; purchases come back identified by that
			// itemId.
			builder.AddProduct(item.itemId, UnityEngine.Purchasing.ProductType.Consumable, new UnityEngine.Purchasing.IDs
			{
				{
					item.appStoreId,
					new string[]
					{
						"AppleAppStore"
					}
				},
				{
					item.googlePlayId,
					new string[]
					{
						"GooglePlay"
					}
				}
			});
		}
		// Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed, with
		// this object as the listener.
		UnityEngine.Purchasing.UnityPurchasing.Initialize(this, builder);
	}

	public override void PurchaseProduct(ShopTransaction transaction, Action onSuccess, Action onFail)
	{
		base.PurchaseProduct(transaction, onSuccess, onFail);
		Debug.Log("[UnityPaymentPlatform] Purchasing product: " + transaction.productId);
		// Kept so that OnPurchaseFailed can report its productId; it is cleared after a failure or
		// after validation.
		this.currentTransaction = transaction;
		if (IsInitialized())
		{
			// Looked up by itemId, the id the product was registered under, not by the
			// store-specific productId.
			UnityEngine.Purchasing.Product product = this.storeController.products.WithID(transaction.itemId);
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("[UnityPaymentPlatform] Purchasing product asychronously: '{0}'", product.definition.id));
				this.storeController.InitiatePurchase(product);
			}
			else
			{
				// This branch and the not-initialized branch only log; this method invokes neither
				// callback itself.
				Debug.Log("[UnityPaymentPlatform] BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		else
		{
			Debug.Log("[UnityPaymentPlatform] BuyProductID FAIL. Not initialized.");
		}
	}

	protected override void ValidatePurchase(ShopTransaction transaction)
	{
		base.ValidatePurchase(transaction);
		// App Store and Google Play receipts go to their backend validators, which call
		// OnValidateSuccess or OnValidateFailed; Unknown and Steam only log, so no validation
		// callback follows.
		switch (transaction.store)
		{
		case Store.Unknown:
			Debug.LogError("Store target set to Unknown!\nShopTransaction: " + transaction.ToStringShort());
			break;
		case Store.AppStore:
			PersistentSingleton<BackendServices>.instance.ValidateAppStorePurchase(transaction, new Action<ShopTransaction>(this.OnValidateSuccess), new Action(this.OnValidateFailed));
			break;
		case Store.GooglePlay:
			PersistentSingleton<BackendServices>.instance.ValidateGooglePlayPurchase(transaction, new Action<ShopTransaction>(this.OnValidateSuccess), new Action(this.OnValidateFailed));
			break;
		case Store.Steam:
			Debug.LogError("Steam store is not implemented in ValidatePurchase.\nShopTransaction: " + transaction.ToStringShort());
			break;
		default:
			Debug.LogError(string.Concat(new object[]
			{
				"Unknown Store: ",
				transaction.store,
				"\nShopTransaction: ",
				transaction.ToStringShort()
			}));
			// Reached only for a Store value outside the cases listed above.
			throw new ArgumentOutOfRangeException();
		}
	}

	protected override void FetchDataFromStore()
	{
		base.FetchDataFromStore();
		Debug.Log("[UnityPaymentPlatform] Fetching data from store...");
		// In the shown code this runs from OnInitialized after storeController is set; an empty
		// product set logs an error and leaves productsData unchanged.
		if (this.storeController.products.set.Count == 0)
		{
			Debug.LogError("[UnityPaymentPlatform] Could not fetch products from store!");
			return;
		}
		Debug.Log("[UnityPaymentPlatform] Product count: " + this.storeController.products.set.Count);
		// The static list is rebuilt from scratch, with one IAPProduct per store product, before
		// prices are matched to items.
		BasePaymentPlatform.productsData = new List<IAPProduct>();
		foreach (UnityEngine.Purchasing.Product prod in this.storeController.products.set)
		{
			BasePaymentPlatform.productsData.Add(new IAPProduct(prod));
		}
		this.SetPrices();
		if (this.onReceivedProductsFromStore != null)
		{
			// Listeners run only after prices have been attached to ShopItems.
			this.onReceivedProductsFromStore();
		}
	}

	protected override void SetPrices()
	{
		base.SetPrices();
		for (int i = 0; i < BasePaymentPlatform.productsData.Count; i++)
		{
			IAPProduct value = BasePaymentPlatform.productsData[i];
			ShopItem shopItem = null;
			// Compares the current store's id field against productId, which IAPProduct takes from
			// storeSpecificId; the first matching ShopItem wins.
			switch (this.CurrentStore)
			{
			case Store.Unknown:
				Debug.LogError("Store target set to Unknown!");
				break;
			case Store.AppStore:
				shopItem = (from p in BasePaymentPlatform.products
				where p.appStoreId == value.productId
				select p).FirstOrDefault<ShopItem>();
				break;
			case Store.GooglePlay:
				shopItem = (from p in BasePaymentPlatform.products
				where p.googlePlayId == value.productId
				select p).FirstOrDefault<ShopItem>();
				break;
			case Store.Steam:
				Debug.LogError("Steam store is not implemented in SetPrices");
				break;
			default:
				Debug.LogError("Unknown Store: " + this.CurrentStore);
				break;
			}
			// A product with no matching ShopItem is still logged but is attached to nothing.
			if (shopItem != null)
			{
				shopItem.Product = value;
			}
			Debug.Log(string.Concat(new string[]
			{
				"[UnityPaymentPlatform] Item: ",
				value.productId,
				" - ",
				value.price,
				value.currencyCode
			}));
		}
	}

	/// <summary>
	/// Returns the store-specific id for the current store, or an empty string when the item is
	/// unknown or the store is neither App Store nor Google Play.
	/// </summary>
	public override string GetItemProductId(string itemId)
	{
		ShopItem shopItem = (from i in BasePaymentPlatform.products
		where i.itemId == itemId
		select i).FirstOrDefault<ShopItem>();
		if (shopItem != null)
		{
			switch (this.CurrentStore)
			{
			case Store.Unknown:
				Debug.LogError("Store target set to Unknown!");
				break;
			case Store.AppStore:
				return shopItem.appStoreId;
			case Store.GooglePlay:
				return shopItem.googlePlayId;
			case Store.Steam:
				Debug.LogError("Steam store is not implemented in GetItemProductId, itemId: " + itemId);
				break;
			default:
				Debug.LogError("Unknown Store: " + this.CurrentStore);
				break;
			}
		}
		return string.Empty;
	}

	public void OnInitialized(UnityEngine.Purchasing.IStoreController controller, UnityEngine.Purchasing.IExtensionProvider extensions)
	{
		Debug.Log("[UnityPaymentPlatform] OnInitialized: PASS");
		this.storeController = controller;
		this.storeExtensionProvider = extensions;
		this.canMakePayments = true;
		this.FetchDataFromStore();
	}

	public void OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason error)
	{
		Debug.Log("[UnityPaymentPlatform] OnInitializeFailed InitializationFailureReason:" + error);
		this.canMakePayments = false;
	}

	public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase(UnityEngine.Purchasing.PurchaseEventArgs args)
	{
		// Matched ordinally against definition.id, the itemId used at registration.
		ShopItem shopItem = (from s in BasePaymentPlatform.products
		where string.Equals(s.itemId, args.purchasedProduct.definition.id, StringComparison.Ordinal)
		select s).FirstOrDefault<ShopItem>();
		if (shopItem != null)
		{
			// Without a receipt nothing is validated, and the purchase is still returned as
			// Pending.
			if (!args.purchasedProduct.hasReceipt)
			{
				Debug.Log(string.Format("[UnityPaymentPlatform] ProcessPurchase: FAIL. No receipt found for product: '{0}'", args.purchasedProduct.definition.id));
			}
			else
			{
				Debug.Log("[UnityPaymentPlatform] ProcessPurchase: PASS");
				// PurchaseSuccess is reported before backend validation; ReceivedConfirmation
				// follows in OnValidateSuccess.
				AnalyticsManager.SendTransactionState(args.purchasedProduct.transactionID, args.purchasedProduct.definition.storeSpecificId, ShopTransactionStatus.PurchaseSuccess, null);
				if (args.purchasedProduct.receipt.IsNotNullOrEmpty())
				{
					Debug.Log(string.Format("[UnityPaymentPlatform] Receipt: {0}", args.purchasedProduct.receipt));
				}
				Dictionary<string, object> dictionary = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(args.purchasedProduct.receipt);
				// The receipt's Payload holds the store-native receipt; without it the purchase is
				// left pending.
				if (dictionary.ContainsKey("Payload"))
				{
					string text = (string)dictionary["Payload"];
					// Price, display price and currency come from the matched ShopItem;
					// displayPrice appends the currency code with no separator.
					ShopTransaction shopTransaction = new ShopTransaction
					{
						itemId = args.purchasedProduct.definition.id,
						store = this.CurrentStore,
						status = ShopTransactionStatus.Pending,
						transactionId = args.purchasedProduct.transactionID,
						productId = args.purchasedProduct.definition.storeSpecificId,
						price = shopItem.Price,
						displayPrice = shopItem.DisplayPrice + shopItem.CurrencyCode,
						currency = shopItem.CurrencyCode
					};
					switch (shopTransaction.store)
					{
					case Store.Unknown:
						Debug.LogError("Store target set to Unknown!");
						break;
					case Store.AppStore:
						shopTransaction.receipt = text;
						break;
					case Store.GooglePlay:
					{
						// The Google Play payload is JSON whose "json" field is itself a JSON
						// string; that string is parsed and re-serialized as the receipt, and
						// "signature" is kept for validation.
						Dictionary<string, object> dictionary2 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(text);
						string value = (string)dictionary2["json"];
						Dictionary<string, object> dictionary3 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(value);
						shopTransaction.receipt = Newtonsoft.Json.JsonConvert.SerializeObject(dictionary3);
						string value2 = dictionary3["purchaseTime"].ToString();
						string value3 = dictionary3["purchaseToken"].ToString();
						// When the transaction id equals the purchaseToken, the id is replaced by
						// "test_" followed by purchaseTime.
						if (args.purchasedProduct.transactionID.Equals(value3))
						{
							shopTransaction.transactionId = "test_" + value2;
						}
						shopTransaction.signature = (string)dictionary2["signature"];
						break;
					}
					case Store.Steam:
						Debug.LogError("Steam store is not implemented in ProcessPurchase");
						break;
					default:
						Debug.LogError("Unknown Store: " + this.CurrentStore);
						break;
					}
					// Validation is asynchronous; its callbacks complete or fail the transaction.
					this.ValidatePurchase(shopTransaction);
				}
				else
				{
					Debug.Log(string.Format("[UnityPaymentPlatform] ProcessPurchase: FAIL. The receipt doesn't contain a payload for product: '{0}'", args.purchasedProduct.definition.id));
				}
			}
		}
		else
		{
			Debug.Log(string.Format("[UnityPaymentPlatform] ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}
		// Always Pending, so the store keeps the purchase until ConfirmPendingPurchase runs in
		// OnValidateSuccess.
		return UnityEngine.Purchasing.PurchaseProcessingResult.Pending;
	}

	public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("[UnityPaymentPlatform] OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		if (this.onFail != null)
		{
			this.onFail();
		}
		// Reports the literal string "null" as the transaction id, and reads productId from
		// currentTransaction, which PurchaseProduct set.
		AnalyticsManager.SendTransactionState("null", this.currentTransaction.productId, ShopTransactionStatus.PurchaseError, failureReason.ToString());
		this.currentTransaction = null;
	}

	private void OnValidateSuccess(ShopTransaction transaction)
	{
		Debug.Log("[UnityPaymentPlatform] Purchase validation succeeded!");
		// A validated test purchase marks the local user as a tester and refreshes that analytics
		// dimension.
		if (transaction.testPurchase)
		{
			User.LocalUser.IsTester = true;
			RealtimeAnalyticsManager.UpdateIsTesterDimension();
		}
		// Confirming releases the pending purchase with the store; the product is looked up by
		// itemId.
		this.storeController.ConfirmPendingPurchase(this.storeController.products.WithID(transaction.itemId));
		if (this.onSuccess != null)
		{
			this.onSuccess();
		}
		this.currentTransaction = null;
		AnalyticsManager.SendTransactionState(transaction.transactionId, transaction.productId, ShopTransactionStatus.ReceivedConfirmation, null);
	}

	private void OnValidateFailed()
	{
		Debug.LogError("[UnityPaymentPlatform] Purchase validation failed!");
		if (this.onFail != null)
		{
			this.onFail();
		}
		// No confirmation is sent, so the purchase stays pending with the store.
		this.currentTransaction = null;
	}
}
