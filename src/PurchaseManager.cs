/*
 * Uses the first child BasePaymentPlatform that reports itself available, searching inactive
 * children too, and caches it. Purchase and restore requests are refused with false when there is
 * no such platform or it cannot make payments, and purchases also while a transaction is in
 * progress. Once ShopManager reports its item list, the platform is initialized with the shop
 * items priced in real money.
 */
using System;
using System.Linq;
using UnityEngine;

public class PurchaseManager : PersistentSingleton<PurchaseManager>
{
	private BasePaymentPlatform currentPlatform;

	/// <summary>
	/// Only a found platform is cached; while none is available, the child search repeats on every
	/// access.
	/// </summary>
	public BasePaymentPlatform CurrentPlatform
	{
		get
		{
			return currentPlatform ?? (currentPlatform = base.gameObject.GetComponentsInChildren<BasePaymentPlatform>(true).FirstOrDefault((BasePaymentPlatform p) => p.IsAvailable));
		}
	}

	public bool IsAvailable
	{
		get
		{
			return CurrentPlatform != null && CurrentPlatform.IsAvailable;
		}
	}

	/// <summary>
	/// True means the request was passed to the platform, not that it succeeded; on false neither
	/// callback is called.
	/// </summary>
	public bool PurchaseProduct(ShopTransaction transaction, Action onSuccess, Action onFail)
	{
		if (CurrentPlatform == null)
		{
			return false;
		}
		if (!CurrentPlatform.CanMakePayments)
		{
			Debug.LogError("Can't make payments on current platform!");
			return false;
		}
		if (CurrentPlatform.InTransaction)
		{
			Debug.LogWarning("Pending transaction in background. Can't make another purchase!");
			return false;
		}
		CurrentPlatform.PurchaseProduct(transaction, onSuccess, onFail);
		return true;
	}

	public bool RestorePurchases(Action completeCallback)
	{
		if (CurrentPlatform == null)
		{
			return false;
		}
		if (!CurrentPlatform.CanMakePayments)
		{
			Debug.LogError("Can't make payments on current platform!");
			return false;
		}
		CurrentPlatform.RestorePurchases(completeCallback);
		return true;
	}

	/// <summary>
	/// The search includes inactive children, so the chosen platform's object is activated here.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (CurrentPlatform != null)
		{
			CurrentPlatform.gameObject.SetActive(true);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if ((bool)PersistentSingleton<ShopManager>.instance)
		{
			PersistentSingleton<ShopManager>.instance.onShopItemsListReceived -= Initialize;
		}
	}

	/// <summary>
	/// Subscribing in Start rather than Awake lets ShopManager's Awake run first; OnDestroy
	/// unsubscribes only if ShopManager still exists.
	/// </summary>
	private void Start()
	{
		PersistentSingleton<ShopManager>.instance.onShopItemsListReceived += Initialize;
	}

	/// <summary>
	/// Ignores its arguments and reads the item list from ShopManager directly, keeping only the
	/// items whose price currency is RealMoney.
	/// </summary>
	private void Initialize(ShopItemsList shopItemsList, bool isAnyBetterPriceOrNewItemAvailable)
	{
		if (!(CurrentPlatform == null))
		{
			Debug.Log("Current payment platform initalizing... ");
			CurrentPlatform.Initialize(PersistentSingleton<ShopManager>.instance.shopItemsList.shopItems.Where((ShopItem item) => item.priceData.priceCurrency == Core.Enums.CurrencyType.RealMoney).ToList());
		}
	}
}
