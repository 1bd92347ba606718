/*
 * Base class for every shop entry. It stores per-store product ids, bundle ids and the server
 * price data, and it can have a store IAPProduct attached later. The price and currency properties
 * use the store product for real-money items and priceData for in-game currencies, depending on
 * whether PurchaseManager reports itself available. Subclasses fix ItemType and add their own
 * fields. UpdateWithPromotion lowers the price when a promotion offers a larger discount.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public abstract class ShopItem
{
    public string name;
    public string itemId;
    public string appStoreId;
    public string googlePlayId;
    public string steamId;

    public List<string> bundleIds = new List<string>();

    public abstract ShopItemType ItemType { get; }

    [NonSerialized]
    public ShopItemPriceData priceData = new ShopItemPriceData();
    private IAPProduct product;

    public ShopItem() { }

    public ShopItem(ShopItemInitData itemInitData, ShopItemPriceData priceData)
    {
        this.priceData      = priceData;
        name            = itemInitData.itemName;
        itemId          = itemInitData.itemId;
        appStoreId      = itemInitData.appStoreId;
        googlePlayId    = itemInitData.googlePlayId;
        steamId         = itemInitData.steamId;

        // The ids are copied into this item's own list. A null source list leaves the list empty.
        bundleIds.Clear();
        if(null != itemInitData.bundleIds)
        {
            bundleIds.AddRange(itemInitData.bundleIds);
        }
    }

    public event Action onProductUpdated;

    [JsonIgnore]
    public IAPProduct Product {
        get
        {
            return product;
        }
        set
        {
            product = value;
            // Subscribers are notified on every assignment, including an assignment of null.
            if(onProductUpdated != null)
            {
                onProductUpdated();
            }
        }
    }

    public float Price
    {
        get
        {
            // Real-money items read the store product's price string with float.Parse under the
            // current culture, giving 0 when there is no product or no purchasing. Other
            // currencies always use priceData.price.
            if(PurchaseManager.instance.IsAvailable)
            {
                if(priceData.priceCurrency == CurrencyType.RealMoney)
                {
                    return Product != null ? float.Parse(Product.price) :  0.0f;
                }
                else
                {
                    return priceData.price;
                }
            }
            else
            {
                if(priceData.priceCurrency == CurrencyType.RealMoney)
                {
                    return 0.0f;
                }
                else
                {
                    return priceData.price;
                }
            }
        }
    }

    public string DisplayPrice
    {
        get
        {
            if(PurchaseManager.instance.IsAvailable)
            {
                if(priceData.priceCurrency == CurrencyType.RealMoney)
                {
                    // Without a store product, real-money items show "N/A". In-game prices show
                    // the plain number.
                    return Product != null ? Product.formattedPrice : "N/A";
                }
                else
                {
                    return priceData.price.ToString();
                }
            }
            else
            {
                if(priceData.priceCurrency == CurrencyType.RealMoney)
                {
                    return "N/A";
                }
                else
                {
                    return priceData.price.ToString();
                }
            }
        }
    }

    public string CurrencyCode
    {
        get
        {
            // Only a real-money item with a store product gives a currency code. Every other case
            // gives an empty string.
            if(PurchaseManager.instance.IsAvailable)
            {
                if(priceData.priceCurrency == CurrencyType.RealMoney)
                {
                    return Product != null ? Product.currencyCode : string.Empty;
                }
                
                return string.Empty;
            }

            return string.Empty;
        }
    }

    public string DisplayCurrencyCode
    {
        // This currently returns exactly what CurrencyCode returns.
        get
        {
            if(PurchaseManager.instance.IsAvailable)
            {
                if(priceData.priceCurrency == CurrencyType.RealMoney)
                {
                    return Product != null ? Product.currencyCode : string.Empty;
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public virtual string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// Update item with the promotion if promotion's discount is higher than the current one
    /// </summary>
    /// <param name="promotionData"></param>
    public void UpdateWithPromotion(PromotionData promotionData)
    {
        // The stored discount is compared with the unrounded promotion discount. Only a strictly
        // larger discount replaces it.
        if (promotionData.discount > this.priceData.discount)
        {
            this.priceData.discount = GameMath.RoundFloat(promotionData.discount, 2);

            // Adjust item's price
            this.priceData.price = Mathf.FloorToInt((1f - this.priceData.discount) * this.priceData.basePrice);
            this.priceData.promotionId = promotionData.promotionId;
        }
    }
}
