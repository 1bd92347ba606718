/*
 * Holds references to the payment-related popup windows and routes show requests to them, for
 * example from the missing gold flow and news buttons. Shop chest bundles get a separate
 * confirmation window from other shop items. Missing resources and missing gold requests pass
 * their texts and callbacks through unchanged.
 */
using System;
using Core;
using UnityEngine;

public class GUIBuildPaymentPopups : MonoBehaviour
{
    public GUISpecialOfferWindow specialOfferWindow;
    public GUIBuildShopConfirmationWindow shopConfirmationWindow;
    public GUIBuildShopConfirmationWindow shopChestConfirmationWindow;
    public GUIBuildShopMissingResourcesWindow missingResourcesWindow;
    public GUIBuildMissingGoldWindow missingGoldWindow;

    public void ShowSpecialOfferWindowTest()
    {
        // Before showing a random promotion, editing of the current build view is stopped when
        // both the build manager and an edited view exist.
        if (DestroyableSingleton<BuildManager>.instance != null && DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView != null)
        {
            DestroyableSingleton<BuildManager>.instance.CurrentEditedBuildView.StopEditing(false);
        }
        specialOfferWindow.ShowRandomPromotion();
    }

    public void ShowSpecialOfferWindow(PromotionData promotion)
    {
        specialOfferWindow.Show(promotion, false);
    }

    public void ShowConfirmationWindow(GUIBuildShopItem shopItem, Action onPurchaseCompleted = null)
    {
        if (shopItem.ShopItemData.ItemType == ShopItemType.ShopChestBundle)
            shopChestConfirmationWindow.Show(shopItem, onPurchaseCompleted);
        else
            shopConfirmationWindow.Show(shopItem, onPurchaseCompleted);
    }

    public void ShowMissingResourcesWindow(string title, string info, string newButtonText, Action callback = null)
    {
        missingResourcesWindow.Show(title, info, newButtonText, callback);
    }

    public void ShowMissingGoldWindow(int missingGold, Action callback)
    {
        missingGoldWindow.Show(missingGold, callback);
    }
}
