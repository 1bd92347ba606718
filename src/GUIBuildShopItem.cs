/*
 * Base view model for one shop entry, exposing bindable name, price, discount, image, outline and
 * layout-height properties whose setters raise property notifications. The data constructor reads
 * a ShopItem and decides from the bundle flag whether the entry can be bought. It also computes
 * the price fields and subscribes to the item's product updates so prices refresh; Dispose and the
 * finalizer unsubscribe. Clicking a bundled entry opens a chest or card preview, while a
 * standalone entry goes to a purchase confirmation window. Subclasses supply images and extra info
 * through the virtual hooks.
 */
using Core.Enums;
using Core.InitData;
using Foundation;
using Foundation.Databinding;
using UnityEngine;

public abstract class GUIBuildShopItem : ListBinderElementObject
{
    #region DataBinders
    public string ItemName
    {
        get
        {
            return itemName;
        }
        set
        {
            itemName = value;
            NotifyProperty("ItemName", ItemName);
        }
    }

    /// <summary>
    /// Setting Price also rebuilds PriceText from costType and currencyCode, so both must be set
    /// first; the constructor and UpdatePrice keep that order. For example, a RealMoney price
    /// "4.99" with code "USD" gives "4.99USD", with no space added.
    /// </summary>
    public string Price
    {
        get
        {
            return price;
        }
        set
        {
            price = value;
            NotifyProperty("Price", Price);

            // Set up PriceText with appropriate currency sprite
            switch (costType)
            {
                case CurrencyType.Gold:
                    PriceText = Price + string.Format("<sprite name={0}>", TMProSprites.Gold);
                    break;

                case CurrencyType.Gems:
                    PriceText = Price + string.Format("<sprite name={0}>", TMProSprites.Gem);
                    break;

                case CurrencyType.RealMoney:

                    PriceText = Price + currencyCode;
                    break;


                default:

                    // An unmatched currency logs an error and shows the bare price.
                    Debug.LogError("Unknown CurrencyType: " + costType);
                    PriceText = Price;
                    break;
            }

        }
    }

    public string PriceText
    {
        get
        {
            return priceText;
        }
        set
        {
            priceText = value;
            NotifyProperty("PriceText", PriceText);
        }
    }

    public Sprite Image
    {
        get
        {
            return image;
        }
        set
        {
            image = value;
            NotifyProperty("Image", Image);
        }
    }

    public Sprite IconImage
    {
        get
        {
            return iconImage;
        }
        set
        {
            iconImage = value;
            NotifyProperty("IconImage", IconImage);
        }
    }

    public bool IsPriceAvailable
    {
        get
        {
            return isPriceAvailable;
        }
        set
        {
            isPriceAvailable = value;
            NotifyProperty("IsPriceAvailable", IsPriceAvailable);
        }
    }

    public bool IsDiscounted
    {
        get
        {
            return isDiscounted;
        }
        set
        {
            isDiscounted = value;
            NotifyProperty("IsDiscounted", IsDiscounted);
        }
    }

    public string DiscountPercent
    {
        get
        {
            return discountPercent;
        }
        set
        {
            discountPercent = value;
            NotifyProperty("DiscountPercent", DiscountPercent);
        }
    }

    public string OldPrice
    {
        get
        {
            return oldPrice;
        }
        set
        {
            oldPrice = value;
            NotifyProperty("OldPrice", OldPrice);
        }
    }

    public bool IsOutlineActive
    {
        get
        {
            return isOutlineActive;
        }
        set
        {
            isOutlineActive = value;
            NotifyProperty("IsOutlineActive", IsOutlineActive);
        }
    }


    /// <summary>
    /// Bound padding for the price label; UpdatePrice picks one of the two stored presets.
    /// </summary>
    public Vector4 PriceMargins
    {
        get
        {
            return priceMargins;
        }
        set
        {
            priceMargins = value;
            NotifyProperty("PriceMargins", PriceMargins);
        }
    }

    #endregion

    public string CodeName { get => codeName; }
    public ShopItem ShopItemData { get => shopItemData; }
    public string ConfirmDescriptionText { get => confirmDescriptionText; }
    /// <summary>
    /// The constructor sets this to false for entries shown inside a bundle.
    /// </summary>
    public bool IsBuyable
    {
        get
        { return isBuyable; }

        set
        {
            isBuyable = value;
            NotifyProperty("IsBuyable", IsBuyable);
        }
    }

    public float LayoutElementHeight
    {
        get
        { return layoutElementHeight; }

        set
        {
            layoutElementHeight = value;
            NotifyProperty("LayoutElementHeight", LayoutElementHeight);
        }
    }

    [HideInInspector]
    public Sprite largeIcon;

    /// <summary>
    /// Currency of the price, read from the item data in the constructor; the Price setter switches
    /// on it.
    /// </summary>
    protected CurrencyType costType;
    protected string codeName;
    protected ShopItem shopItemData;
    protected string iconName;
    protected string confirmDescriptionText;

    /// <summary>
    /// Currency code appended to real-money prices. UpdatePrice refreshes it from the item data
    /// before it assigns Price.
    /// </summary>
    private string currencyCode = string.Empty;

    private string itemName;
    private string price;
    private string priceText;
    private Sprite image;
    private Sprite iconImage;
    private bool isPriceAvailable;
    private bool isDiscounted;
    private string discountPercent;
    private string oldPrice;
    private bool isOutlineActive;

    private Vector4 priceMargins;

    // price margins depending on state
    private Vector4 normalPriceMargins = new Vector4(20, 15, 20, 15);
    /// <summary>
    /// The discounted preset differs from the normal one only in its first component, 50 instead of
    /// 20.
    /// </summary>
    private Vector4 discountedPriceMargins = new Vector4(50, 15, 20, 15);

    private ShopCategoryViewModel parentModel;

    private bool isShownAsBundle = false;
    private bool isBuyable = false;

    private float layoutElementHeight = 0f;

    protected const float chestsAndCardsBundleItemHeight = 570.0f;
    protected const float chestsAndCardsShopItemHeight = 695.0f;
    protected const float resourcesAndOtherBundleItemHeight = 310.0f;
    protected const float resourcesAndOtherShopItemHeight = 377.0f;

    public GUIBuildShopItem(ShopItem data, ShopCategoryViewModel shopCat, bool isShownInBundle)
    {
        parentModel = shopCat;

        shopItemData = data;

        // Card items take their name from the localization key of the card's codeName. Other items
        // use "SHOP_ITEM_" plus the upper-cased itemId, so "gold_pack" becomes
        // SHOP_ITEM_GOLD_PACK.
        ItemName = data is ShopItemCard
            ? LocalizationService.Instance.Get(Card.AnyToLocalizationKey((data as ShopItemCard).codeName))
            : LocalizationService.Instance.Get("SHOP_ITEM_" + data.itemId.ToUpper());

        // costType must be set before UpdatePrice, because the Price setter it triggers formats
        // PriceText by currency.
        costType = data.priceData.priceCurrency;
        isShownAsBundle = isShownInBundle;
        IsBuyable = !isShownAsBundle;

        UpdatePrice();

        // UpdateImage is virtual and runs from the base constructor. An override therefore sees
        // derived field initializers but not values set in the derived constructor's body.
        UpdateImage();

        // Keeps prices in step with later product updates; Dispose and the finalizer remove this
        // handler.
        shopItemData.onProductUpdated += OnProductUpdated;
    }

    /// <summary>
    /// Leaves every field at its default with no subscription, which is why Dispose and the
    /// finalizer check shopItemData for null.
    /// </summary>
    public GUIBuildShopItem()
    {
    }

    ~GUIBuildShopItem()
    {
        if (shopItemData != null)
        {
            shopItemData.onProductUpdated -= OnProductUpdated;
        }
    }

    public override void Dispose()
    {
        // Removing a handler that is not attached has no effect on a C# event, so both Dispose and
        // the finalizer can run.
        if (shopItemData != null)
        {
            shopItemData.onProductUpdated -= OnProductUpdated;
        }

        base.Dispose();
    }

    public virtual void UpdateItemInfo()
    {
    }

    public void OnClick(System.Action onPurchaseCompleted = null)
    {
        // Bundled entries only preview: a chest entry opens the chest preview looked up by its
        // chest code name, and a card entry opens card info. Any other bundled subclass does
        // nothing. Standalone entries start the purchase flow and pass onPurchaseCompleted along.
        if (isShownAsBundle)
        {
            if (this is GUIBuildChestShopItem)
            {
                GUIBuild.instance.chestPreviewPopup.ShowPreview(InitDataManager.instance.ChestsDict[(this as GUIBuildChestShopItem).ChestData.chestCodeName]);
            }
            else if (this is GUIBuildCardShopItem)
            {
                GUIBuild.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowCardInfo(new LinkedCard((this as GUIBuildCardShopItem).GameCard), ParentWindow.None);
            }
        }
        else
        {
            TryToBuy(onPurchaseCompleted);
        }
    }

    public void SetOutlineActive(bool active)
    {
        IsOutlineActive = active;
    }

    protected void UpdatePrice()
    {
        currencyCode = shopItemData.DisplayCurrencyCode;

        // Price
        Price = shopItemData.DisplayPrice;

        // An entry counts as discounted when its current price is below the base price, and is
        // never discounted inside a bundle.
        IsDiscounted = shopItemData.priceData.price < shopItemData.priceData.basePrice && !isShownAsBundle;

        // Discount
        if (IsDiscounted)
        {
            // The discount is a fraction: 0.256 becomes 25.6, rounds to 26 and shows as "-26%".
            // DiscountPercent and OldPrice are written only in this branch.
            DiscountPercent = "-" + Mathf.Round(shopItemData.priceData.discount * 100) + "%";

            // Old price
            OldPrice = shopItemData.priceData.basePrice.ToString();
        }

        PriceMargins = IsDiscounted ? discountedPriceMargins : normalPriceMargins;

        // A null or empty price, or the literal "N/A", marks the price as unavailable.
        IsPriceAvailable = !Price.IsNullOrEmpty() && Price != "N/A";
    }

    protected virtual void UpdateImage()
    {
    }

    protected virtual void PreConstructionAction()
    {
    }

    private void OnProductUpdated()
    {
        // Reruns the whole price computation, including the discount flags and margins.
        UpdatePrice();
    }

    private void TryToBuy(System.Action onPurchaseCompleted = null)
    {
        if (shopItemData != null)
        {
            string priceText = shopItemData.DisplayPrice;

            switch (shopItemData.priceData.priceCurrency)
            {
                case CurrencyType.Gold:
                    priceText += "<sprite=1>";
                    break;

                case CurrencyType.Gems:
                    priceText += "<sprite=2>";
                    break;

                case CurrencyType.RealMoney:
                    priceText += shopItemData.DisplayCurrencyCode;
                    break;

                default:

                    Debug.LogError("Unknown CurrencyType: " + shopItemData.priceData.priceCurrency);
                    break;
            }

            // Card items go to the card window's shop confirmation and all others to the general
            // payment confirmation. Both receive this entry and the callback.
            if (shopItemData is ShopItemCard)
            {
                GUIBuild.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowShopConfirmation(this, onPurchaseCompleted);
            }
            else
            {
                GUIBuild.instance.ShowPaymentConfirmation(this, onPurchaseCompleted);
            }
        }
        else
        {
            Debug.LogError("ShopItemData in GUIBuildShopItem is null!");
        }
    }

    /// <summary>
    /// Builds a price string for any ShopItem, using TextMeshPro's indexed sprite tags for gold and
    /// gems rather than the named tags used in the Price setter. Real-money prices get the currency
    /// code appended. An unknown currency logs an error and returns the bare price.
    /// </summary>
    public static string GetPriceText(ShopItem shopItem)
    {
        string priceText = shopItem.DisplayPrice;

        switch (shopItem.priceData.priceCurrency)
        {
            case CurrencyType.Gold:
                priceText += "<sprite=1>";
                break;

            case CurrencyType.Gems:
                priceText += "<sprite=2>";
                break;

            case CurrencyType.RealMoney:
                priceText += shopItem.DisplayCurrencyCode;
                break;

            default:

                Debug.LogError("Unknown CurrencyType: " + shopItem.priceData.priceCurrency);
                break;
        }

        return priceText;
    }
}
