/*
 * Base for store payment platforms: it holds shared product lists, purchase and restore callbacks
 * and subscription hooks, with most methods left as virtual stubs for store-specific subclasses.
 * Initialize stores the items and then subscribes, and OnDestroy unsubscribes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BasePaymentPlatform : MonoBehaviour
{
	protected static List<IAPProduct> productsData;

	/// <summary>
	/// Static, so all platform instances share one list, and each Initialize call replaces it.
	/// </summary>
	protected static List<ShopItem> products;

	protected ShopTransaction currentTransaction;

	protected Action onFail;

	protected Action onSuccess;

	public Action onReceivedProductsFromStore;

	protected bool canMakePayments;

	protected Action restoreCompleteCallback;

	protected List<string> validatedTransactionIds = new List<string>();

	public virtual Store CurrentStore => Store.Unknown;

	public virtual bool IsAvailable => false;

	public virtual bool CanMakePayments => canMakePayments;

	/// <summary>
	/// True only while currentTransaction is non-null, and the base class never sets it.
	/// </summary>
	public bool InTransaction => currentTransaction != null;

	public virtual void Initialize(List<ShopItem> items)
	{
		products = items;
		Subscribe();
	}

	private void OnDestroy()
	{
		Unsubscribe();
	}

	public virtual void Subscribe()
	{
		// Clears earlier handlers first so that repeated Subscribe calls do not stack them.
		Unsubscribe();
	}

	public virtual void Unsubscribe()
	{
	}

	public virtual void PurchaseProduct(ShopTransaction transaction, Action onSuccess, Action onFail)
	{
		this.onSuccess = onSuccess;
		this.onFail = onFail;
	}

	protected virtual void ValidatePurchase(ShopTransaction transaction)
	{
		Debug.Log("Validating purchase - productId: " + transaction.productId + ", transactionId: " + transaction.transactionId);
	}

	protected virtual void FetchDataFromStore()
	{
	}

	protected virtual void SetPrices()
	{
	}

	public virtual string GetItemProductId(string itemId)
	{
		return string.Empty;
	}

	public virtual void RestorePurchases(Action completeCallback)
	{
		restoreCompleteCallback = completeCallback;
	}
}
