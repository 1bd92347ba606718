/*
 * Base popup that asks the player to confirm a shop purchase and exposes the item's icon,
 * description, price and discount as properties bound to the view through NotifyProperty. Show
 * copies these values from the selected shop item, stores the completion callback and takes over
 * the Esc key so it closes this popup. Hide gives Esc back to the build GUI's handler. Confirming
 * hands the item, this window and the stored callback to the shop manager. When the popup resets
 * the view type while the shop is open, it restores the view for the shop's current category.
 */
using Core;
using System;
using UnityEngine;
using Core.Enums;
using Foundation;

public class GUIBuildShopConfirmationWindow : GUIBasePopupWindow
{
    public Animator contentAnimator;

    private ShopItem itemData;
    private GUICardBase cardBase;
    private GUIBuildShopMenu shopMenu;
    public GUIBuildShopMenu ShopMenu
    {
        get
        {
            // Looked up in the parent hierarchy on first access and cached in the field
            // afterwards.
            return this.shopMenu ?? (this.shopMenu = GetComponentInParent<GUIBuildShopMenu>());
        }
    }

    protected GUIBuildShopItem shopItem;
    private Action onPurchaseCompletedCallback;

    #region Properties

    private Sprite spriteIcon;
    public Sprite SpriteIcon
    {
        get { return this.spriteIcon; }
        set
        {
            this.spriteIcon = value;
            NotifyProperty("SpriteIcon", this.SpriteIcon);
        }
    }

    private string confirmationText;
    public string ConfirmationText
    {
        get { return this.confirmationText; }
        set
        {
            this.confirmationText = value;
            NotifyProperty("ConfirmationText", this.ConfirmationText);
        }
    }

    private string priceText;
    public string PriceText
    {
        get { return this.priceText; }
        set
        {
            this.priceText = value;
            NotifyProperty("PriceText", this.PriceText);
        }
    }

    private bool isCardVisible;
    public bool IsCardVisible
    {
        get { return this.isCardVisible; }
        set
        {
            this.isCardVisible = value;
            NotifyProperty("IsCardVisible", this.IsCardVisible);
        }
    }

    private bool isDiscounted;
    public bool IsDiscounted
    {
        get { return this.isDiscounted; }
        set
        {
            this.isDiscounted = value;
            NotifyProperty("IsDiscounted", this.IsDiscounted);
        }
    }

    private string discountPercent;
    public string DiscountPercent
    {
        get { return this.discountPercent; }
        set
        {
            this.discountPercent = value;
            NotifyProperty("DiscountPercent", this.DiscountPercent);
        }
    }

    private string oldPrice;
    public string OldPrice
    {
        get { return this.oldPrice; }
        set
        {
            this.oldPrice = value;
            NotifyProperty("OldPrice", this.OldPrice);
        }
    }

    #endregion

    public virtual void Show(GUIBuildShopItem shopItem, Action onPurchaseCompleted = null)
    {
        base.Show();

        this.shopItem = shopItem;
        onPurchaseCompletedCallback = onPurchaseCompleted;

        // With a description, the text is that description, then a newline, then the localized buy
        // sentence filled with the item name. Without one, only the buy sentence is shown.
        if (shopItem.ConfirmDescriptionText.IsNotNullOrEmpty())
        {
            ConfirmationText = string.Format("{0}\n{1}", this.shopItem.ConfirmDescriptionText, string.Format(LocalizationService.Instance.Get("SHOP_CONFIRMATION_BUY_DESCRIPTION"), shopItem.ItemName));
        }
        else
        {
            ConfirmationText = string.Format(LocalizationService.Instance.Get("SHOP_CONFIRMATION_BUY_DESCRIPTION"), shopItem.ItemName);
        }
        SpriteIcon = shopItem.largeIcon;
        PriceText = shopItem.PriceText;

        IsDiscounted = shopItem.IsDiscounted;
        // The discount percent and old price are updated only for discounted items. Otherwise they
        // keep earlier values while IsDiscounted is false.
        if (IsDiscounted)
        {
            DiscountPercent = shopItem.DiscountPercent;
            OldPrice = shopItem.OldPrice;
        }

        this.itemData = shopItem.ShopItemData;

        // Esc now closes this popup. Hide restores the build GUI handler, so the two calls are
        // meant to come in pairs.
        PersistentSingleton<InputManager>.instance.RegisterEscAction(Hide);
    }

    /// <summary>
    /// The shop manager receives this window and the callback from Show, so Show must have run
    /// first for the item and callback to be set.
    /// </summary>
    public void OnConfirmationClicked()
    {
        PersistentSingleton<ShopManager>.instance.OnShopItemConfirmationClicked(this.shopItem, this, this.onPurchaseCompletedCallback);
    }

    /// <summary>
    /// While the shop is visible, the current view returns to the shop's open category and not to
    /// the base popup's default.
    /// </summary>
    protected override void ResetViewType()
    {
        if (Singleton<GUIBuild>.instance.Shop.IsVisible)
        {
            ResetViewTypeForShop();
        }
        else
        {
            base.ResetViewType();
        }
    }

    private void Hide()
    {
        base.Hide();

        // Restores the build GUI's Esc handling that Show replaced.
        PersistentSingleton<InputManager>.instance.RegisterEscAction(Singleton<GUIBuild>.instance.HandleEsc);
    }

    private void ResetViewTypeForShop()
    {
        // Categories not listed here leave CurrentView unchanged.
        switch (Singleton<GUIBuild>.instance.Shop.currentCategory)
        {
            case ShopCategoryType.Cards:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.SHOP_CARDS;
                break;

            case ShopCategoryType.Heroes:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.SHOP_HEROES;
                break;

            case ShopCategoryType.Chests:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.SHOP_CHESTS;
                break;

            case ShopCategoryType.Other:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.SHOP_OTHER;
                break;

            case ShopCategoryType.Resources:
                PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.SHOP_RESOURCES;
                break;
        }
    }
}
