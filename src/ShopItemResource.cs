/*
 * Shop entry that grants an amount of some currency. The constructor copies the currency, amount
 * and pack size from init data.
 */
using Core.Enums;
using Core.InitData;
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class ShopItemResource : ShopItem  
{
	public CurrencyType currency;
	public int value;
	public PackSize packSize;

    public ShopItemResource() {}

    public ShopItemResource(ShopItemInitData itemInitData, ShopItemPriceData priceData) : base (itemInitData, priceData)
    {
        this.packSize = itemInitData.packSize;
        this.value    = itemInitData.resourceValue;
        // GetShopCategoryType uses this currency to file Tickets packs under Other and all other
        // currencies under Resources.
        this.currency = itemInitData.resourceCurrency;
    }

    public override ShopItemType ItemType
    {
        get
        {
            return ShopItemType.Resource;
        }
    }

    public override string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }
}
