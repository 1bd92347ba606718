/*
 * Drives the shop screen's view model. It fills five category tabs from ShopManager's item list,
 * applies promotion discounts and unseen-item counters to the tab buttons, and handles the card
 * reroll. Awake subscribes to ShopManager's item, promotion and counter events, and OnDestroy
 * removes the same three handlers. Show selects Chests and runs Initialize, which either requests
 * the list or builds from the cached one. It then switches to a target tab if the window
 * parameters ask for one. The item and promotion events both end in InitShopCategories, which
 * clears and refills every tab, so repeated arrivals never stack items. Category slots in
 * MenuViewModels are fixed: 0 chests, 1 heroes, 2 resources, 3 cards, 4 other.
 */
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Core.InitData;
using GameSparks.Api.Requests;
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildShopMenu : GUIBuildViewModel
{
    #region Public
    /// <summary>
    /// Selects how Show treats ShopWindowModeParameters: TargetCategory makes it end on
    /// targetCategory instead of staying on Chests.
    /// </summary>
    public enum WindowMode
    {
        None,
        TargetCategory,
    }
    
    /// <summary>
    /// Reaches Show as windowModeParameters. targetCategory is set by object initializer after
    /// construction and is read only when handleMethod is TargetCategory.
    /// </summary>
    public class ShopWindowModeParameters : GUIViewModel.WindowModeParameters
    {
        public WindowMode handleMethod;
        public ShopCategoryType targetCategory;

        public ShopWindowModeParameters(WindowMode mode)
        {
            this.handleMethod = mode;
        }
    }

    [HideInInspector]
    public ShopCategoryType currentCategory;

    public GUIBuildShopCategories shopCategoriesContainer;
    public StatesGroupProButton tabsGroup;

    public Transform shopkeeperContainer;
    public List<GUIBuildShopTabButton> shopTabButtons;
    public GUIBuildShopCharacterController shopperController;

    /// <summary>
    /// Forces the next Initialize to rebuild even when the tabs are already built or a request is
    /// pending; it is cleared again when a list arrives.
    /// </summary>
    [HideInInspector]
    public bool isRefreshNeeded;
    private bool isInitialized = false;
    /// <summary>
    /// Keeps a second Initialize from sending another request while one is outstanding; it is reset
    /// together with isInitialized in OnShopItemsListReceived.
    /// </summary>
    private bool isInitializing = false;
    public bool IsInitialized
    {
        get
        {
            return isInitialized;
        }
    }

    public override void Show()
    {
        Singleton<GUIBuild>.instance.MainMenu.OnCloseChestsButtonClick();
        base.Show();
        // The back button appears only when the shop is not the parent controller's first window.
        this.IsBackButtonVisible = !this.ParentController.IsAtFirstWindow;
        Singleton<GUIBuild>.instance.SetShopperCharacterActive(true);

        // Chests is applied first as the default, so a TargetCategory request further down only
        // has to switch away from it.
        this.ShowCategoryTab(ShopCategoryType.Chests);

        // Runs on the first show or after isRefreshNeeded was set; Initialize repeats the same
        // guard for its other callers.
        if (!isInitialized || isRefreshNeeded)
        {
            Initialize();
        }

        ShopWindowModeParameters param = this.windowModeParameters as ShopWindowModeParameters;
        if (param != null && param.handleMethod == WindowMode.TargetCategory)
        {
            this.ShowCategoryTab(param.targetCategory);
        }

        shopperController.OnShopEntered();

        // The refresh timestamp and interval are re-read on every show, so they follow the latest
        // fetch and settings.
        lastReceivedShopItemsDateTime = PersistentSingleton<ShopManager>.instance.LastReceivedShopItemsDateTime;
        shopCardsRefreshTime = PersistentSingleton<InitDataManager>.instance.GameSettings.ShopCardsRefreshTime;

        AnalyticsManager.SendScreen(AnalyticsScreen.Shop, AnalyticsSource.Base);
    }

    /// <summary>
    /// Activating the object makes Unity run Awake if it has not run yet, so the ShopManager
    /// handlers are subscribed before Initialize may request the list; the object is deactivated
    /// again afterwards.
    /// </summary>
    public void Preinitialize()
    {
        this.gameObject.SetActive(true);
        Initialize();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Casting the category to int for the tab index relies on the tab buttons being ordered like
    /// ShopCategoryType.
    /// </summary>
    public void ShowCategoryTab(ShopCategoryType category)
    {
        this.ChangeCategory(category);
        tabsGroup.SelectButton((int)category);
    }

    /// <summary>
    /// When a non-empty list is cached, the tabs are built at once. Otherwise the reply is expected
    /// through the onShopItemsListReceived handler added in Awake, and isInitializing stays true
    /// until it arrives.
    /// </summary>
    public void Initialize()
    {
        if (!isRefreshNeeded)
        {
            if (isInitialized || isInitializing)
            {
                return;
            }
        }
        isInitializing = true;
        if (PersistentSingleton<ShopManager>.instance.shopItemsList == null ||
            PersistentSingleton<ShopManager>.instance.shopItemsList.IsEmpty())
        {
            PersistentSingleton<ShopManager>.instance.GetShopItemsList();
        }
        else
        {
            OnShopItemsListReceived(PersistentSingleton<ShopManager>.instance.shopItemsList, false);
        }
    }

    /// <summary>
    /// Finds the on-screen entry for a data item by matching itemId in the tab that
    /// InitShopCategories placed it in. First throws when nothing matches, so the tabs must already
    /// be built from a list that contains the item. Bundles have no tab and return null, and any
    /// type not handled here logs an error and returns null.
    /// </summary>
    public GUIBuildShopItem GetGUIBuildShopItem(ShopItem shopItem)
    {
        switch (shopItem.ItemType)
        {
            case ShopItemType.Chest: 
                ShopCategoryViewModel category = shopCategoriesContainer.MenuViewModels[0] as ShopCategoryViewModel;
                return (category as ShopChestsCategoryViewModel).chestsShopItemsObservable.First(i => i.ShopItemData.itemId == shopItem.itemId);
            case ShopItemType.Resource:
                // Ticket resources live in the Other tab, matching the split made in
                // InitShopCategories.
                if (((ShopItemResource)shopItem).currency == CurrencyType.Tickets)
                {
                    category = shopCategoriesContainer.MenuViewModels[4] as ShopCategoryViewModel;
                    return (category as ShopOtherCategoryViewModel).otherShopItemsObservable.First(i => i.ShopItemData.itemId == shopItem.itemId);
                }
                category = shopCategoriesContainer.MenuViewModels[2] as ShopCategoryViewModel;
                return (category as ShopResourcesCategoryViewModel).resourcesShopItemsObservable.First(i => i.ShopItemData.itemId == shopItem.itemId);
            case ShopItemType.Card:
                category = shopCategoriesContainer.MenuViewModels[3] as ShopCategoryViewModel;
                return (category as ShopCardsCategoryViewModel).cardsShopItemsObservable.First(i => i.ShopItemData.itemId == shopItem.itemId);
            case ShopItemType.Hero:
                category = shopCategoriesContainer.MenuViewModels[1] as ShopCategoryViewModel;
                return (category as ShopHeroesCategoryViewModel).heroCardsShopItemsObservable.First(i => i.ShopItemData.itemId == shopItem.itemId);
            case ShopItemType.PVPShield:
            case ShopItemType.Goblin:
            case ShopItemType.DragonAutoRespawn:
                category = shopCategoriesContainer.MenuViewModels[4] as ShopCategoryViewModel;
                return (category as ShopOtherCategoryViewModel).otherShopItemsObservable.First(i => i.ShopItemData.itemId == shopItem.itemId);
            case ShopItemType.Bundle:
                return null;
        }
        Debug.LogError("Unknown ShopItemType: " + shopItem.ItemType);
        return null;
    }

    public override void Hide()
    {
        base.Hide();
        Singleton<GUIBuild>.instance.SetShopperCharacterActive(false);

        PersistentSingleton<GlobalAudioContainer>.instance.PlayHideWindow();
    }

    /// <summary>
    /// Each click handler passes the index of the MenuViewModels slot that holds its category:
    /// chests 0, heroes 1, resources 2, cards 3, other 4.
    /// </summary>
    public void OnChestsCategoryClicked()
    {
        ChangeCategory(ShopCategoryType.Chests);
        tabsGroup.SelectButton(0);
    }

    public void OnResourcesCategoryClicked()
    {
        ChangeCategory(ShopCategoryType.Resources);
        tabsGroup.SelectButton(2);
    }

    public void OnCardsCategoryClicked()
    {
        ChangeCategory(ShopCategoryType.Cards);
        tabsGroup.SelectButton(3);
    }

    public void OnOtherCategoryClicked()
    {
        ChangeCategory(ShopCategoryType.Other);
        tabsGroup.SelectButton(4);
    }

    public void OnHeroesCategoryClicked()
    {
        ChangeCategory(ShopCategoryType.Heroes);
        tabsGroup.SelectButton(1);
    }

    public void OnReloadButtonClicked()
    {
        // The gem balance is checked locally before any server call. For example, with a reroll
        // cost of 50 and 30 gems, the missing-resources popup opens and no request is sent.
        if (User.LocalUser.Gems < PersistentSingleton<InitDataManager>.instance.GameSettings.cardsRerollCostInGems)
        {
            Singleton<GUIBuild>.instance.paymentPopups.ShowMissingResourcesWindow("NOT ENOUGH GEMS!", "You are out of resources. Visit shop to get some more!", "Go to shop", OnMissingResourcesCallback);
            return;
        }
        OnCardsRerollStart();
    }

    public Transform GetCategoryTransform(ShopCategoryType category)
    {
        // Indexes MenuViewModels by the enum value, so the slots must follow ShopCategoryType's
        // order.
        return shopCategoriesContainer.MenuViewModels[(int)category].transform;
    }

    /// <summary>
    /// Counterpart to GetCategoryTransform: a category view that was moved elsewhere is reparented
    /// under the container and hidden.
    /// </summary>
    public void ReturnCategoryToShop(Transform categoryTransform)
    {
        categoryTransform.SetParent(shopCategoriesContainer.transform);
        categoryTransform.gameObject.SetActive(false);
    }

    public Transform GetShopkeeperTransform()
    {
        // GetShopkeeperTransform and AttachShopkeeper let callers lend out the shopkeeper object;
        // attaching reparents it under shopkeeperContainer again.
        return shopkeeperContainer.GetComponentInChildren<GUIBuildShopCharacterController>().transform;
    }

    public void AttachShopkeeper(Transform shopkeeperTransform)
    {
        shopkeeperTransform.SetParent(shopkeeperContainer);
    }

    public void SetShopperDialogue(string dialogue)
    {
        // Looks up the controller under shopkeeperContainer on each call, so the shopkeeper must
        // be attached there at that moment.
        shopkeeperContainer.GetComponentInChildren<GUIBuildShopCharacterController>().ShopkeeperText = dialogue;
    }

    #endregion Public

    #region Private
    private DateTime nextCardsRefreshTime;
    private DateTime lastReceivedShopItemsDateTime;
    private TimeSpan shopCardsRefreshTime;
    private bool isWaitingForResponse;
    private bool isBackButtonVisible;
    private bool isReloadButtonVisible;
    private string reloadButtonText;

    private string cardsRefreshTimeText;

    /// <summary>
    /// Subscribing in Awake keeps the handlers live while the shop is hidden, so any list
    /// ShopManager reports rebuilds the tabs whether or not the shop is shown.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        PersistentSingleton<ShopManager>.instance.onShopItemsListReceived += OnShopItemsListReceived;
        PersistentSingleton<ShopManager>.instance.onUnseenShopItemsCountersChanged += OnUnseenShopItemsCountersChanged;
        PersistentSingleton<ShopManager>.instance.onPromotionsListReceived += OnPromotionsListReceived; 
    }

    private void OnPromotionsListReceived(PromotionsList obj)
    {
        // Before the shop's items have come, their arrival fills the tabs.
        if (PersistentSingleton<ShopManager>.instance.shopItemsList != null)
        {
            InitShopCategories(PersistentSingleton<ShopManager>.instance.shopItemsList);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The instance is checked for null before the three handlers from Awake are removed.
        if (PersistentSingleton<ShopManager>.instance != null)
        {
            PersistentSingleton<ShopManager>.instance.onShopItemsListReceived -= OnShopItemsListReceived;
            PersistentSingleton<ShopManager>.instance.onUnseenShopItemsCountersChanged -= OnUnseenShopItemsCountersChanged;
            PersistentSingleton<ShopManager>.instance.onPromotionsListReceived -= OnPromotionsListReceived; 
        }
    }

    /// <summary>
    /// Completion point for Initialize. It builds the tabs and then clears all three state flags,
    /// so later Shows skip Initialize until isRefreshNeeded is set again. The reload label is the
    /// gem cost followed by a TextMesh Pro sprite tag; a cost of 50 gives "50" with the premium
    /// currency icon after it.
    /// </summary>
    private void OnShopItemsListReceived(ShopItemsList shopItemsList, bool isAnyBetterPriceOrNewItemAvailable)
    {
        InitShopCategories(shopItemsList);
        isInitialized = true;
        isInitializing = false;
        isRefreshNeeded = false;
        ReloadButtonText = PersistentSingleton<InitDataManager>.instance.GameSettings.cardsRerollCostInGems + "<sprite name=premiumCurrencyIcon>";
        
    }

    /// <summary>
    /// Rebuilds every tab from scratch. Each observable collection is cleared before it is filled,
    /// so calling this again for a new list or a promotion update replaces items instead of
    /// appending them.
    /// </summary>
    private void InitShopCategories(ShopItemsList shopItemsList)
    {
        List<ShopItem> cardsShopItems;
        List<ShopItem> shopItems;
        ShopCategoryViewModel category;


        // Chests
        category = shopCategoriesContainer.MenuViewModels[0] as ShopCategoryViewModel;
        (category as ShopChestsCategoryViewModel).chestsShopItemsObservable.Clear();
        shopItems = shopItemsList.FindItemsByType(ShopItemType.Chest);
        foreach (ShopItem shopItem in shopItems)
        {
            (category as ShopChestsCategoryViewModel).chestsShopItemsObservable.Add(new GUIBuildChestShopItem(shopItem as ShopItemChest, category));
        }

        // Resources
        category = shopCategoriesContainer.MenuViewModels[2] as ShopCategoryViewModel;
        (category as ShopResourcesCategoryViewModel).resourcesShopItemsObservable.Clear();
        shopItems = shopItemsList.FindItemsByType(ShopItemType.Resource);
        foreach (ShopItem shopItem in shopItems)
        {
            // Ticket resources are skipped here and added to the Other tab further down.
            if (((ShopItemResource)shopItem).currency != CurrencyType.Tickets)
            {
                (category as ShopResourcesCategoryViewModel).resourcesShopItemsObservable.Add(new GUIBuildResourceShopItem(shopItem as ShopItemResource, category));
            }
        }

        // Cards
        cardsShopItems = shopItemsList.FindItemsByType(ShopItemType.Card);
        category = shopCategoriesContainer.MenuViewModels[3] as ShopCategoryViewModel;
        (category as ShopCardsCategoryViewModel).cardsShopItemsObservable.Clear();
        // Card items are split by their GameCard category: non-heroes go to the Cards tab here,
        // and heroes go to the Heroes tab in the next loop. A code name with no GameCard is left
        // out of both tabs and is logged once in each loop.
        foreach (ShopItem cardsShopItem in cardsShopItems)
        {
            GameCard gameCard  = PersistentSingleton<InitDataManager>.instance.FindGameCard(((ShopItemCard) cardsShopItem).codeName);
            if (gameCard == null)
            {
                Debug.LogError("Could not find gameCard: "+((ShopItemCard) cardsShopItem).codeName);
                continue;
            }


            if (PersistentSingleton<InitDataManager>.instance.FindGameCard(((ShopItemCard) cardsShopItem).codeName).category != 
                GameCard.GameCardCategory.Hero)
            {
                (category as ShopCardsCategoryViewModel).cardsShopItemsObservable.Add(
                new GUIBuildCardShopItem(cardsShopItem as ShopItemCard, category));
            }
        }

        // Heroes
        category = shopCategoriesContainer.MenuViewModels[1] as ShopCategoryViewModel;
        (category as ShopHeroesCategoryViewModel).heroCardsShopItemsObservable.Clear();
        foreach (ShopItem cardsShopItem in cardsShopItems)
        {
            GameCard gameCard  = PersistentSingleton<InitDataManager>.instance.FindGameCard(((ShopItemCard) cardsShopItem).codeName);
            if (gameCard == null)
            {
                Debug.LogError("Could not find gameCard: "+((ShopItemCard) cardsShopItem).codeName);
                continue;
            }
            if (PersistentSingleton<InitDataManager>.instance.FindGameCard(((ShopItemCard) cardsShopItem).codeName).category ==
                GameCard.GameCardCategory.Hero)
            {
                (category as ShopHeroesCategoryViewModel).heroCardsShopItemsObservable.Add(
                                new GUIBuildCardShopItem(cardsShopItem as ShopItemCard, category));
            }
        }

        // Other
        category = shopCategoriesContainer.MenuViewModels[4] as ShopCategoryViewModel;
        (category as ShopOtherCategoryViewModel).otherShopItemsObservable.Clear();
        {
            // The Other tab order is fixed: goblins, then PVP shields, then auto-respawns, then
            // ticket resources.
            foreach (ShopItem shopItem in shopItemsList.FindItemsByType(ShopItemType.Goblin))
            {
                (category as ShopOtherCategoryViewModel).otherShopItemsObservable.Add(new GUIBuildOtherShopItem(shopItem, category));
            }
        }
        {
            foreach (ShopItem shopItem in shopItemsList.FindItemsByType(ShopItemType.PVPShield))
            {
                (category as ShopOtherCategoryViewModel).otherShopItemsObservable.Add(new GUIBuildOtherShopItem(shopItem, category));
            }
        }
        {
            foreach (ShopItem shopItem in shopItemsList.FindItemsByType(ShopItemType.DragonAutoRespawn))
            {
                (category as ShopOtherCategoryViewModel).otherShopItemsObservable.Add(new GUIBuildOtherShopItem(shopItem, category));
            }
        }
        {
            foreach (ShopItem shopItem in shopItemsList.FindItemsByType(ShopItemType.Resource))
            {
                if (((ShopItemResource) shopItem).currency == CurrencyType.Tickets)
                {
                    (category as ShopOtherCategoryViewModel).otherShopItemsObservable.Add(new GUIBuildOtherShopItem(shopItem, category));
                }
            }
        }




        // Reads ShopManager.promotionsList without a null check, so it must be set before this
        // runs. Category promotions are collected whether or not they are active; activity is
        // checked per tab below.
        List<PromotionData> categoryPromotion = PersistentSingleton<ShopManager>.instance.promotionsList.promotions.FindAll(obj => obj.targetType == ShopPromotionTargetType.Category);
        PromotionData allCategoriesPromotion = null;
        // Only the first active store-wide promotion in the list is used.
        for (int i = 0; i < PersistentSingleton<ShopManager>.instance.promotionsList.promotions.Count; i++)
        {
            if (PersistentSingleton<ShopManager>.instance.promotionsList.promotions[i].targetType == ShopPromotionTargetType.All &&
                PersistentSingleton<ShopManager>.instance.promotionsList.promotions[i].IsPromotionActive)
            {
                allCategoriesPromotion = PersistentSingleton<ShopManager>.instance.promotionsList.promotions[i];
                break;
            }
        }
        // Every tab gets the store-wide discount, or 0 when there is none, which wipes discounts
        // left from an earlier build. Active category promotions then overwrite their own tab. For
        // example, an active store-wide 10 and an active Cards 25 leave Cards at 25 and every
        // other tab at 10.
        if (allCategoriesPromotion != null)
        {
            for (int i = 0; i < shopTabButtons.Count; i++)
            {
                shopTabButtons[i].UpdateDiscount(allCategoriesPromotion.discount);
            }
        }
        else
        {
            for (int i = 0; i < shopTabButtons.Count; i++)
            {
                shopTabButtons[i].UpdateDiscount(0f);
            }
        }

        foreach (PromotionData categoryPromotionData in categoryPromotion)
        {
            for (int i = 0; i < shopTabButtons.Count; i++)
            {
                if (categoryPromotionData.GetTargetCategory() == shopTabButtons[i].shopCategory && categoryPromotionData.IsPromotionActive)
                {
                    shopTabButtons[i].UpdateDiscount(categoryPromotionData.discount);
                }                
            }
        }
        // Counters are pushed to the tab buttons here as well as on the counters-changed event, so
        // a rebuild always shows the current counts.
        UpdateNewItemsCounters(PersistentSingleton<ShopManager>.instance.UnseenShopItemsCounters);
    }

    /// <summary>
    /// Callback for the missing-gems popup. It opens the Resources tab in place if the shop is
    /// showing; otherwise it navigates to the shop with TargetCategory parameters, so Show lands on
    /// Resources.
    /// </summary>
    private void OnMissingResourcesCallback()
    {
        if (Singleton<GUIBuild>.instance.Shop.IsVisible)
        {
            Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(ShopCategoryType.Resources);
        }
        else
        {
            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, new ShopWindowModeParameters(WindowMode.TargetCategory) {targetCategory = ShopCategoryType.Resources});
        }
    }

    private void OnCardsRerollStart()
    {
        isWaitingForResponse = true;
        // The throbber stays up until isWaitingForResponse drops, and both the success and fail
        // handlers clear it, so either outcome releases the throbber.
        LoadingThrobber.instance.WaitFor(() => !isWaitingForResponse, null, true);
        PersistentSingleton<BackendServices>.instance.RerollCards(OnCardsRerolledSuccess, OnCardsRerolledFail);
    }

    private void OnCardsRerolledSuccess()
    {
        isWaitingForResponse = false;
        // The refetched list reaches the tabs through the onShopItemsListReceived handler, which
        // rebuilds them.
        PersistentSingleton<ShopManager>.instance.GetShopItemsList();
        FloatingText.instance.Show("Cards reloaded", Color.green);
    }

    private void OnCardsRerolledFail()
    {
        isWaitingForResponse = false;
        FloatingText.instance.Show("Couldn'r reroll cards!", Color.red);
    }

    private void ChangeCategory(ShopCategoryType category)
    {
        // The reload button appears only on the Cards tab.
        this.IsReloadButtonVisible = category == ShopCategoryType.Cards;
        shopCategoriesContainer.GoToMenu(category);

        // Only when the tab had unseen items is its counter cleared and its current item prices
        // stored as last seen; currentCategory is updated after that.
        if (PersistentSingleton<ShopManager>.instance.UnseenShopItemsCounters.GetCounter(category) > 0)
        {
            PersistentSingleton<ShopManager>.instance.ClearUnseenItemsCounter(category);
            PersistentSingleton<ShopManager>.instance.ShopLastSeenItemsList.UpdateItems(category, shopCategoriesContainer.GetShopItemsPriceDatas(category));
        }
        currentCategory = category;
    }

    private void OnUnseenShopItemsCountersChanged(UnseenShopItemsCounters counters)
    {
        UpdateNewItemsCounters(counters);
    }

    private void UpdateNewItemsCounters(UnseenShopItemsCounters counters)
    {
        // Each button looks up the count for its own shopCategory, so the order of shopTabButtons
        // does not matter here.
        for (int i = 0; i < shopTabButtons.Count; i++)
        {
            shopTabButtons[i].UpdateCounter(counters.GetCounter(shopTabButtons[i].shopCategory));
        }
    }

    public bool IsBackButtonVisible
    {
        get
        {
            return isBackButtonVisible;
        }
        set
        {
            // Unlike the setters below, which notify on every assignment, this one skips
            // notification when the value is unchanged.
            if (value == isBackButtonVisible)
                return;
            isBackButtonVisible = value;
            NotifyProperty("IsBackButtonVisible", IsBackButtonVisible);
        }
    }

    public bool IsReloadButtonVisible
    {
        get
        {
            return isReloadButtonVisible;
        }
        set
        {
            isReloadButtonVisible = value;
            NotifyProperty("IsReloadButtonVisible", IsReloadButtonVisible);
        }
    }

    public string ReloadButtonText
    {
        get
        {
            return reloadButtonText;
        }
        set
        {
            reloadButtonText = value;
            NotifyProperty("ReloadButtonText", ReloadButtonText);
        }
    }

    public string CardsRefreshTimeText
    {
        get
        {
            return cardsRefreshTimeText;
        }
        set
        {
            cardsRefreshTimeText = value;
            NotifyProperty("CardsRefreshTimeText", CardsRefreshTimeText);
        }
    }

    #endregion Private
}
