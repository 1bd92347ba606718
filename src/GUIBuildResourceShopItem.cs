/*
 * Shows a gold or gem pack in the build shop. The constructor copies amount, currency and pack
 * size from the resource data and picks the layout height. UpdateImage loads the pack sprite, the
 * currency background and a per-pack icon offset. Sprite and offset keys are built from a currency
 * prefix plus the pack size name, so a new pack size needs matching sprites and an iconsPositions
 * entry to avoid the error log.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;
using Foundation;
using UnityEngine;

/// <summary>
/// GUI build resource shop item.
/// </summary>
public class GUIBuildResourceShopItem : GUIBuildShopItem
{
    #region Private Fields

    /// <summary>
    /// The amount.
    /// </summary>
    private int amount;

    private Sprite bgImage;
    private Vector3 iconPosition;
    private CurrencyType resourceType;
    private PackSize packSize;

    #endregion

    #region Public Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="category">Category.</param>
    /// <param name="isShownInBundle">True if item is shown in bundle, false otherwise.</param>
    public GUIBuildResourceShopItem(ShopItemResource data, ShopCategoryViewModel category, bool isShownInBundle = false)
        : base(data, category, isShownInBundle)
    {
        // Setting through the property notifies bound views right away.
        Amount = data.value;
        resourceType = data.currency;
        packSize = data.packSize;
        LayoutElementHeight = isShownInBundle ? GUIBuildShopItem.resourcesAndOtherBundleItemHeight : GUIBuildShopItem.resourcesAndOtherShopItemHeight;
    }

    #endregion

    /// <summary>
    /// Offsets are keyed by prefix plus PackSize name; gold with Small gives "goldSmall" and (4.49,
    /// 0). A key missing here logs an error and falls back to the origin, and Vector2 values become
    /// a Vector3 with z 0 when assigned to IconPosition.
    /// </summary>
    public static readonly Dictionary<string, Vector2> iconsPositions = new Dictionary<string, Vector2>
    {
        { "gemsTiny"      , new Vector2(18f, 0f)   },
        { "gemsSmall"     , new Vector2(0f, 0f)    },
        { "gemsMedium"    , new Vector2(0f, 0f)    },
        { "gemsLarge"     , new Vector2(0f, 0f)    },
        { "gemsHuge"      , new Vector2(2.8f, 0f)  },
        { "gemsMonstrual" , new Vector2(2.8f, 0f)  },
        { "goldTiny"      , new Vector2(-8.07f, 0f)},
        { "goldSmall"     , new Vector2(4.49f, 0f) },
        { "goldMedium"    , new Vector2(0f, 0f)    }
    };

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

    public Vector3 IconPosition
    {
        get
        {
            return iconPosition;
        }

        set
        {
            iconPosition = value;
            NotifyProperty("IconPosition", IconPosition);
        }
    }

    #endregion

    #region Overriden Methods

    protected override void UpdateImage()
    {
        // Any exception, such as a failed cast if the stored data is not a ShopItemResource, is
        // logged and not rethrown, so the icon fields may stay partly set.
        try
        {
            ShopItemResource data = (ShopItemResource)shopItemData;
            if (data.currency == CurrencyType.Gold)
            {
                iconName = "gold" + data.packSize;
                Image = GUIBuild.instance.AssetList.GetSprite(iconName, AssetType.ShopResourceImage);
                BgImage = GUIBuild.instance.AssetList.GetSprite("goldBG", AssetType.ShopResourceImage);
                if (iconsPositions.ContainsKey(iconName))
                {
                    IconPosition = iconsPositions[iconName];
                }
                else
                {
                    Debug.LogError(string.Format("{0} is missing in iconsPositions!", iconName));
                    IconPosition = new Vector3(0f, 0f, 0f);
                }
            }
            else if (data.currency == CurrencyType.Gems)
            {
                iconName = "gems" + data.packSize;
                Image = GUIBuild.instance.AssetList.GetSprite(iconName, AssetType.ShopResourceImage);
                BgImage = GUIBuild.instance.AssetList.GetSprite("gemsBG", AssetType.ShopResourceImage);
                if (iconsPositions.ContainsKey(iconName))
                {
                    IconPosition = iconsPositions[iconName];
                }
                else
                {
                    Debug.LogError(string.Format("{0} is missing in iconsPositions!", iconName));
                    IconPosition = new Vector3(0f, 0f, 0f);
                }
            }
            else
            {
                // Any currency other than gold or gems clears the image, background and offset;
                // iconName becomes empty, so the large icon lookup asks for "_Big".
                Debug.LogError("Unknown CurrencyType: " + data.currency);
                iconName = string.Empty;
                Image = null;
                BgImage = null;
                IconPosition = new Vector3(0f, 0f, 0f);
            }
            largeIcon = GUIBuild.instance.AssetList.GetSprite(iconName + "_Big", AssetType.ShopResourceImage);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }
    #endregion
}
