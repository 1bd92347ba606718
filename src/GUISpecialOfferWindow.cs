/*
 * Popup view model that presents a shop promotion in one of four layouts: all items, one category,
 * one item, or a bundle. Show(PromotionData) picks the layout from the promotion's target type;
 * each layout first calls the parameterless Show, which clears the previous layout, then turns on
 * its container, fills the bound properties and starts a countdown coroutine that hides the window
 * when time runs out. The shop's shopkeeper is borrowed on SilentShow and given back on
 * SilentHide, and a category transform is borrowed and given back through ClearWindow. Hide moves
 * the current promotion into lastShownPromotion so a later plain Show can present it again. For
 * bundle purchases, SplitChests turns a list of user snapshots into per-chest reward amounts and
 * fake responses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Enums;
using Core.InitData;
using Foundation;
using Foundation.Databinding;

public class GUISpecialOfferWindow : GUIBasePopupWindow
{
    public RectTransform contentContainer;
    public Transform categoryContainer;
    public Transform oneItemContainer;
    public Transform allItemsContainer;
    public Transform bundleItemsContainer;
    public Transform shopkeeperContainer;

    public List<Transform> particlesTransforms;

    [Header("ShopItemsPrefabsReferences")] public GameObject chestShopItemPrefab;
    public GameObject resourceShopItemPrefab;
    public GameObject cardShopItemPrefab;
    public GameObject otherShopItemPrefab;

    /// <summary>
    /// Applied to contentContainer.sizeDelta: the one-item size is used by the item, all-items and
    /// bundle layouts, the category size by the category layout.
    /// </summary>
    private Vector2 oneItemContentSize = new Vector2(1000, 1000);
    private Vector2 categoryContentSize = new Vector2(1500, 1024);

    /// <summary>
    /// The promotion on screen; Hide clears it, and RefreshTimeLeft waits until it is set.
    /// </summary>
    private PromotionData promotion;
    private PromotionData lastShownPromotion;
    /// <summary>
    /// A shop category transform moved into this window; its anchored position is kept in
    /// shopCategoryAnchoredPosition so ClearWindow can put it back.
    /// </summary>
    private Transform transferedCategory;
    private ShopCategoryType categoryType;
    private Vector2 shopCategoryAnchoredPosition;
    private GUIBuildShopItem shopItem;
    private DateTime promotionEndDate;
    private Transform shopKeeper;
    private GUIBuildShopCharacterController shopperController;
    private ShopItem bundleShopItem;

    /// <summary>
    /// Set when a bundle purchase starts and cleared in the success callback; OnChestStatusChanged
    /// only accepts statuses while it is set.
    /// </summary>
    private bool isGatheringChestStatuses = false;
    private List<ChestStatus> chestStatuses = new List<ChestStatus>();
    /// <summary>
    /// Built once; SplitChests returns early while it is non-null.
    /// </summary>
    private ChestParameters[] splitChests;

    public ObservableCollection<GUIBuildChestShopItem> chestsShopItemsObservable = new ObservableCollection<GUIBuildChestShopItem>();
    public ObservableCollection<GUIBuildCardShopItem> cardsShopItemsObservable = new ObservableCollection<GUIBuildCardShopItem>();
    public ObservableCollection<GUIBuildResourceShopItem> resourcesShopItemsObservable = new ObservableCollection<GUIBuildResourceShopItem>();
    public ObservableCollection<GUIBuildOtherShopItem> otherShopItemsObservable = new ObservableCollection<GUIBuildOtherShopItem>();

    /// <summary>
    /// The local user taken when a bundle purchase starts; SplitChests uses its gold, gems,
    /// experience and tickets as the baseline before the first chest.
    /// </summary>
    private User userBackup;
    private GUICardBase cardBase;

    /// <summary>
    /// Looked up among the children on first use and cached.
    /// </summary>
    public GUICardBase CardBase
    {
        get
        {
            if (cardBase == null)
            {
                cardBase = GetComponentInChildren<GUICardBase>();
            }
            return cardBase;
        }
    }

    private Sprite spriteIcon;
    /// <summary>
    /// Each of these setters notifies the bindings on every assignment, including when the value
    /// does not change.
    /// </summary>
    public Sprite SpriteIcon { get { return spriteIcon; } set { spriteIcon = value; NotifyProperty("SpriteIcon", SpriteIcon); } }

    private Sprite spriteIconLeft;
    public Sprite SpriteIconLeft { get { return spriteIconLeft; } set { spriteIconLeft = value; NotifyProperty("SpriteIconLeft", SpriteIconLeft); } }

    private Sprite spriteIconRight;
    public Sprite SpriteIconRight { get { return spriteIconRight; } set { spriteIconRight = value; NotifyProperty("SpriteIconRight", SpriteIconRight); } }

    private string infoText;
    public string InfoText { get { return infoText; } set { infoText = value; NotifyProperty("InfoText", InfoText); } }

    private string priceText;
    public string PriceText { get { return priceText; } set { priceText = value; NotifyProperty("PriceText", PriceText); } }

    private string oldPriceText;
    public string OldPriceText { get { return oldPriceText; } set { oldPriceText = value; NotifyProperty("OldPriceText", OldPriceText); } }

    private bool isCardVisible;
    public bool IsCardVisible { get { return isCardVisible; } set { isCardVisible = value; NotifyProperty("IsCardVisible", IsCardVisible); } }

    private bool isClockVisible;
    public bool IsClockVisible { get { return isClockVisible; } set { isClockVisible = value; NotifyProperty("IsClockVisible", IsClockVisible); } }

    private string timeLeftText;
    public string TimeLeftText { get { return timeLeftText; } set { timeLeftText = value; NotifyProperty("TimeLeftText", TimeLeftText); } }

    private string discountText;
    public string DiscountText { get { return discountText; } set { discountText = value; NotifyProperty("DiscountText", DiscountText); } }

    private string discountPercent;
    public string DiscountPercent { get { return discountPercent; } set { discountPercent = value; NotifyProperty("DiscountPercent", DiscountPercent); } }

    /// <summary>
    /// Trace from Hide: promotion is null and lastShownPromotion set, so Show(lastShownPromotion)
    /// runs; its layout method calls this Show again, and since promotion is now assigned the
    /// recursion stops there.
    /// </summary>
    public override void Show()
    {
        base.Show();
        ClearWindow();
        // Lets the next ClearWindow run; the field starts true only to skip the very first call.
        isCleared = false;
        if (promotion == null && lastShownPromotion != null)
        {
            Show(lastShownPromotion);
        }
    }
    public override void SilentShow()
    {
        base.SilentShow();

        PrepareShopper();
    }

    public override void SilentHide()
    {
        base.SilentHide();
        // Gives the shopkeeper back to the shop.
        DettachShopkeeperTransform();
    }

    /// <summary>
    /// Order matters: the layout is cleared and the category returned first, then the promotion is
    /// parked for a later Show, and after the base hide the Esc key goes back to GUIBuild's handler
    /// in place of the Hide registered by Show(PromotionData).
    /// </summary>
    public override void Hide()
    {
        bundleShopItem = null;
        ClearWindow();
        Singleton<GUIBuild>.instance.SetShopperCharacterActive(false);
        if (promotion != null)
        {
            lastShownPromotion = promotion;
            promotion = null;
        }
        base.Hide();
        PersistentSingleton<InputManager>.instance.RegisterEscAction(Singleton<GUIBuild>.instance.HandleEsc);
    }

    /// <summary>
    /// Needs promotion assigned when isTestPromotion is false, because the discount label reads
    /// promotion.discount; a discount of 0.25 gives "-25%".
    /// </summary>
    public void ShowOneItem(GUIBuildShopItem shopItem, DateTime time, bool isTestPromotion = false)
    {
        if (shopItem == null)
        {
            Debug.LogError("shopItem is null");
            return;
        }

        this.shopItem = shopItem;

        DiscountPercent = isTestPromotion ? "-23%" : string.Format("-{0}%", Mathf.RoundToInt(promotion.discount * 100));
        // For a test promotion the old price is made up as 30% above the price, for example 10
        // gives 13.
        OldPriceText = !isTestPromotion ? this.shopItem.OldPrice : Mathf.CeilToInt(this.shopItem.ShopItemData.priceData.price * 1.3f).ToString();

        // Called after the fields above are set but before the container is turned on, because
        // Show clears and deactivates every container.
        Show();

        contentContainer.sizeDelta = oneItemContentSize;
        oneItemContainer.gameObject.SetActive(true);
        promotionEndDate = time;
        StartCoroutine(RefreshTimeLeft());
       
        // Cards are drawn with the card view found among the children; other items show their
        // large icon.
        IsCardVisible = shopItem is GUIBuildCardShopItem;
        if (IsCardVisible)
        {
            var gameCard = PersistentSingleton<InitDataManager>.instance.FindGameCard(((ShopItemCard)shopItem.ShopItemData).codeName, true);
            CardBase.UpdateWithGameCard(gameCard, false, true);
        }
        else
        {
            SpriteIcon = shopItem.largeIcon;
        }

        // The shopkeeper controller is only set once SilentShow has attached it, so the speech
        // text is skipped when it is missing.
        if (shopperController)
        {
            shopperController.ShowText(string.Format(LocalizationService.Instance.Get("PROMOTION_ONE_ITEM_DISCOUNT"), shopItem.ItemName));
        }

        PriceText = shopItem.PriceText;
    }
    /// <summary>
    /// Stores the promotion first so the layout methods and the countdown can read its discount and
    /// time left.
    /// </summary>
    public void Show(PromotionData promotion, bool isTestPromotion = false)
    {
        this.promotion = promotion;

        IsClockVisible = promotion.IsTimeDependant;

        // Context promotions are not added to the shown-promotions list.
        if (promotion.promotionType != ShopPromotionType.Context)
        {
            PersistentSingleton<ShopManager>.instance.ShownPromototionsList.AddShownPromotion(promotion.promotionId);
        }

        switch (promotion.targetType)
        {
            case ShopPromotionTargetType.All:
                ShowAll(promotion.discount, promotion.EndDate, isTestPromotion);
                break;

            case ShopPromotionTargetType.Category:
                ShowCategory(promotion.GetTargetCategory(), promotion.EndDate, isTestPromotion);
                break;

            case ShopPromotionTargetType.Item:
                ShopItem item = promotion.GetTargetItem();
                // A missing target item shows no layout, but the Esc action is still registered
                // below.
                if (item == null)
                {
                    break;
                }

                if (item.ItemType == ShopItemType.Bundle)
                {
                    // A bundle's contents come from the init data by item id and are shown through
                    // ShowBundle rather than as one item.
                    var priceTempData = PersistentSingleton<InitDataManager>.instance.FindShopItemsPriceDataInBundle(item.itemId);
                    ShowBundle(item, new ShopItemsList(priceTempData), promotion.EndDate);
                }
                else
                {
                    ShowOneItem(Singleton<GUIBuild>.instance.Shop.GetGUIBuildShopItem(item), promotion.EndDate, isTestPromotion);
                }
                break;

            default:
                Debug.LogError("Unknown ShopPromotionTargetType: " + promotion.targetType);
                // Returns before registering the Esc action.
                return;
        }

        PersistentSingleton<InputManager>.instance.RegisterEscAction(Hide);
    }

    /// <summary>
    /// Moves the shop's category transform into this window, places it at the container origin and
    /// turns on its item outlines; ClearWindow undoes each step.
    /// </summary>
    public void ShowCategory(ShopCategoryType category, DateTime time, bool isTestPromotion = false)
    {
        Show();
        contentContainer.sizeDelta = categoryContentSize;
        categoryType = category;
        transferedCategory = Singleton<GUIBuild>.instance.Shop.GetCategoryTransform(category);
        transferedCategory.SetParent(categoryContainer);
        shopCategoryAnchoredPosition = transferedCategory.GetComponent<RectTransform>().anchoredPosition;
        transferedCategory.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transferedCategory.GetComponent<ShopCategoryViewModel>().SetCategoryItemsOutlinesActive(true);
        categoryContainer.gameObject.SetActive(true);
        transferedCategory.gameObject.SetActive(true);
        // The discount is printed as a percentage, for example 0.2 gives 20, and the category name
        // key is built from the upper-cased enum name, so Chests gives SHOP_CATEGORY_CHESTS.
        shopperController.ShowText(string.Format(LocalizationService.Instance.Get("PROMOTION_CATEGORY_DISCOUNT"), !isTestPromotion ? promotion.discount * 100 : 23,
       LocalizationService.Instance.Get("SHOP_CATEGORY_" + category.ToString().ToUpper())));


        promotionEndDate = time;
        StartCoroutine(RefreshTimeLeft());
    }

    public void ShowAll(float discount, DateTime time, bool isTestPromotion = false)
    {
        Show();
        contentContainer.sizeDelta = oneItemContentSize;
        allItemsContainer.gameObject.SetActive(true);
        promotionEndDate = time;
        StartCoroutine(RefreshTimeLeft());

        // The discount fraction times 100, so 0.25 gives "-25%".
        DiscountText = string.Format("-{0}%", discount * 100);

        shopperController.ShowText(string.Format(LocalizationService.Instance.Get("PROMOTION_ALL_ITEMS_DISCOUNT"), DiscountText));
    }

    /// <summary>
    /// Shows a bundle's price and sorts its contents into four bound collections, each cleared
    /// before it is filled.
    /// </summary>
    public void ShowBundle(ShopItem shopItem, ShopItemsList bundleShopItems, DateTime time, bool isTestPromotion = false)
    {
        bundleShopItem = shopItem;

        Show();
        contentContainer.sizeDelta = oneItemContentSize;
        bundleItemsContainer.gameObject.SetActive(true);
        promotionEndDate = time;
        StartCoroutine(RefreshTimeLeft());

        // Works the undiscounted price back from the price and its discount, rounds it up and
        // subtracts 0.01: a price of 7.49 at discount 0.5 gives 14.98, rounded up to 15, shown as
        // 14.99 followed by the currency code.
        OldPriceText = (Mathf.CeilToInt(shopItem.priceData.price / (1 - shopItem.priceData.discount)) - 0.01) + shopItem.DisplayCurrencyCode;
        PriceText = GUIBuildShopItem.GetPriceText(shopItem);

        shopperController.ShowText(LocalizationService.Instance.Get("PROMOTION_BUNDLE_DISCOUNT"));

        chestsShopItemsObservable.Clear();

        foreach (var chestShopItem in bundleShopItems.FindItemsByType(ShopItemType.Chest))
        {
            chestsShopItemsObservable.Add(new GUIBuildChestShopItem(chestShopItem as ShopItemChest, null, true));
        }

        resourcesShopItemsObservable.Clear();
        foreach (var resourceShopItem in bundleShopItems.FindItemsByType(ShopItemType.Resource))
        {
            // Ticket resources are left out here and added to the other-items list at the end.
            if (((ShopItemResource)resourceShopItem).currency != CurrencyType.Tickets)
            {
                resourcesShopItemsObservable.Add(new GUIBuildResourceShopItem(resourceShopItem as ShopItemResource, null, true));
            }
        }
        var cardsList = bundleShopItems.FindItemsByType(ShopItemType.Card);

        cardsShopItemsObservable.Clear();
        GameCard gameCard;
        foreach (var cardShopItem in cardsList)
        {
            gameCard = PersistentSingleton<InitDataManager>.instance.FindGameCard(((ShopItemCard)cardShopItem).codeName, true);
            // Cards whose game card cannot be found are logged and left out of the list.
            if (gameCard == null)
            {
                Debug.LogError("Could not find gameCard: " + ((ShopItemCard)cardShopItem).codeName);
                continue;
            }

            cardsShopItemsObservable.Add(new GUIBuildCardShopItem(cardShopItem as ShopItemCard, null, true));
        }

        // Goblins, PVP shields, auto respawns and ticket resources all go into this one list, in
        // that order.
        otherShopItemsObservable.Clear();
        foreach (var goblinShopItem in bundleShopItems.FindItemsByType(ShopItemType.Goblin))
        {
            otherShopItemsObservable.Add(new GUIBuildOtherShopItem(goblinShopItem, null, true));
        }
        foreach (var pvpShieldShopItem in bundleShopItems.FindItemsByType(ShopItemType.PVPShield))
        {
            otherShopItemsObservable.Add(new GUIBuildOtherShopItem(pvpShieldShopItem, null, true));
        }
        foreach (var respawnShopItem in bundleShopItems.FindItemsByType(ShopItemType.DragonAutoRespawn))
        {
            otherShopItemsObservable.Add(new GUIBuildOtherShopItem(respawnShopItem, null, true));
        }
        foreach (var respawnShopItem in bundleShopItems.FindItemsByType(ShopItemType.Resource))
        {
            if(((ShopItemResource)respawnShopItem).currency == CurrencyType.Tickets)
            {
                otherShopItemsObservable.Add(new GUIBuildOtherShopItem(respawnShopItem, null, true));
            }
        }
    }

    public void OnConfirmationClicked()
    {
        // Needs shopItem set by ShowOneItem; the item's own click handling runs the purchase and
        // gets Hide as its callback.
        shopItem.OnClick(Hide);
    }

    public void OnBundleConfirmationClicked()
    {
        if (bundleShopItem != null)
        {
            // Takes the user and opens the status-gathering window before the request, so statuses
            // that arrive during the purchase are kept.
            userBackup = User.LocalUser;
            isGatheringChestStatuses = true;
            PersistentSingleton<ShopManager>.instance.BuyItem(bundleShopItem, OnBuyBundleSucces, FloatingText.instance.ShowRequestFail);
        }
        else
        {
            Debug.LogError("BundleShopItem is null in SpeciaOfferWindow!");
        }
    }

    private void OnBuyBundleSucces()
    {
        isGatheringChestStatuses = false;
    }

    public void OnGoToShopClicked()
    {
        // Hides first so the shopkeeper and any borrowed category go back before the shop menu
        // opens on its Chests category.
        Hide();
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory) { targetCategory = ShopCategoryType.Chests }, false);
        AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.ClickPromotionAccept);
    }

    public void ShowRandomPromotion()
    {
        // With i fixed at 0, only the first branch runs.
        int i = 0;
        if (i == 0)
        {
            // Picks an index among all category names and casts it back to the enum.
            var randomCategory = UnityEngine.Random.Range(0, Enum.GetNames(typeof(ShopCategoryType)).Length);
            PromotionData prom = new PromotionData();
            prom.discount = 0.23f;
            // TimeSpan(0, 0, 40, 60) is 40 minutes plus 60 seconds, so the test promotion ends 41
            // minutes from now.
            prom.endDate = (TimeManager.CurrentUTCTime + new TimeSpan(0, 0, 40, 60)).ToString();
            prom.promotionType = ShopPromotionType.Calendar;
            prom.targetType = ShopPromotionTargetType.Category;
            prom.targets = new List<string>();
            prom.targets.Add(((ShopCategoryType)randomCategory).ToString());
            Show(prom);
        }
        else if (i == 1)
        {
            var randomItem = ((ShopCategoryViewModel)Singleton<GUIBuild>.instance.Shop.shopCategoriesContainer.MenuViewModels.Random().Value).GetRandomShopItem().ShopItemData.itemId;
            PromotionData prom = new PromotionData();
            prom.discount = 0.23f;
            prom.endDate = (TimeManager.CurrentUTCTime + new TimeSpan(0, 0, 40, 60)).ToString();
            prom.promotionType = ShopPromotionType.Calendar;
            prom.targetType = ShopPromotionTargetType.Item;
            prom.targets = new List<string>();
            prom.targets.Add(randomItem);
            Show(prom);
        }
        else if (i == 2)
        {
            var discount = UnityEngine.Random.Range(0.05f, 0.5f);
            Singleton<GUIBuild>.instance.paymentPopups.specialOfferWindow.ShowAll(discount, TimeManager.CurrentUTCTime + new TimeSpan(0, 0, 40, 60), true);
        }
    }

    /// <summary>
    /// Puts a baseline snapshot taken from userBackup in front of the gathered chest statuses, then
    /// makes one ChestParameters per status whose cards and amounts are the differences from the
    /// status before it. Index 0, the baseline, is then dropped. If a ticket-use response is
    /// waiting, it is handled and one fake response per chest is queued with that chest's amounts.
    /// Any exception is logged and the method ends.
    /// </summary>
    private void SplitChests()
    {
        try
        {
            // Nothing to split until statuses were gathered, and nothing more to do once they were
            // split.
            if (chestStatuses.Count <= 0) { return; }
            if (splitChests != null) { return; }

            // The baseline has empty card lists, so every card in the first chest status counts as
            // new.
            chestStatuses.Insert(0, new ChestStatus()
            {
                userCardExpChange = new ChestStatus.UserCardExpChangeStatus()
                {
                    codeNames = new List<string>(),
                    exps = new List<float>()
                },
                userGold = userBackup.Gold,
                userGems = userBackup.Gems,
                userExp = userBackup.Experience,
                userDailyRewardsTickets = userBackup.DailyRewardsTickets
            });

            // One entry per status, the baseline included, so index i lines up with
            // chestStatuses[i].
            splitChests = new ChestParameters[chestStatuses.Count];
            splitChests[0] = new ChestParameters();
            splitChests[0].Set(splitChests[0].ChestInitData, new List<ChestParameters.CardsToDisplayInfo>());


            for (int i = 1; i < splitChests.Length; i++)
            {
                splitChests[i] = new ChestParameters();
                splitChests[i].Set(splitChests[i].ChestInitData, new List<ChestParameters.CardsToDisplayInfo>());

                // prepare divided fake rgr's (cards, gems, gold)
                var previousCardsStatus = chestStatuses[i - 1].userCardExpChange;
                var currentCardsStatus = chestStatuses[i].userCardExpChange;
                if (previousCardsStatus == null || currentCardsStatus == null)
                {
                    if (previousCardsStatus == null && currentCardsStatus == null)
                    {
                        Debug.LogError("SplitChests - previousCardsStatus and currentCardsStatus are null! Probably chest have no cards!");
                    }
                    else
                    {
                        Debug.LogError("SplitChests - " + ((previousCardsStatus == null) ? "previousCardsStatus " : "currentCardsStatus ") + "is null! Probably chest have no cards!");
                    }

                    // A chest without card data added no cards, so it carries the previous
                    // snapshot forward and the next chest diffs against it.
                    currentCardsStatus = currentCardsStatus ?? previousCardsStatus;
                    chestStatuses[i].userCardExpChange = currentCardsStatus;
                }

                // A chest's new cards are the entries appended after the previous snapshot's
                // count: with 3 earlier names and 5 now, indices 3 and 4 belong to this chest.
                for (int j = previousCardsStatus.codeNames.Count; j < currentCardsStatus.codeNames.Count; j++)
                {
                    var gameCard = PersistentSingleton<InitDataManager>.instance.FindGameCard(currentCardsStatus.codeNames[j], true);

                    XpCardCostInitData xpCardCost = PersistentSingleton<InitDataManager>.instance.XpCardCosts.Find(x => x.rarity == gameCard.rarity);
                    // Experience is turned into whole burn units for the card's rarity, for
                    // example 250 at 100 per burn gives 2.
                    var expToBurn = (int)Mathf.Floor(currentCardsStatus.exps[j] / xpCardCost.xpForBurn);

                    splitChests[i].AddCardToDisplay(new ChestParameters.CardsToDisplayInfo(gameCard, expToBurn));
                }

                // A missing value counts as 0; with gold 100 in the baseline and chests at 150 and
                // 170, the chests show 50 and 20.
                int gold = chestStatuses[i].userGold.HasValue ? (int)chestStatuses[i].userGold.Value : 0;
                gold -= chestStatuses[i - 1].userGold.HasValue ? (int)chestStatuses[i - 1].userGold.Value : 0;

                int gems = chestStatuses[i].userGems.HasValue ? (int)chestStatuses[i].userGems.Value : 0;
                gems -= chestStatuses[i - 1].userGems.HasValue ? (int)chestStatuses[i - 1].userGems.Value : 0;

                int exp = chestStatuses[i].userExp.HasValue ? (int)chestStatuses[i].userExp.Value : 0;
                exp -= chestStatuses[i - 1].userExp.HasValue ? (int)chestStatuses[i - 1].userExp.Value : 0;

                int dailyTickets = chestStatuses[i].userDailyRewardsTickets.HasValue ? chestStatuses[i].userDailyRewardsTickets.Value : 0;

                splitChests[i].Set(splitChests[i].ChestInitData, splitChests[i].CardsToDisplay, gold, exp, gems);
            }


            var splitChestTemp = splitChests;

            // Copies entries 1 to count-1 one place down, leaving one entry per real chest.
            splitChests = new ChestParameters[chestStatuses.Count - 1];


            for (int i = 0; i < splitChests.Length; i++)
            {
                splitChests[i] = splitChestTemp[i + 1];
            }


            // Free-ticket use is looked up first, then paid-ticket use.
            var realRGR = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.UseFreeTickets, true);
            if (realRGR == null)
            {
                realRGR = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.UsePaidTickets, true);
            }
            if (realRGR != null)
            {
                PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.HandleRGR(realRGR);

                for (int i = 0; i < splitChests.Length; i++)
                {
                    List<GlobalResponseType> globalResponseTypes = new List<GlobalResponseType>();
                    List<int> values = new List<int>();

                    // Only positive amounts are added, so a chest that gained nothing gets a fake
                    // response with empty arrays.
                    if (splitChests[i].ExpAmountToDisplay > 0)
                    {
                        globalResponseTypes.Add(GlobalResponseType.UserExp);
                        values.Add(splitChests[i].ExpAmountToDisplay);
                    }
                    if (splitChests[i].GoldAmountToDisplay > 0)
                    {
                        globalResponseTypes.Add(GlobalResponseType.UserGold);
                        values.Add(splitChests[i].GoldAmountToDisplay);
                    }
                    if (splitChests[i].GemAmountToDisplay > 0)
                    {
                        globalResponseTypes.Add(GlobalResponseType.UserGems);
                        values.Add(splitChests[i].GemAmountToDisplay);
                    }

                    PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.AddFakeRGR(RequestType.FakeTicketChest, globalResponseTypes.ToArray(), values.ToArray());
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("SplitChests exception:\n" + e.Message);
        }
    }

    private bool isCleared = true;
    private void ClearWindow()
    {
        // After the first Show, isCleared is never set back to true, so later calls always run the
        // cleanup.
        if (isCleared) { return; }

        // Turns off the outlines, restores the saved anchored position and hands the category back
        // to the shop.
        if (transferedCategory != null)
        {
            transferedCategory.GetComponent<ShopCategoryViewModel>().SetCategoryItemsOutlinesActive(false);
            transferedCategory.GetComponent<RectTransform>().anchoredPosition = shopCategoryAnchoredPosition;
            Singleton<GUIBuild>.instance.Shop.ReturnCategoryToShop(transferedCategory);
            transferedCategory = null;
        }
        categoryContainer.gameObject.SetActive(false);
        oneItemContainer.gameObject.SetActive(false);
        allItemsContainer.gameObject.SetActive(false);
        bundleItemsContainer.gameObject.SetActive(false);
    }

    private void UpdateTimeLeft()
    {
        if (promotion == null) { return; }
        // Formats the time left with two units; once no time is left the window hides itself.
        if (promotion.TimeInSecondsLeft > 0)
        {
            if (promotion.TimeInSecondsLeft > 3600)
            {
                TimeLeftText = TimeFormatter.GetPrettyTimeFormat((int)promotion.TimeInSecondsLeft, 2);
            }
            else
            {
                TimeLeftText = TimeFormatter.GetPrettyTimeFormat((int)promotion.TimeInSecondsLeft, 2);
            }
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// Waits while no promotion is assigned, then refreshes the time-left text once a minute while
    /// more than an hour is left and once a second after that, until time runs out.
    /// </summary>
    private IEnumerator RefreshTimeLeft()
    {
        while (promotion == null)
        {
            yield return null;
        }

        // Promotions that do not depend on time never update the text or hide themselves here.
        if (!promotion.IsTimeDependant) { yield break; }

        while (promotion.TimeInSecondsLeft > 0)
        {
            UpdateTimeLeft();
            if (promotion.TimeInSecondsLeft > 3600)
            {
                yield return new WaitForSeconds(60);
            }
            else
            {
                yield return new WaitForSeconds(1);
            }
        }
        // One last update after time runs out, which hides the window.
        UpdateTimeLeft();
    }

    /// <summary>
    /// Takes the shopkeeper from the shop only when none is held, so repeated SilentShow calls do
    /// not take it again.
    /// </summary>
    private void AttachShopkeeperTransform()
    {
        if (shopKeeper == null)
        {
            shopKeeper = Singleton<GUIBuild>.instance.Shop.GetShopkeeperTransform();
            shopperController = Singleton<GUIBuild>.instance.Shop.shopperController;
            shopKeeper.SetParent(shopkeeperContainer);
        }
    }

    private void DettachShopkeeperTransform()
    {
        if (shopKeeper != null)
        {
            Singleton<GUIBuild>.instance.Shop.AttachShopkeeper(shopKeeper);
            // Cleared so the next attach takes the shopkeeper from the shop again.
            shopKeeper = null;
        }
    }

    private void PrepareShopper()
    {
        // Turns the character on, borrows it, then starts its animation; the controller is only
        // available after the attach.
        Singleton<GUIBuild>.instance.SetShopperCharacterActive(true);
        AttachShopkeeperTransform();
        shopperController.AnimationTrigger("Congratulations");
    }


    private void OnChestStatusChanged(List<ChestStatus> newChestStatuses)
    {
        // Updates outside a bundle purchase are ignored; inside one the whole list is replaced.
        if (!isGatheringChestStatuses) { return; }
        chestStatuses = newChestStatuses;
    }
}
