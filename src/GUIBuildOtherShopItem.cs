/*
 * Handles the build shop's miscellaneous items: goblin workers, PvP shields, dragon auto-respawn
 * and ticket resources. For each item type it decides whether the item can be bought, what the
 * price or info text shows and which icon to load. Goblin items subscribe to the global
 * goblin-added event so their availability refreshes when the user gains a goblin; Dispose and
 * OnDestroy both unsubscribe. A dictionary maps the buy button's key to a function that gives the
 * message key for an inactive button, and GetInactiveClickKey resolves it through the shared
 * view-model helper.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Delegates;
using Core.Enums;
using Foundation;
using UnityEngine;

/// <summary>
/// GUI build other shop item.
/// </summary>
public class GUIBuildOtherShopItem : GUIBuildShopItem, IInactiveButtonClickHandler
{
    #region Private Fields

    /// <summary>
    /// The amount.
    /// </summary>
    private int amount;
    private Sprite bgImage;
    private string additionalInfoText;
    private PackSize packSize;
    private Dictionary<string, Func<string>> inactiveClickKeyGenerators;

    #endregion

    #region Public Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="category">Category.</param>
    /// <param name="isShownInBundle">True if item is shown in bundle, false otherwise.</param>
    public GUIBuildOtherShopItem(ShopItem data, ShopCategoryViewModel category, bool isShownInBundle = false)
        : base(data, category, isShownInBundle)
    {
        LayoutElementHeight = isShownInBundle ? GUIBuildShopItem.resourcesAndOtherBundleItemHeight : GUIBuildShopItem.resourcesAndOtherShopItemHeight;
        UpdateItemInfo();

        // Only shield items carry a pack size; for other types the field stays at its default.
        if (data is ShopItemChestsShield)
        {
            packSize = (data as ShopItemChestsShield).packSize;
        }

        if (shopItemData.ItemType == ShopItemType.Goblin)
        {
            // This is paired with the removals in Dispose and OnDestroy; removing a handler that
            // is not subscribed leaves the event unchanged, so both can run.
            GlobalResponse.onUserAddChestGoblin += OnUserAddGoblin;
        }

        SetupKeyGenerators();
    }

    /// <summary>
    /// The finalizer only drops the dictionary reference; event unsubscription is handled by
    /// Dispose and OnDestroy.
    /// </summary>
    ~GUIBuildOtherShopItem()
    {
        inactiveClickKeyGenerators = null;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets the amount.
    /// </summary>
    /// <value>The amount.</value>
    public int Amount
    {
        get
        {
            return amount;
        }

        set
        {
            amount = value;
            NotifyProperty("Amount", Amount);
        }
    }

    public Sprite BgImage
    {
        get
        {
            return bgImage;
        }

        set
        {
            bgImage = value;
            NotifyProperty("BgImage", BgImage);
        }
    }

    public string AdditionalInfoText
    {
        get
        {
            return additionalInfoText;
        }

        set
        {
            additionalInfoText = value;
            NotifyProperty("AdditionalInfoText", AdditionalInfoText);
        }
    }

    public Dictionary<string, Func<string>> InactiveClickKeyGenerators
    {
        get
        {
            return inactiveClickKeyGenerators;
        }
    }

    #endregion

    #region Overriden Methods

    public override void UpdateItemInfo()
    {
        if (shopItemData.ItemType == ShopItemType.Goblin)
        {
            // The item is buyable while the user has fewer than three goblins, and at three or
            // more the price reads MAX. When it is available, PriceText is not touched here.
            IsPriceAvailable = User.LocalUser.ChestGoblins.Count < 3;
            if (!IsPriceAvailable)
            {
                PriceText = "MAX";
            }
        }
        else if (shopItemData.ItemType == ShopItemType.PVPShield)
        {
            var data = (ShopItemChestsShield)shopItemData;

            // The item is buyable once more than timeInSeconds have passed since its last
            // purchase; otherwise the price shows the time left. For example, a 3600-second shield
            // bought 1000 seconds ago shows 2600 seconds, formatted.
            IsPriceAvailable = (TimeManager.CurrentUTCTime - User.LocalUser.GetItemLastBuyTime(shopItemData.name)).TotalSeconds > data.timeInSeconds;
            if (!IsPriceAvailable)
            {
                PriceText = TimeFormatter.GetPrettyTimeFormat(data.timeInSeconds - (float)(TimeManager.CurrentUTCTime - User.LocalUser.GetItemLastBuyTime(shopItemData.name)).TotalSeconds, 2);
            }
            // The full shield duration also fills the localized confirmation description.
            AdditionalInfoText = TimeFormatter.GetPrettyTimeFormat(data.timeInSeconds, 99);
            confirmDescriptionText = string.Format(LocalizationService.Instance.Get("SHOP_ITEM_SHIELD_DESCRIPTION"), AdditionalInfoText);

        }
        else if (shopItemData.ItemType == ShopItemType.DragonAutoRespawn)
        {
            DateTime? autoRespawnTill = User.LocalUser.GetCurrentDragon().GetAutoRespawnTillDate();
            // The item is buyable only when an end date exists and has already passed; with no
            // date, or a date still in the future, the price reads OWNED.
            IsPriceAvailable = autoRespawnTill.HasValue && autoRespawnTill.Value < TimeManager.CurrentUTCTime;
            if (!IsPriceAvailable)
            {
                PriceText = "OWNED";
            }
        }
        else if (shopItemData.ItemType == ShopItemType.Resource)
        {
            // For example, a value of 5 shows "x5".
            AdditionalInfoText = "x" + ((ShopItemResource)shopItemData).value;
        }
    }

    public override void Dispose()
    {
        Debug.Log("GUIBuildOtherShopItem Dispose()");
        if (shopItemData.ItemType == ShopItemType.Goblin)
        {
            GlobalResponse.onUserAddChestGoblin -= OnUserAddGoblin;
        }
        base.Dispose();
    }

    public void OnUserAddGoblin(UserGoblinChestWorker golbin)
    {
        UpdateItemInfo();
    }

    protected override void UpdateImage()
    {
        if (shopItemData.ItemType == ShopItemType.Goblin)
        {
            iconName = "ShopGoblin";
            Image = GUIBuild.instance.AssetList.GetSprite(iconName, AssetType.ShopOtherImage);
        }
        else if (shopItemData.ItemType == ShopItemType.PVPShield)
        {
            // Pack size picks the short, medium or long shield icon, and any size other than Tiny,
            // Small or Medium falls back to the short one.
            switch (((ShopItemChestsShield)shopItemData).packSize)
            {
                case PackSize.Tiny:
                    iconName = "ShopShieldIconShort";
                    break;
                case PackSize.Small:
                    iconName = "ShopShieldIconMedium";
                    break;
                case PackSize.Medium:
                    iconName = "ShopShieldIconLong";
                    break;
                default:
                    iconName = "ShopShieldIconShort";
                    break;
            }
            Image = GUIBuild.instance.AssetList.GetSprite(iconName, AssetType.ShopOtherImage);
        }
        else if (shopItemData.ItemType == ShopItemType.DragonAutoRespawn)
        {
            iconName = "ShopDragonAutoRespawn";
            Image = GUIBuild.instance.AssetList.GetSprite(iconName, AssetType.ShopOtherImage);
        }
        else if (shopItemData.ItemType == ShopItemType.Resource && ((ShopItemResource)shopItemData).currency == CurrencyType.Tickets)
        {
            // A single ticket gets its own icon, and any other amount uses the pack icon.
            if (((ShopItemResource)shopItemData).value == 1)
            {
                iconName = "ShopTicket";
            }
            else
            {
                iconName = "ShopTicketsPack";
            }
            Image = GUIBuild.instance.AssetList.GetSprite(iconName, AssetType.ShopOtherImage);
        }
        // The large icon name is the normal name plus "_Big". For item types not matched above,
        // iconName is not changed here, so the lookup uses whatever value it already holds.
        largeIcon = GUIBuild.instance.AssetList.GetSprite(iconName + "_Big", AssetType.ShopOtherImage);
    }
    #endregion
    void OnDestroy()
    {
        if (shopItemData.ItemType == ShopItemType.Goblin)
        {
            GlobalResponse.onUserAddChestGoblin -= OnUserAddGoblin;
        }
    }

    /// <summary>
    /// Chooses the message key that explains an inactive buy button: the goblin limit, a shield
    /// already bought, or a generic key for every other type.
    /// </summary>
    private string OnBuyInactiveClick()
    {
        if (shopItemData.ItemType == ShopItemType.Goblin)
        {
            return "FT_SHOP_BUTTON_WORKERS_LIMIT";
        }
        else if (shopItemData.ItemType == ShopItemType.PVPShield)
        {
            return "FT_SHOP_BUTTON_SHIELD_ALREADY_PURCHASED";
        }
        else
        {
            return "FT_GENERIC_INACTIVE_CLICK";
        }
    }

    public string GetInactiveClickKey(string buttonKey, Dictionary<string, Func<string>> generatorsDictionary)
    {
        return GUIViewModel.ResolveInactiveButtonClick(buttonKey, generatorsDictionary);
    }

    public void SetupKeyGenerators()
    {
        // Keyed by the buy button's identifier, so ResolveInactiveButtonClick can find the
        // generator for that button.
        inactiveClickKeyGenerators = new Dictionary<string, Func<string>> {
            {
                "FT_GUIBuildOtherShopItem_Button",
                OnBuyInactiveClick
            }
        };
    }
}
