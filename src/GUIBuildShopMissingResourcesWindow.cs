/*
 * Payment popup telling the player a resource is short, with its title, body and button text bound
 * to the view through NotifyProperty. Show fills the texts, stores a one-shot callback, makes the
 * shopkeeper react when the shop is on screen and registers Esc to close the popup. Its button
 * clears all payment popups, brings up the shop's Resources tab and then runs the stored callback.
 */
using System;
using Core.Enums;
using UnityEngine;
using UnityEngine.UI;
using UIPro;

public class GUIBuildShopMissingResourcesWindow : GUIBasePopupWindow
{
    public ProImage gemProImage;
        
    private string titleText;
    private string infoText;
    private string buttonText;
    private Action onButtonClickedAction;

    private GUIBuildShopMenu shopMenu;

    public string TitleText
    {
        get
        {
            return titleText;
        }
        set
        {
            titleText = value;
            NotifyProperty("TitleText", TitleText);
        }
    }

    public string InfoText
    {
        get
        {
            return infoText;
        }
        set
        {
            infoText = value;
            NotifyProperty("InfoText", InfoText);
        }
    }

    public string ButtonText
    {
        get
        {
            return buttonText;
        }
        set
        {
            buttonText = value;
            NotifyProperty("ButtonText", ButtonText);
        }
    }

    public GUIBuildShopMenu ShopMenu
    {
        get
        {
            // Resolved from GUIBuild on first access and cached after that.
            return shopMenu ?? (shopMenu = Singleton<GUIBuild>.instance.Shop);
        }
    }

    public void Show(string title, string info, string newButtonText, Action callback)
    {
        base.Show();

        gemProImage.sprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("gemsTiny_Big");

        TitleText = title;
        InfoText = info;
        ButtonText = newButtonText;
        // Each Show overwrites the previous callback, so only the latest caller is notified.
        onButtonClickedAction = callback;

        if (ShopMenu.IsVisible)
        {
            ShopMenu.shopperController.OnMissingResources();
        }
        PersistentSingleton<InputManager>.instance.RegisterEscAction(Hide);
    }

    public void OnButtonClick()
    {
        PersistentSingleton<PopupManager>.instance.RemoveAllPaymentPopups();

        // Switches the tab in place when the shop is showing; otherwise it opens the shop with
        // TargetCategory parameters so that Show ends on Resources.
        if (Singleton<GUIBuild>.instance.Shop.IsVisible)
        {
            Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(ShopCategoryType.Resources);
        }
        else
        {
            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory) 
                { targetCategory = ShopCategoryType.Resources });
        }

        if (onButtonClickedAction != null)
        {
            onButtonClickedAction();
            // Clearing the callback after it runs means a second click still navigates but does
            // not fire the callback again.
            onButtonClickedAction = null;
        }
    }
}
