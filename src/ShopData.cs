/*
 * Serializable shop catalog: item groups with per-item prices and store ids, plus promotions.
 * ShopData.ToJson writes a compact form that omits nulls and default values, while
 * ShopItemPriceData.ToJson writes a single item with default settings.
 */
using Core;
using Core.Enums;
using Core.InitData;
using ZenleRix;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using UnityEngine;

[Serializable]
public class ShopData
{
    public string promotionGroup;
    public List<ShopItemGroupData> shopItemsGroupList = new List<ShopItemGroupData>();
    public List<PromotionData> promotionList = new List<PromotionData>();

    //отрпавляет на сервер
    public string ToJson()
    {
        // Nulls and values equal to their defaults are omitted. With DefaultValue("") on the store
        // ids, empty ids are dropped too, and so are zero prices and false flags.
        var settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };
        // The custom converter is registered for this serialization only.
        settings.Converters.Add(new TriggerConditionConverter());
        return JsonConvert.SerializeObject(this, Formatting.None, settings);
    }
}

[Serializable]
public class ShopItemGroupData
{
    public string itemsGroup;
    public string promotionGroup;
    public List<ShopItemPriceData> items;

    public ShopItemGroupData(string promotionGroup, string itemsGroup, List<ShopItemPriceData> items)
    {
        this.promotionGroup = promotionGroup;
        this.itemsGroup = itemsGroup;
        this.items = items;
    }
}

[Serializable]
public class ShopItemPriceData
{
    public string itemId; //ид пакета

    [DefaultValue("")] public string appStoreId;

    [DefaultValue("")] public string googlePlayId;

    [DefaultValue("")] public string steamId;

    public CurrencyType priceCurrency;

    public float price; //сколько стоимт текущая позиция
    public float basePrice; //сколько стоит без скидки
    public float discount; //до 100 (в процентах)
    public bool isVisible; //будет отображаться, но без цены (скидка время, товар время)
    [DefaultValue("")][HideInInspector] public string promotionId;//Id акции для аналитики

    public virtual string ToJson()
    {
        // Uses default settings, so unlike ShopData.ToJson it keeps nulls, empty ids and zero
        // values.
        return JsonConvert.SerializeObject(this);
    }
}
