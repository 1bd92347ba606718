/*
 * Keeps the client's copy of shop prices and time-limited offers in step with the backend. Price
 * lists fetched through BackendServices end in GetShopItemsListCallback, which rebuilds the id
 * dictionary and ShopItemsList, reloads the last-seen record from PlayerPrefs, recomputes the
 * unseen counters and raises onShopItemsListReceived. Promotion lists end in
 * GetPromotionsListCallback, which sorts them by descending priority. A purchase starts in
 * OnShopItemConfirmationClicked: it checks funds, shows a throbber tied to isWaitingForResponse
 * and calls BuyItem, whose success reaches OnShopItemBought. CheckPromotion runs on base entry,
 * level-up and purchase, and starts or shows at most one offer per call.
 */
using Core;
using Core.Enums;
using ZenleRix;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ShopManager : PersistentSingleton<ShopManager>
{
    public ShopData shopData;
    /// <summary>
    /// Keyed by item id and replaced with a new dictionary on each price list, so lookups only ever
    /// see the latest list; NonSerialized keeps Unity from serializing it.
    /// </summary>
    [NonSerialized] public Dictionary<string, ShopItemPriceData> shopItemsPriceDict = new Dictionary<string, ShopItemPriceData>();
    /// <summary>
    /// Built from null so CheckPromotion and the other readers have an object before the first
    /// fetch; GetPromotionsListCallback replaces it with a sorted list.
    /// </summary>
    public PromotionsList promotionsList = new PromotionsList(null);
    /// <summary>
    /// Null until the first price list arrives; UpdateShopItemsWithPromotion and
    /// IsBetterPromotionActive test for that.
    /// </summary>
    public ShopItemsList shopItemsList;

    /// <summary>
    /// GetShopItemsListCallback always passes true as the bool.
    /// </summary>
    public Action<ShopItemsList, bool> onShopItemsListReceived;
    public Action<PromotionsList> onPromotionsListReceived;
    public Action<ShopItem> onShopItemBought;
    public Action<PromotionData> onPromotionUsed;
    /// <summary>
    /// Raised by CheckForNewPromotions once for each promotion id missing from the ids stored by
    /// the previous fetch.
    /// </summary>
    public event Action<PromotionData> onNewPromotionReceived;
    public Action<UnseenShopItemsCounters> onUnseenShopItemsCountersChanged;
    /// <summary>
    /// Receives true once the backend accepts StartPromotion and false when the request fails.
    /// </summary>
    public event Action<bool> onStartPromotionResponseReceived;

    public UnseenShopItemsCounters UnseenShopItemsCounters => unseenShopItemsCounters;
    public ShopLastSeenItemsList ShopLastSeenItemsList => shopLastSeenItemsList;
    public bool IsWaitingForResponse => isWaitingForResponse;
    public ShownPromotionsList ShownPromototionsList => shownPromotionsList;
    public bool IsWaitingForStartPromotionResponse => isWaitingForStartPromotionResponse;
    public DateTime LastReceivedShopItemsDateTime => lastReceivedShopItemsDateTime;

    /// <summary>
    /// Created in Awake; the null checks in the counter methods only matter for calls made before
    /// Awake.
    /// </summary>
    private UnseenShopItemsCounters unseenShopItemsCounters;
    /// <summary>
    /// Recreated on every price list, from PlayerPrefs when stored; it stays null until the first
    /// list, so SaveLastSeenItemsList needs a list to have arrived first.
    /// </summary>
    private ShopLastSeenItemsList shopLastSeenItemsList;
    /// <summary>
    /// Loaded after login by GetShowPromotionsList; CheckPromotion reads it to skip FirstTime,
    /// OneTime, Calendar and Rotation offers already recorded here.
    /// </summary>
    private ShownPromotionsList shownPromotionsList;
    /// <summary>
    /// Shared by the purchase and promotion flows: LoadingThrobber polls it and stops waiting once
    /// it is false. It is cleared on purchase failure, in OnPurchaseSuccess, in OnUserCardExpChange
    /// and in CheckPromotion's start callback.
    /// </summary>
    private bool isWaitingForResponse;
    /// <summary>
    /// Created for a chest purchase, filled by OnUserCardExpChange with the cards the purchase
    /// grants, then handed to chestGroup by WaitFrameToOpenChest.
    /// </summary>
    private ChestParameters chestParameters;
    private bool isWaitingForStartPromotionResponse = false;
    /// <summary>
    /// Stays at DateTime.MinValue until the first list arrives, so it compares as older than any
    /// real receive time.
    /// </summary>
    private DateTime lastReceivedShopItemsDateTime = DateTime.MinValue;

    /// <summary>
    /// On backend success, the returned date string is stored as the promotion's pendingStartDate
    /// and the promoted items are repriced locally. Listeners and onSuccess then run, and a fresh
    /// price list is requested so server prices replace the local ones. The waiting flag is cleared
    /// in both branches before any listener runs.
    /// </summary>
    public void StartPromotion(string promotionId, Action onSuccess = null)
    {
        isWaitingForStartPromotionResponse = true;
        PersistentSingleton<BackendServices>.instance.StartPromotion(promotionId,
            (string dateTime) =>
            {
                isWaitingForStartPromotionResponse = false;
                PromotionData promotionData = promotionsList.FindPromotionById(promotionId);
                // The start date is written before repricing and before any listener runs, so all
                // of them see the updated promotion.
                promotionData.pendingStartDate = dateTime;
                UpdateShopItemsWithPromotion(promotionData);

                onPromotionsListReceived?.Invoke(promotionsList);
                // onSuccess runs after onPromotionsListReceived, so a caller such as
                // CheckPromotion opens its offer window only after list listeners have been
                // updated.
                onSuccess?.Invoke();
                onStartPromotionResponseReceived?.Invoke(true);
                // The refetch rebuilds shopItemsList from the backend, which replaces the prices
                // set by the local repricing above.
                GetShopItemsList();

                AnalyticsManager.SendPromotionState(promotionData, AnalyticsActionState.Started);
            },
            () =>
            {
                isWaitingForStartPromotionResponse = false;
                FloatingText.instance.ShowRequestFail();
                onStartPromotionResponseReceived?.Invoke(false);
            });
    }

    /// <summary>
    /// The optional callback runs after GetShopItemsListCallback has rebuilt all shop state, so it
    /// can read shopItemsList and shopItemsPriceDict. Only a success handler is passed to the
    /// backend.
    /// </summary>
    public void GetShopItemsList(Action callback = null)
    {
        PersistentSingleton<BackendServices>.instance.GetShopItemsList
        (
            (List<ShopItemPriceData> shopItemPriceDataList) =>
            {
                GetShopItemsListCallback(shopItemPriceDataList);
                callback?.Invoke();
            }
        );
    }

    /// <summary>
    /// Returns null and logs an error when the id is absent, for example before the first list or
    /// for an id that is not in the latest list; callers must handle null.
    /// </summary>
    public ShopItemPriceData GetShopItemPriceData(string itemId)
    {
        ShopItemPriceData itemPriceData = null;

        if (!shopItemsPriceDict.TryGetValue(itemId, out itemPriceData))
        {
            Debug.LogError("Unable to find item of id: " + itemId);
        }

        return itemPriceData;
    }

    /// <summary>
    /// Real-money items go through PurchaseManager with a ShopTransaction carrying the platform
    /// product id and the item's promotion id; all other currencies are bought through the backend.
    /// In both routes the success wrapper calls onShopItemBought first, which Awake wires to
    /// OnShopItemBought, and the caller's successCallback after it. failCallback is passed through
    /// untouched.
    /// </summary>
    public void BuyItem(ShopItem item, Action successCallback, Action failCallback)
    {
        if (item.priceData.priceCurrency == CurrencyType.RealMoney)
        {
            ShopTransaction shopTransaction = new ShopTransaction()
            {
                itemId = item.itemId,
                productId = PersistentSingleton<PurchaseManager>.instance.CurrentPlatform.GetItemProductId(item.itemId),
                promotionId = item.priceData.promotionId,
                status = ShopTransactionStatus.Started
            };

            PersistentSingleton<PurchaseManager>.instance.PurchaseProduct(shopTransaction,
            delegate ()
            {
                if (onShopItemBought != null)
                {
                    onShopItemBought(item);
                }
                if (successCallback != null)
                {
                    successCallback();
                }
            }, failCallback);
            // Sent as soon as the purchase request is made, not when it completes; the first
            // argument is the literal text "null".
            AnalyticsManager.SendTransactionState("null", shopTransaction.productId, ShopTransactionStatus.Started);
        }
        else
        {
            PersistentSingleton<BackendServices>.instance.BuyShopItem(item.itemId,
            delegate ()
            {
                if (onShopItemBought != null)
                {
                    onShopItemBought(item);
                }
                if (successCallback != null)
                {
                    successCallback();
                }
            }, failCallback);

            // These checkpoints are sent right after the request is made, outside the callbacks,
            // so they do not depend on its outcome; a gem purchase sends both.
            AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.BuyInShop);
            if (item.priceData.priceCurrency == CurrencyType.Gems)
            {
                AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.BuyForGems);
            }
        }
    }

    /// <summary>
    /// Does nothing but log until the tutorial is finished, and schedules no retry; a later call,
    /// such as from OnLoginSuccess, is needed.
    /// </summary>
    public void GetPromotionsList()
    {
        if (User.LocalUser.TutorialFinished)
        {
            PersistentSingleton<BackendServices>.instance.GetPromotionsList(GetPromotionsListCallback);
        }
        else
        {
            Debug.Log($"Blockend getting promotion list till end of tutorial");
        }
    }

    /// <summary>
    /// Acts only on a promotion still in the list, so a second end notice for the same promotion
    /// removes nothing and fetches nothing.
    /// </summary>
    public void OnPromotionEnded(PromotionData promotion)
    {
        if (promotionsList.Contains(promotion))
        {
            promotionsList.RemovePromotion(promotion);
            GetShopItemsList();
        }
    }

    public void SaveLastSeenItemsList()
    {
        shopLastSeenItemsList.SaveLastSeenItemsList();
    }

    /// <summary>
    /// Counters compare the new items with the last-seen record; listeners are notified even when
    /// the counters object is null, and then receive null.
    /// </summary>
    public void CalculateUnseenItemsCounters(List<ShopItemPriceData> newShopItems)
    {
        if (unseenShopItemsCounters != null)
        {
            unseenShopItemsCounters.CalculatedCounters(newShopItems, shopLastSeenItemsList);
        }

        onUnseenShopItemsCountersChanged?.Invoke(unseenShopItemsCounters);
    }

    public void ClearUnseenItemsCounter(ShopCategoryType category)
    {
        if (unseenShopItemsCounters != null)
        {
            unseenShopItemsCounters.ClearCounter(category);
        }

        onUnseenShopItemsCountersChanged?.Invoke(unseenShopItemsCounters);
    }

    /// <summary>
    /// Entry point for the shop's confirm button. Too little gold opens a popup for the shortfall
    /// whose retry re-enters this method with the same arguments. Too few gems open a popup that
    /// leads to the Resources shop tab. Otherwise it raises the waiting flag, shows the throbber
    /// until the flag clears and buys the item, with follow-up work that depends on the item type.
    /// </summary>
    public void OnShopItemConfirmationClicked(GUIBuildShopItem shopItem, GUIViewModel parentWindow, Action onPurchaseCompleted)
    {
        ShopItem itemData = shopItem.ShopItemData;
        // Gold is checked against the price cast to int, while gems are checked against the raw
        // price.
        if (itemData.priceData.priceCurrency == CurrencyType.Gold && User.LocalUser.Gold < (int)itemData.priceData.price)
        {
            // Example: price 150 and 120 gold give a shortfall of 30; the popup's callback runs
            // this whole check again.
            Singleton<GUIBuild>.instance.paymentPopups.ShowMissingGoldWindow((int)itemData.priceData.price - User.LocalUser.Gold, () => OnShopItemConfirmationClicked(shopItem, parentWindow, onPurchaseCompleted));
            return;
        }
        else if (itemData.priceData.priceCurrency == CurrencyType.Gems && User.LocalUser.Gems < itemData.priceData.price)
        {
            Singleton<GUIBuild>.instance.paymentPopups.ShowMissingResourcesWindow(
                "NOT ENOUGH GEMS!",
                "You are out of resources. Visit shop to get some more!",
                "Go to shop",
                OnMissingResourcesCallback);
            return;
        }

        //show waiting for BE response popup
        isWaitingForResponse = true;

        // The exp handler is subscribed before the request goes out, so every card exp change the
        // chest grants is collected into chestParameters; WaitFrameToOpenChest unsubscribes it one
        // frame after success.
        if (itemData.ItemType == ShopItemType.Chest)
        {
            chestParameters = new ChestParameters();
            GUIBuildChestShopItem chestShopItem = (GUIBuildChestShopItem)shopItem;
            chestParameters.Set(chestShopItem.ChestData, new List<ChestParameters.CardsToDisplayInfo>());
            GlobalResponse.onUserCardExpChange += OnUserCardExpChange;
        }


        LoadingThrobber.instance.WaitFor(() => !isWaitingForResponse, deactivateTime: true);

        PersistentSingleton<ShopManager>.instance.BuyItem(itemData,
        () =>
        {

            //generic things done on success purchase, eg. inform player
            if (itemData.ItemType == ShopItemType.Card)
            {
                // For cards, the success popup and window hiding wait until WaitForCard_Coroutine
                // has let the card's assets load.
                StartCoroutine(WaitForCard_Coroutine(((ShopItemCard)itemData).codeName,
                () =>
                {
                    OnPurchaseSuccess(parentWindow, shopItem);
                }));
            }
            else if (itemData.ItemType == ShopItemType.Chest)
            {
                // Starts a high-priority download of the chest skin while WaitFrameToOpenChest
                // builds the chest view on the next frame; the skin name comes from the chest data
                // set above.
                AssetPool.Preload<GameObject>(new AssetKey[] { new AssetKey(chestParameters.ChestInitData.chestSkinName, AssetType.SkinPrefab) }, null, BundlePreloadType.DownloadAndPreload, BundleDownloadPriority.High);
                StartCoroutine(WaitFrameToOpenChest(parentWindow));
            }
            else if (itemData.ItemType == ShopItemType.Goblin)
            {
                // Uses the first entry of UserChestWorkers as the source of the skin to preload.
                Core.InitData.ChestWorkerInitData goblinInitData = PersistentSingleton<Core.InitData.InitDataManager>.instance.UserChestWorkers[0];
                AssetPool.Preload<GameObject>(new AssetKey[] { new AssetKey(goblinInitData.workerSkinName, AssetType.SkinPrefab) }, null, BundlePreloadType.DownloadAndPreload, BundleDownloadPriority.High);
                OnPurchaseSuccess(parentWindow, shopItem);
            }
            else
            {
                OnPurchaseSuccess(parentWindow, shopItem);
            }

            // Runs as soon as the type-specific work has been started, so for cards and chests it
            // fires before their coroutines finish.
            CallOnPurchaseCompletedCallback(onPurchaseCompleted);

        },
        () =>
        {
            FloatingText.instance.Show("Purchase failed!", Color.red);
            // Clearing the flag lets the throbber hide; the completion callback also runs on
            // failure.
            isWaitingForResponse = false;
            CallOnPurchaseCompletedCallback(onPurchaseCompleted);
        });
    }
    /// <summary>
    /// Wires the internal purchase handler and creates the counters once per instance; OnDestroy
    /// removes the handler.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        onShopItemBought += OnShopItemBought;
        unseenShopItemsCounters = new UnseenShopItemsCounters();
    }

    /// <summary>
    /// Removes every handler added in Awake and Start. The truth tests on the singleton instances
    /// skip any that are null or already destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        onShopItemBought -= OnShopItemBought;
        if (PersistentSingleton<GameStateManager>.instance)
        {
            PersistentSingleton<GameStateManager>.instance.onStateChanged -= OnStateChanged;
        }
        if (PersistentSingleton<BackendServices>.instance)
        {
            PersistentSingleton<BackendServices>.instance.onLoginSuccess -= OnLoginSuccess;
        }
        GlobalResponse.onUserLevelChange -= OnPlayerLeveledUp;
        GlobalResponse.onUserCardRarityChange -= OnCardEvolved;
    }

    /// <summary>
    /// Promotions and the shown list are loaded right away if the user is logged in; otherwise
    /// OnLoginSuccess loads them after login.
    /// </summary>
    void Start()
    {
        if (PersistentSingleton<GameStateManager>.instance)
        {
            PersistentSingleton<GameStateManager>.instance.onStateChanged += OnStateChanged;
        }
        if (PersistentSingleton<BackendServices>.instance.IsLoggedIn)
        {
            GetPromotionsList();
            GetShowPromotionsList();
        }
        else
        {
            PersistentSingleton<BackendServices>.instance.onLoginSuccess += OnLoginSuccess;
        }
        GlobalResponse.onUserLevelChange += OnPlayerLeveledUp;
        GlobalResponse.onUserCardRarityChange += OnCardEvolved;
    }

    /// <summary>
    /// Reacts only on entering gameplay in build mode. The context is AfterBattle when the previous
    /// game was PvP and MainMenu otherwise, including when there was no previous game.
    /// </summary>
    private void OnStateChanged(GameStateType gameStateType)
    {
        if (gameStateType == GameStateType.PlayingGameplay)
        {
            if (DestroyableSingleton<GameplayManager>.instance.GameSetup.isBuildMode)
            {
                if (PersistentSingleton<GameManager>.instance.PreviousGameSetup != null && PersistentSingleton<GameManager>.instance.PreviousGameSetup.IsPvpGameSetup)
                {
                    CheckPromotion(ShopPromotionContextType.AfterBattle);
                }
                else
                {
                    CheckPromotion(ShopPromotionContextType.MainMenu);
                }
            }
        }
    }

    private void OnCardEvolved(string cardCodeName, Rarity rarity)
    {
        // Prices are refetched only when the card whose rarity changed is a hero.
        GameCard gameCard = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindGameCard(cardCodeName);
        if (gameCard.category == CardCategory.Hero)
        {
            GetShopItemsList();
        }
    }

    private void OnPlayerLeveledUp(int newLevel, int oldLevel)
    {
        CheckPromotion(ShopPromotionContextType.AfterPlayerLeveledUp);
    }

    /// <summary>
    /// Chooses at most one promotion per call and returns at once if there is no list or
    /// multiplayer is unavailable. Promotions are walked in list order, which is highest priority
    /// first after GetPromotionsListCallback. The first one that matches the context, is not
    /// outdone by a larger discount and is available for its type is either started on the backend
    /// or shown directly.
    /// </summary>
    private void CheckPromotion(ShopPromotionContextType contextType)
    {
        if (promotionsList == null || !User.LocalUser.IsMultiplayerAvailable())
        {
            return;
        }

        // After a non-PvP game against a campaign whose stage equals the campaignIdFinishedForPVP
        // setting, no offer is shown.
        if (PersistentSingleton<GameManager>.instance.PreviousGameSetup != null && !PersistentSingleton<GameManager>.instance.PreviousGameSetup.IsPvpGameSetup)
        {
            if (!string.IsNullOrEmpty(PersistentSingleton<GameManager>.instance.PreviousGameSetup.VictimEnemyOrCampaignId) &&
                PersistentSingleton<Core.InitData.InitDataManager>.instance.FindCampaign(PersistentSingleton<GameManager>.instance.PreviousGameSetup.VictimEnemyOrCampaignId).stage ==
                PersistentSingleton<Core.InitData.InitDataManager>.instance.GameSettings.campaignIdFinishedForPVP)
            {
                return;
            }
        }

        // Each flag is true when some promotion of that type is already active, and it blocks
        // offering a second one of the same type; Calendar and Rotation share one flag.
        bool isPromotionOnContextActive = promotionsList.promotionsByType.ContainsKey(ShopPromotionType.Context) &&
                                        promotionsList.promotionsByType[ShopPromotionType.Context].Find(promotion => promotion.IsPromotionActive) != null;
        bool isPromotionFirstTimeActive = promotionsList.promotionsByType.ContainsKey(ShopPromotionType.FirstTime) &&
                                        promotionsList.promotionsByType[ShopPromotionType.FirstTime].Find(promotion => promotion.IsPromotionActive) != null;
        bool isPromotionOneTimeActive = promotionsList.promotionsByType.ContainsKey(ShopPromotionType.OneTime) &&
                                        promotionsList.promotionsByType[ShopPromotionType.OneTime].Find(promotion => promotion.IsPromotionActive) != null;
        bool isCalendarOrRotationActive = (promotionsList.promotionsByType.ContainsKey(ShopPromotionType.Calendar) || promotionsList.promotionsByType.ContainsKey(ShopPromotionType.Rotation)) &&
                                        (promotionsList.promotionsByType[ShopPromotionType.Calendar].Find(promotion => promotion.IsPromotionActive) != null ||
                                        promotionsList.promotionsByType[ShopPromotionType.Rotation].Find(promotion => promotion.IsPromotionActive) != null);

        foreach (PromotionData promotion in promotionsList.promotions)
        {
            if (promotion.contextType == contextType && !IsBetterPromotionActive(promotion))
            {
                // Context offers depend on their trigger condition checked against the local user,
                // while the other types instead require that their id is not yet in
                // shownPromotionsList.
                bool isPromotionAvailableOnContext = promotion.promotionType == ShopPromotionType.Context &&
                                                    !isPromotionOnContextActive &&
                                                    !promotion.IsPromotionActive &&
                                                    promotion.CheckContextPromotionAvailability(promotion.triggerCondition, User.LocalUser);
                bool isPromotionFirstTimeAvailable = promotion.promotionType == ShopPromotionType.FirstTime &&
                                                    !shownPromotionsList.Contains(promotion.promotionId) &&
                                                    !promotion.IsPromotionActive &&
                                                    !isPromotionFirstTimeActive;
                bool isPromotionOneTimeAvailable = promotion.promotionType == ShopPromotionType.OneTime &&
                                                   !shownPromotionsList.Contains(promotion.promotionId) &&
                                                   !promotion.IsPromotionActive &&
                                                   !isPromotionOneTimeActive;
                bool isPromotionCalendarOrRotationAvailable = (promotion.promotionType == ShopPromotionType.Calendar || promotion.promotionType == ShopPromotionType.Rotation) &&
                                                              !shownPromotionsList.Contains(promotion.promotionId) &&
                                                              !promotion.IsPromotionActive &&
                                                              !isCalendarOrRotationActive;

                // These types must be started on the backend before their window opens; the
                // throbber waits until the start callback clears the flag and opens the offer
                // window.
                if (isPromotionAvailableOnContext || isPromotionFirstTimeAvailable || isPromotionOneTimeAvailable)
                {
                    //show waiting for BE response popup
                    isWaitingForResponse = true;

                    LoadingThrobber.instance.WaitFor(() => !isWaitingForResponse, deactivateTime: true);

                    StartPromotion(promotion.promotionId, () =>
                    {
                        isWaitingForResponse = false;
                        Singleton<GUIBuild>.instance.paymentPopups.ShowSpecialOfferWindow(promotion);
                    });
                    // Returning here keeps a single call from starting or showing more than one
                    // offer.
                    return;
                }
                else if (isPromotionCalendarOrRotationAvailable)
                {
                    // Calendar and Rotation offers open their window without a start request.
                    Singleton<GUIBuild>.instance.paymentPopups.ShowSpecialOfferWindow(promotion);
                    return;
                }
            }
        }
    }

    private void GetShopItemsListCallback(List<ShopItemPriceData> list)
    {
        // A null list is treated as empty, so the dictionary, item list and counters are still
        // rebuilt consistently.
        if (list == null)
        {
            Debug.LogError("Null price data list");
            list = new List<ShopItemPriceData>();
        }

        shopItemsPriceDict = new Dictionary<string, ShopItemPriceData>();
        foreach (ShopItemPriceData shopItem in list)
        {
            // The indexer overwrites, so when an id appears twice the later entry wins; for items
            // A, B, A the dictionary holds the second A.
            shopItemsPriceDict[shopItem.itemId] = shopItem;
        }

        shopItemsList = new ShopItemsList(list);
        bool isDataFromBackend = true;

        // Starts from a reset list, then loads the stored one if the key exists; a JSON null falls
        // back to a fresh list.
        shopLastSeenItemsList = new ShopLastSeenItemsList();
        shopLastSeenItemsList.ResetItems();

        //clean previous last seen item list v1 if it exists
        if (PlayerPrefsManager.HasKey("lastSeenShopItems"))
        {
            PlayerPrefsManager.DeleteKey("lastSeenShopItems");
        }

        if (PlayerPrefsManager.HasKey("lastSeenShopItemsV2"))
        {
            shopLastSeenItemsList = JsonConvert.DeserializeObject<ShopLastSeenItemsList>(PlayerPrefsManager.GetString("lastSeenShopItemsV2")) ?? new ShopLastSeenItemsList();
        }
        else
        {
            // Saves the reset list so the key exists on the next fetch.
            SaveLastSeenItemsList(); //when the key doesn't exist then create new key
        }

        // Counters are computed against the last-seen record just loaded, before listeners are
        // told about the new list.
        CalculateUnseenItemsCounters(list);

        onShopItemsListReceived?.Invoke(shopItemsList, isDataFromBackend);
        // The timestamp is taken after listeners have run.
        lastReceivedShopItemsDateTime = TimeManager.CurrentUTCTime;
    }

    /// <summary>
    /// Prices are refetched when a single-use promotion was consumed, or for card and goblin
    /// purchases. CheckPromotion runs before RemoveFirstTimePromotions, so an AfterItemBought
    /// FirstTime offer can still be chosen in the same call before every FirstTime promotion is
    /// removed from the local list.
    /// </summary>
    private void OnShopItemBought(ShopItem shopItem)
    {
        if (CheckUsedPromotion(shopItem) || shopItem.ItemType == ShopItemType.Card || shopItem.ItemType == ShopItemType.Goblin)
        {
            GetShopItemsList();
        }
        CheckPromotion(ShopPromotionContextType.AfterItemBought);
        RemoveFirstTimePromotions();
    }

    private void GetPromotionsListCallback(List<PromotionData> list)
    {
        if (list == null)
        {
            Debug.LogError("Null promotion data list");
            list = new List<PromotionData>();
        }

        // OrderByDescending is a stable sort, so promotions with equal priority keep the backend's
        // order.
        promotionsList = new PromotionsList(list.OrderByDescending(promotion => promotion.priority).ToList());

        onPromotionsListReceived?.Invoke(promotionsList);

        CheckForNewPromotions();
    }

    /// <summary>
    /// Returns true only when the bought item carries the id of a OneTime, FirstTime or Context
    /// promotion still in the list; that promotion is reported as used and removed. Calendar and
    /// Rotation promotions stay in the list.
    /// </summary>
    private bool CheckUsedPromotion(ShopItem shopItem)
    {
        if (!string.IsNullOrEmpty(shopItem.priceData.promotionId) &&
            promotionsList.FindPromotionById(shopItem.priceData.promotionId) is PromotionData promotion &&
            (promotion.promotionType == ShopPromotionType.OneTime ||
            promotion.promotionType == ShopPromotionType.FirstTime ||
            promotion.promotionType == ShopPromotionType.Context))
        {
            AnalyticsManager.SendPromotionState(promotion, AnalyticsActionState.Used);
            promotionsList.RemovePromotion(promotion);
            onPromotionUsed?.Invoke(promotion);
            return true;
        }

        return false;
    }

    private void RemoveFirstTimePromotions()
    {
        // Copied with ToList first, so RemovePromotion changes promotionsList without altering the
        // list being looped over.
        List<PromotionData> firstTimePromotions = promotionsList.promotions.Where(promotion => promotion.promotionType == ShopPromotionType.FirstTime).ToList();
        for (int i = 0; i < firstTimePromotions.Count; i++)
        {
            promotionsList.RemovePromotion(firstTimePromotions[i]);
        }
    }

    /// <summary>
    /// Compares current ids with the semicolon-joined set stored under "LastPromotions" and
    /// announces each id not in it, then stores the current ids in place of the old ones. An id
    /// that drops out and later comes back is therefore announced again. Example: stored "a;b;"
    /// splits into {"a","b",""}; with current a and c, only c is announced and "a;c;" is saved. An
    /// exception, including one from a listener, is logged, and the save is then skipped.
    /// </summary>
    private void CheckForNewPromotions()
    {
        try
        {
            var previousPromotions = PlayerPrefsManager.GetString("LastPromotions", string.Empty);
            var promoArray = previousPromotions.Split(';');
            var promoHashset = new HashSet<string>(promoArray);
            var sb = new StringBuilder();

            foreach (var promotion in promotionsList.promotions)
            {
                sb.Append(promotion.promotionId + ";");

                if (!promoHashset.Contains(promotion.promotionId))
                {
                    OnNewPromotionReceived(promotion);
                }
            }

            PlayerPrefsManager.SetString("LastPromotions", sb.ToString());
            PlayerPrefsManager.Save();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    private void OnNewPromotionReceived(PromotionData promotion)
    {
        Debug.Log("New Promotion: " + promotion.promotionId);

        onNewPromotionReceived?.Invoke(promotion);
        AnalyticsManager.SendPromotionState(promotion, AnalyticsActionState.Available);
    }

    /// <summary>
    /// If the shop is open it switches to the Resources tab; otherwise it opens the shop menu aimed
    /// at that tab.
    /// </summary>
    private void OnMissingResourcesCallback()
    {
        if (Singleton<GUIBuild>.instance.Shop.IsVisible)
        {
            Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(ShopCategoryType.Resources);
        }
        else
        {
            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu,
                new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory)
                {
                    targetCategory = ShopCategoryType.Resources
                });
        }
    }

    /// <summary>
    /// Refreshes the item display and, for auto-respawn, extends the dragon's existing till-date
    /// locally. It then clears the waiting flag. Non-chest items get a toast and close the parent
    /// window; for chests, WaitFrameToOpenChest hides it instead.
    /// </summary>
    private void OnPurchaseSuccess(GUIViewModel parentWindow, GUIBuildShopItem shopItem)
    {
        shopItem.UpdateItemInfo();

        if (shopItem.ShopItemData.ItemType == ShopItemType.DragonAutoRespawn)
        {
            DateTime? autoRespawnTillDateTime = User.LocalUser.GetCurrentDragon().GetAutoRespawnTillDate();
            if (autoRespawnTillDateTime != null)
            {
                // Adds the item's seconds to the current till-date, so 3600 moves it one hour
                // later, and writes it in the format yyyy-MM-ddTHH:mm:ss.fffZ with a literal Z.
                // When there is no till-date, nothing is changed.
                User.LocalUser.GetCurrentDragon().autoRespawnTillDate = ((DateTime)autoRespawnTillDateTime).AddSeconds(((ShopItemDragonAutoRespawn)shopItem.ShopItemData).timeInSeconds).ToString("yyyy-MM-dd\\THH:mm:ss.fff\\Z");
            }   
        }

        isWaitingForResponse = false;
        if (shopItem.ShopItemData.ItemType != ShopItemType.Chest)
        {
            FloatingText.instance.Show("You received " + shopItem.ItemName + "!", Color.green);
            parentWindow.Hide();
        }
    }

    /// <summary>
    /// Each card exp change during a chest purchase becomes a card to display, with quantity
    /// floor(exp / xpForBurn) for that card's rarity; 250 exp at 100 xpForBurn gives 2. The first
    /// such event also clears the waiting flag.
    /// </summary>
    private void OnUserCardExpChange(string cardCodeName, int exp)
    {
        isWaitingForResponse = false;
        GameCard gc = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindGameCard(cardCodeName);
        Core.InitData.XpCardCostInitData xpCardSettings = PersistentSingleton<Core.InitData.InitDataManager>.instance.XpCardCosts.Find(x => x.rarity == gc.rarity);
        int quantity = Mathf.FloorToInt(exp / (float)xpCardSettings.xpForBurn);
        // Appends to the existing display list, or sets a new one holding just this card.
        if (chestParameters.CardsToDisplay != null)
        {
            chestParameters.AddCardToDisplay(new ChestParameters.CardsToDisplayInfo(gc, quantity));
        }
        else
        {
            chestParameters.Set(new List<ChestParameters.CardsToDisplayInfo>() { new ChestParameters.CardsToDisplayInfo(gc, quantity) });
        }
    }

    private void CallOnPurchaseCompletedCallback(Action onPurchaseCompletedCallback)
    {
        if (onPurchaseCompletedCallback != null)
        {
            onPurchaseCompletedCallback();
        }
    }

    /// <summary>
    /// Waits half a second; then, for Building and MainBase cards, polls once per frame until
    /// GameResources reports the card loaded. Other categories go straight to the callback.
    /// </summary>
    private IEnumerator WaitForCard_Coroutine(string cardCodeName, Action callback)
    {
        yield return new WaitForSeconds(0.5f);

        Core.InitData.InitDataManager initDataManager = PersistentSingleton<Core.InitData.InitDataManager>.instance;
        GameCard cardDef = initDataManager.FindGameCard(cardCodeName);
        if (cardDef.category == CardCategory.Building || cardDef.category == CardCategory.MainBase)
        {
            while (!PersistentSingleton<GameManager>.instance.GameResources.IsCardLoaded(cardCodeName))
            {
                yield return null;
            }
        }

        callback?.Invoke();
    }

    private IEnumerator WaitFrameToOpenChest(GUIViewModel parentWindow)
    {
        // The chest group is flagged as waiting before the one-frame yield; after it, the exp
        // handler is removed, so only cards reported before then are shown.
        ChestAndHeroHall.instance.chestGroup.IsWaitingToOpenChest = true;
        yield return null;
        GlobalResponse.onUserCardExpChange -= OnUserCardExpChange;
        parentWindow.Hide();
        ChestAndHeroHall.instance.backgroundEnvironment.SetActive(true);
        ChestAndHeroHall.instance.chestGroup.Initialize(chestParameters, false);
        ChestAndHeroHall.instance.chestGroup.Show();
    }

    /// <summary>
    /// Restores every item to its base price, then applies each promotion in list order.
    /// </summary>
    private void UpdateShopItemsWithPromotions()
    {
        Debug.Log("[PROMOTIONS] Updating shop items with promotions!");
        ResetShopItemsPromotions();

        List<PromotionData> promotions = promotionsList.promotions;
        for (int i = 0; i < promotions.Count; i++)
        {
            UpdateShopItemsWithPromotion(promotions[i]);
        }
    }

    private void UpdateShopItemsWithPromotion(PromotionData promotionData)
    {
        // An offer can start on entering the base before the shop's items have come
        // (IsBetterPromotionActive lets it): there is nothing to discount then, the items come
        // with their prices.
        if (promotionData.IsPromotionActive && shopItemsList != null)
        {
            if (promotionData.targetType == ShopPromotionTargetType.All)
            {
                foreach (ShopItem shopItem in shopItemsList.shopItems)
                {
                    shopItem.UpdateWithPromotion(promotionData);
                }
            }
            else
            {
                // Target ids missing from shopItemsById are skipped.
                for (int i = 0; i < promotionData.targets.Count; i++)
                {
                    if (shopItemsList.shopItemsById.ContainsKey(promotionData.targets[i]))
                    {
                        shopItemsList.shopItemsById[promotionData.targets[i]].UpdateWithPromotion(promotionData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets discount to zero, price back to basePrice and promotionId to null for every item;
    /// shopItemsList must be non-null here.
    /// </summary>
    private void ResetShopItemsPromotions()
    {
        foreach (var item in shopItemsList.shopItems)
        {
            item.priceData.discount = 0;
            item.priceData.price = item.priceData.basePrice;
            item.priceData.promotionId = null;
        }
    }

    /// <summary>
    /// True when a larger discount already covers this promotion's target. For Item, only the first
    /// target's current discount is compared: 30 against this promotion's 20 gives true. For
    /// Category, any listed promotion on the same category or on All counts; for All, any listed
    /// All promotion counts. These list entries are compared by discount alone. An Item promotion
    /// with no matching target or list logs an error and returns false.
    /// </summary>
    private bool IsBetterPromotionActive(PromotionData promotion)
    {
        if (promotion.targetType == ShopPromotionTargetType.Item)
        {
            if (shopItemsList != null && shopItemsList.shopItemsById != null &&
                promotion.targets != null && promotion.targets.Count > 0 && shopItemsList.shopItemsById.ContainsKey(promotion.targets[0]))
            {
                if (shopItemsList.shopItemsById[promotion.targets[0]].priceData.discount > promotion.discount)
                {
                    return true;
                }
            }
            else
            {
                Debug.LogError("Invalid shopItemsList or promotion's targets in IsBetterPromotionActive() function in ShopManager!");
            }
        }
        else if (promotion.targetType == ShopPromotionTargetType.Category)
        {
            var activeBetterPromotions = promotionsList.promotions.Where(promo => (promo.targetType == ShopPromotionTargetType.Category &&
                                       promo.GetTargetCategory() == promotion.GetTargetCategory()) || promo.targetType == ShopPromotionTargetType.All);

            foreach (var promo in activeBetterPromotions)
            {
                if (promo.discount > promotion.discount)
                {
                    return true;
                }
            }
        }
        else if (promotion.targetType == ShopPromotionTargetType.All)
        {
            var activeBetterPromotions = promotionsList.promotions.Where(promo => promo.targetType == ShopPromotionTargetType.All);

            foreach (var promo in activeBetterPromotions)
            {
                if (promo.discount > promotion.discount)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Loads the shown-promotions record from PlayerPrefs, falling back to an empty one on a JSON
    /// null; without a stored key it saves the empty record so the key exists.
    /// </summary>
    private void GetShowPromotionsList()
    {
        shownPromotionsList = new ShownPromotionsList();

        if (PlayerPrefsManager.HasKey("shownPromotionsList"))
        {
            shownPromotionsList = JsonConvert.DeserializeObject<ShownPromotionsList>(PlayerPrefsManager.GetString("shownPromotionsList")) ?? new ShownPromotionsList();
        }
        else
        {
            shownPromotionsList.SaveToPlayerPrefs();
        }
    }

    /// <summary>
    /// Runs when login completes, if Start found the user logged out.
    /// </summary>
    private void OnLoginSuccess()
    {
        GetPromotionsList();
        GetShowPromotionsList();
    }
}
