/*
 * Drives a deck-builder screen that shows one saved deck at a time: a hero card plus eight card
 * slots for one of two attack decks, or four visible slots for a defence deck, picked through a
 * row of tabs. Tab clicks go through SelectDeck, which saves the outgoing deck to the backend
 * first and loads the new deck only from that save's success callback. Changing or comparing a
 * card opens the cards collection menu. When that menu returns a card through the window
 * parameters, Show places it into the slot remembered in chosenCardSlot. The selected deck indices
 * and the last window parameters are static, so they carry over between visits. A one-second
 * delayed reconnecting popup runs while a save is pending, and it is cancelled on success or
 * failure.
 */
#pragma warning disable 660,661

using Core;
using Core.Enums;
using Core.InitData;
using Core.Settings;
using Foundation;
using Foundation.Databinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Action = System.Action;

public class GUIBuildDeckBuilderMenu : GUIBuildViewModel
{
    /// <summary>
    /// Tabs numbered 1 to this value are attack decks. Higher tab numbers are defence decks, so
    /// with 2, tab 3 is defence deck 0.
    /// </summary>
    public const int LAST_ATTACK_DECK_INDEX = 2;

    public enum WindowMode
    {
        None,
        Callback,
        ShowFromCardsCollection,
        ShowFromCampaignWindow     
    }

    public enum DeckType
    {
        Attack,
        Defence,
        None
    }


    /// <summary>
    /// Carries how the deck builder was opened and what it should do on return from the cards
    /// collection menu.
    /// </summary>
    public class DeckBuilderWindowModeParameters : GUIViewModel.WindowModeParameters
    {
        /// <summary>
        /// Set by every constructor call, so it always holds the most recently built parameters,
        /// even when a different instance is the active windowModeParameters.
        /// </summary>
        public static DeckBuilderWindowModeParameters LastParameters;

        public WindowMode windowMode = WindowMode.None;
        public DeckType deckType;
        public CampaignInitData campaignInitData;
        /// <summary>
        /// When set, Show adds this card to the slot remembered in chosenCardSlot and then clears
        /// it, so the card is added only once.
        /// </summary>
        public LinkedCard chosenGameCardForDeckBuildingProcess;
        public LinkedCard chosenDeckCard;
        /// <summary>
        /// Stored by Show in Callback mode and passed as the success action of the save that
        /// NextButtonOnClick starts.
        /// </summary>
        public Action onCompleteCallback;

        public DeckBuilderWindowModeParameters(WindowMode mode, DeckType type)
        {
            LastParameters = this;
            windowMode = mode;
            deckType = type;
        }
    }

    /// <summary>
    /// Static indices survive across instances and visits. Init reopens on selectedAttackDeck, and
    /// every save writes to whichever of these two the current mode uses.
    /// </summary>
    public static int selectedDefenceDeck = 0;
    public static int selectedAttackDeck = 0;
    /// <summary>
    /// Written only by SelectDeck, after the tab change has been requested.
    /// </summary>
    public static DeckType selectedDeckType = DeckType.None;

    /// <summary>
    /// Holds exactly cardsNumber slots once the first deck load has run. Later loads reuse these
    /// objects instead of rebuilding them.
    /// </summary>
    public ObservableCollection<GUIBuildDeckBuilderCard> cards = new ObservableCollection<GUIBuildDeckBuilderCard>();
    public GameObject heroCardGO;
    public StatesGroupProButton tabsGroup;
    public GUIBuildDeckBuilderGuardianInfoPanel guardianInfoPanel;

    private bool isReadyToContinue;
    /// <summary>
    /// Notifies bindings only when the value actually changes, unlike the other properties here,
    /// which notify on every set.
    /// </summary>
    public bool IsReadyToContinue
    {
        get { return isReadyToContinue; }
        set
        {
            if (value != isReadyToContinue)
            {
                isReadyToContinue = value;
                NotifyProperty("IsReadyToContinue", IsReadyToContinue);
            }
        }
    }

    private string windowTitle;

    private GUIBuildDeckBuilderCard heroCard;
    public GUIBuildDeckBuilderCard HeroCard
    {
        get { return heroCard; }
        set
        {
            heroCard = value;
            NotifyProperty("HeroCard", HeroCard);
        }
    }

    Vector3 cardsContainerScale = new Vector3(1f, 1f, 1f);

    public Vector3 CardsContainerScale
    {
        get { return cardsContainerScale; }
        set
        {
            cardsContainerScale = value;
            NotifyProperty("CardsContainerScale", CardsContainerScale);
        }
    }

    private bool isEditItemsIndicatorVisible = false;

    public bool IsEditItemsIndicatorVisible
    {
        get { return isEditItemsIndicatorVisible; }
        set
        {
            isEditItemsIndicatorVisible = value;
            NotifyProperty("IsEditItemsIndicatorVisible", IsEditItemsIndicatorVisible);
        }
    }
    
    public bool NextButtonVisibility
    {
        get { return nextButtonVisibility; }
        set
        {
            nextButtonVisibility = value;
            NotifyProperty("NextButtonVisibility", NextButtonVisibility);
        }
    }


    private bool nextButtonVisibility = false;

    private bool defenceModeEnabled = false;
    
    public bool DefenceModeEnabled
    {
        get { return defenceModeEnabled; }
        set
        {
            defenceModeEnabled = value;
            NotifyProperty("DefenceModeEnabled", DefenceModeEnabled);
        }
    }
    
    public string WindowTitle
    {
        get { return windowTitle; }
        set
        {
            windowTitle = value;
            NotifyProperty("WindowTitle", WindowTitle);
        }
    }

    private bool isInit = false;
    /// <summary>
    /// Index of the slot whose card is being replaced. A negative value means the hero. It is reset
    /// to -1 after each load and after each add.
    /// </summary>
    private int chosenCardSlot = 0;
    private CampaignInitData chosenCampaignInitData;


    /// <summary>
    /// Guards against starting a second save from repeated Next clicks. Show and a failed save
    /// reset it.
    /// </summary>
    private bool nextButtonClicked = false;

    /// <summary>
    /// Null unless the window was opened in Callback mode, so a Next click in other modes only
    /// saves.
    /// </summary>
    private Action onFightCallback;



    /// <summary>
    /// Created once in Init and reused by every save, both to start the delayed popup and to stop
    /// it by that same reference.
    /// </summary>
    private IEnumerator WaitForDisplayWaitingPopupCoroutine;
    /// <summary>
    /// Uses the 1-based tab numbering of SelectDeck. Only whether the value is at most
    /// LAST_ATTACK_DECK_INDEX matters, because that decides the attack or defence side.
    /// </summary>
    private int currentSelectedTab = 0;

    private const int cardsNumber = 8;
    /// <summary>
    /// Any negative slot is read as the hero in HandleChangeOnClick and AddCardToDeck. This value
    /// simply keeps the hero apart from slots 0 to 7.
    /// </summary>
    private const int heroCardSlot = -10;

    /// <summary>
    /// Init must run before UpdateItemsIndicator and the title set, because it builds the cards and
    /// the popup coroutine. The subscription made here is undone in OnDestroy.
    /// </summary>
    void Start()
    {
        Init();
        UpdateItemsIndicator();      
        GlobalResponse.onUserCardExpChange += OnUserCardExpChange;
        // Tab 1 is attack deck 0. Init may select a different attack tab, but both lie on the
        // attack side, so SelectDeck classifies the next click correctly.
        currentSelectedTab = 1;
        WindowTitle = LocalizationService.Instance.Get("ATTACK_DECK_TITLE");

        if (IsVisible)
        {
            FTUEEventEvolveCard.TryTrigger();
        }
    }
    
    private bool areDefenceDecksEnabled;
    public bool AreDefenceDecksEnabled
    {
        get { return areDefenceDecksEnabled; }
        set
        {
            areDefenceDecksEnabled = value;
            NotifyProperty("AreDefenceDecksEnabled", AreDefenceDecksEnabled);
        }
    }
    
    /// <summary>
    /// Opens the cards collection to pick a replacement for this slot. A non-negative slot asks for
    /// a card, and a negative slot asks for a hero. The slot is remembered so that AddCardToDeck
    /// knows where the picked card goes when Show runs again.
    /// </summary>
    public void HandleChangeOnClick(LinkedCard linkedCard, int cardSlot)
    {
        chosenCardSlot = cardSlot;
        if (chosenCardSlot >= 0)
        {
            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.CardsMenu, new GUIBuildCardsCollectionMenu.AlbumWindowModeParameters(GUIBuildCardsCollectionMenu.WindowMode.ChoosingCardToDeck)
            {
                editedDeckType = DefenceModeEnabled ? DeckType.Defence : DeckType.Attack,
                chosenGameCardForDeckBuildingProcess = null,
                chosenCard = linkedCard,
                selectedDeckIndex = DefenceModeEnabled ? selectedDefenceDeck : selectedAttackDeck,
            }, windowModeParameters != null && ((DeckBuilderWindowModeParameters)windowModeParameters).windowMode == WindowMode.ShowFromCardsCollection);
        }
        else
        {
            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.CardsMenu, new GUIBuildCardsCollectionMenu.AlbumWindowModeParameters(GUIBuildCardsCollectionMenu.WindowMode.ChoosingHeroToDeck)
            {
                editedDeckType = DefenceModeEnabled ? DeckType.Defence : DeckType.Attack,
                chosenGameCardForDeckBuildingProcess = null,
                chosenCard = linkedCard,
                selectedDeckIndex = DefenceModeEnabled ? selectedDefenceDeck : selectedAttackDeck
            }, windowModeParameters != null && ((DeckBuilderWindowModeParameters) windowModeParameters).windowMode == WindowMode.ShowFromCardsCollection);
        }

        // Records the current side so that a Show in None mode reopens the defence deck if the
        // edit started there.
        if (DeckBuilderWindowModeParameters.LastParameters != null)
            DeckBuilderWindowModeParameters.LastParameters.deckType = DefenceModeEnabled ? DeckType.Defence : DeckType.Attack;
    }

    

    public void HandleInfoOnClick(LinkedCard linkedCard, int cardSlot)
    {
        Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowCardInfo(linkedCard, ParentWindow.DeckBuilder);
    }

    public void HandleLevelUpOnClick(LinkedCard linkedCard)
    {    
        Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowEvolve(linkedCard, ParentWindow.DeckBuilder);
    }

    /// <summary>
    /// Like a card change, but it opens the collection in compare mode and marks the current view.
    /// In defence mode, Hide then skips its save while the compare view is current.
    /// </summary>
    public void HandleCompareOnClick(LinkedCard linkedCard, int cardSlot)
    {
        chosenCardSlot = cardSlot;
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.CardsMenu, new GUIBuildCardsCollectionMenu.AlbumWindowModeParameters(GUIBuildCardsCollectionMenu.WindowMode.ComparingCardsFromDeck)
        {
            editedDeckType = DefenceModeEnabled ? DeckType.Defence : DeckType.Attack,
            chosenGameCardForDeckBuildingProcess = null,
            chosenCard = linkedCard,
            selectedDeckIndex = DefenceModeEnabled ? selectedDefenceDeck : selectedAttackDeck
        }, windowModeParameters != null && ((DeckBuilderWindowModeParameters)windowModeParameters).windowMode == WindowMode.ShowFromCardsCollection);

        PersistentSingleton<GUIManager>.instance.CurrentView = GUIViewType.CARDS_COLLECTION_COMPARE;

        if (DeckBuilderWindowModeParameters.LastParameters != null)
            DeckBuilderWindowModeParameters.LastParameters.deckType = DefenceModeEnabled ? DeckType.Defence : DeckType.Attack;
    }

    /// <summary>
    /// Passing null hides buttons on every slot and on the hero, which is how Hide uses it.
    /// HeroCard must already exist.
    /// </summary>
    public void HideButtonsInAllCards(GUIBuildDeckBuilderCard card)
    {
        foreach (GUIBuildDeckBuilderCard c in cards)
        {
            if (c == card)
                continue;

            c.HideButtons(false);
        }

        if (card != HeroCard)
        {
            HeroCard.HideButtons(false);
        }
    }

    public void HideAllButtonsInCards()
    {
        foreach (GUIBuildDeckBuilderCard c in cards)
        {
            c.HideButtons(false);
        }

        HeroCard.HideButtons(false);
    }

    /// <summary>
    /// Hides the slot buttons with the other flag, then saves the deck currently on screen to its
    /// own side before the base class hides the view.
    /// </summary>
    public override void HideAll()
    {
        foreach (GUIBuildDeckBuilderCard c in cards)
        {
            c.HideButtons(true);
        }

        if (DefenceModeEnabled)
        {
            UpdateDefenceSettings(selectedDefenceDeck);
        }
        else
        {
            UpdateSettings(selectedAttackDeck);
        }

        base.HideAll();
    }

    /// <summary>
    /// The returned card is added before the mode is handled. That way AddCardToDeck reads the slot
    /// and deck type set by the click that opened the collection.
    /// </summary>
    public override void Show()
    {
        base.Show();

        nextButtonClicked = false;

        var windowMode = (DeckBuilderWindowModeParameters)windowModeParameters;
        NextButtonVisibility = true;
        
        if (windowMode != null)
        {            
            if (windowMode.chosenGameCardForDeckBuildingProcess != null)
            {
                AddCardToDeck(windowMode.chosenGameCardForDeckBuildingProcess);
                windowMode.chosenGameCardForDeckBuildingProcess = null;
            }

            if (windowMode.windowMode == WindowMode.Callback)
            {
                onFightCallback = windowMode.onCompleteCallback;
            }
            else if (windowMode.windowMode == WindowMode.ShowFromCardsCollection || 
                     windowMode.windowMode == WindowMode.ShowFromCampaignWindow)
            {
                NextButtonVisibility = false;
            }
            else
            {
                // A None-mode open shows the attack deck only when the parameters ask for attack
                // and the last recorded side is not defence. Otherwise the defence deck is shown.
                if (windowMode.deckType == DeckType.Attack && DeckBuilderWindowModeParameters.LastParameters.deckType != DeckType.Defence)
                {
                    ShowAttackDeck();
                }
                else
                {
                    ShowDefenceDeck();
                }
            }

            windowMode.chosenDeckCard = null;
        }
        UpdateItemsIndicator();
        
        if (DefenceModeEnabled)
        {
            guardianInfoPanel.Init(this);
            guardianInfoPanel.Prepare();
            guardianInfoPanel.UpdateView();
        }

        // Defence tabs stay disabled while the defence-deck tutorial event is still waiting to
        // trigger.
        if (FTUEEventsManager.instance.IsInit && FTUEEventsManager.instance.CanTriggerEvent(FTUEEventType.DefenceDeck, false))
        {
            AreDefenceDecksEnabled = false;
        }
        else
        {
            AreDefenceDecksEnabled = true;
        }

        // On first creation this is still false, because Start runs Init later and triggers the
        // event itself.
        if (isInit)
        {
            FTUEEventEvolveCard.TryTrigger();
        }

        AnalyticsManager.SendScreen(AnalyticsScreen.Deck, AnalyticsSource.Base);
    }

    /// <summary>
    /// Requires every visible slot to be filled. The save then runs the stored callback on success,
    /// or nothing when no callback was stored.
    /// </summary>
    public void NextButtonOnClick()
    {
        if (!CheckReadyToContinue())
            return;

        if (nextButtonClicked)
            return;

        foreach (GUIBuildDeckBuilderCard c in cards)
        {
            c.HideButtons(true);
        }

        nextButtonClicked = true;

        if (DefenceModeEnabled)
        {
            UpdateDefenceSettings(selectedDefenceDeck, onFightCallback);
        }
        else
        {
            UpdateSettings(selectedAttackDeck, onFightCallback);
        }
    }

    public void UpdateHeroLevelingUpPossibility()
    {
        if (HeroCard != null)
        {
            HeroCard.IsLevelUpButtonEnabled = false;
        }
    }

    /// <summary>
    /// In attack mode the deck is always saved. In defence mode the save is skipped while the
    /// compare or change view of the cards collection is current.
    /// </summary>
    public override void Hide()
    {
        HideButtonsInAllCards(null);

        if (DefenceModeEnabled)
        {
            if (PersistentSingleton<GUIManager>.instance.CurrentView != GUIViewType.CARDS_COLLECTION_COMPARE && PersistentSingleton<GUIManager>.instance.CurrentView != GUIViewType.CARDS_COLLECTION_CHANGE)
            {
                UpdateDefenceSettings(selectedDefenceDeck);
            }
        }
        else
        {
            UpdateSettings(selectedAttackDeck);
        }

        base.Hide();
        AchievementManager.instance.CheckAchievement(AchievementType.FactionMaster);
    }

    /// <summary>
    /// Tab numbers are 1-based and match button index minus one. For example, with
    /// currentSelectedTab 1 and number 4, the switch goes from attack to defence. Attack deck
    /// selectedAttackDeck is saved first, and only then does defence deck 4 - 2 - 1 = 1 load on
    /// button 3.
    /// </summary>
    public void SelectDeck(int number)
    {
        bool switchAttackToDefence = number > LAST_ATTACK_DECK_INDEX + 0 && currentSelectedTab <= LAST_ATTACK_DECK_INDEX + 0;
        bool switchDefence = number > LAST_ATTACK_DECK_INDEX + 0 && currentSelectedTab > LAST_ATTACK_DECK_INDEX + 0;
        bool switchDefenceToAttack = number <= LAST_ATTACK_DECK_INDEX + 0 && currentSelectedTab > LAST_ATTACK_DECK_INDEX + 0;
        bool switchAttack = number <= LAST_ATTACK_DECK_INDEX + 0 && currentSelectedTab <= LAST_ATTACK_DECK_INDEX + 0;

        if (switchAttackToDefence)
        {
            SwitchToDefenseSettings(number);
        }
        else if (switchDefence)
        {
            StayInDefenceSettings(number);
        }
        else if (switchDefenceToAttack)
        {
            SwitchToAttackSettings(number);
        }
        else if (switchAttack)
        {
            StayInAttackSettings(number);
        }
        
        // Recorded right away, although the deck actually changes only once the outgoing save
        // succeeds.
        currentSelectedTab = number;

        selectedDeckType = switchAttackToDefence || switchDefence ? DeckType.Defence :
                           switchDefenceToAttack || switchAttack ? DeckType.Attack :
                           DeckType.None;
    }

    /// <summary>
    /// When opened from the cards collection or the campaign window, the current deck is saved
    /// before leaving. The save is asynchronous, so navigation does not wait for its reply.
    /// </summary>
    public override void GoBack()
    {
        var windowMode = (DeckBuilderWindowModeParameters)windowModeParameters;
        if (windowMode != null && windowMode.windowMode == WindowMode.ShowFromCardsCollection)
        {
            if (DefenceModeEnabled)
            {
                UpdateDefenceSettings(selectedDefenceDeck);
            }
            else
            {
                UpdateSettings(selectedAttackDeck);
            }

            GoBackWithClean();
            return;
        }

        if (windowMode != null && windowMode.windowMode == WindowMode.ShowFromCampaignWindow)
        {
            if (DefenceModeEnabled)
            {
                UpdateDefenceSettings(selectedDefenceDeck);
            }
            else
            {
                UpdateSettings(selectedAttackDeck);
            }

            GoBackWithParams(new GUIBuildCampaignMenu.CampaignWindowModeParameters(true));
            return;
        }
        
        base.GoBack();
    }

    public void OnEditItemsClick()
    {
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.HeroInventoryItemsMenu);
    }

    /// <summary>
    /// Unsubscribes before disposing, so a late exp change cannot update the indicator on disposed
    /// cards.
    /// </summary>
    protected override void OnDestroy()
    {

        GlobalResponse.onUserCardExpChange -= OnUserCardExpChange;

        for (int i = 0; i < cards.Count; i++)
            cards[i].Dispose();

        heroCard.Dispose();
        base.OnDestroy();
    }

    /// <summary>
    /// Runs once. It always loads an attack deck, so the hero card and all eight slots exist before
    /// any defence deck is loaded.
    /// </summary>
    private void Init()
    {
        if (isInit)
            return;

        // Disables the attack deck tabs from AvailableDecksCount on. Attack tab N is button N - 1,
        // so the attack buttons end below LAST_ATTACK_DECK_INDEX; the defence tabs come after.
        for (int i = User.LocalUser.AvailableDecksCount; i < LAST_ATTACK_DECK_INDEX; i++)
        {
            tabsGroup.buttons[i].SetInteractable(false);
        }

        tabsGroup.SelectButton(selectedAttackDeck);
        LoadAttackCards(selectedAttackDeck);
        WaitForDisplayWaitingPopupCoroutine = WaitForDisplayWaitingPopup();
        isInit = true;
    }

    /// <summary>
    /// On the first call it builds the hero and eight slots, filling slots 0 to deck.Count - 1,
    /// capped at 8, and leaving the rest empty. Later calls update the existing objects. Each
    /// placed card is marked as used by attack deck index. In the first-build branch a deck code
    /// missing from LinkedCards throws, because the indexer is used without a check.
    /// </summary>
    private void LoadAttackCards(int index)
    {
        chosenCardSlot = -1;
        LinkedCard heroLinkedCard = BackendServices.instance.LinkedCards[Card.CardToBaseCodeName(User.LocalUser.AttackSettings[index].HeroId)];
        List<string> deck = User.LocalUser.AttackSettings[index].Deck;
        int i = 0;

        if (cards.Count == 0)
        {
            HeroCard = new GUIBuildDeckBuilderCard(heroCardSlot, heroLinkedCard)
                {
                    parentViewModel = this
                };
            HeroCard.gameObject = heroCardGO;
            HeroCard.Init();
            HeroCard.LoadImage();
            heroLinkedCard.SetAttackDeckUsage(index, true);

            for (; i < deck.Count && i < cardsNumber; i++)
            {
                LinkedCard linkedCard = BackendServices.instance.LinkedCards[Card.CardToBaseCodeName(deck[i])];
                cards.Add(new GUIBuildDeckBuilderCard(i, linkedCard)
                {
                    parentViewModel = this
                });
                linkedCard.SetAttackDeckUsage(index, true);
            }

            // For example, with a 5-card deck, slots 5, 6 and 7 are created empty.
            for (; i < cardsNumber; i++)
            {
                cards.Add(new GUIBuildDeckBuilderCard(i) 
                {
                    parentViewModel = this
                });
            }
        }
        else
        {
            HeroCard.UpdateCard(heroLinkedCard);
            HeroCard.LinkedCard.SetAttackDeckUsage(selectedAttackDeck, true);
            HeroCard.LoadImage();

            // Slots beyond the deck length are emptied. Codes not found in LinkedCards are skipped
            // without changing the slot.
            for (; i < cardsNumber; i++)
            {
                if (deck.Count <= i)
                {
                    cards[i].SetCardEmpty();
                }
                else
                {
                    string codeName = Card.CardToBaseCodeName(deck[i]);

                    if (BackendServices.instance.LinkedCards.ContainsKey(codeName))
                    {
                        LinkedCard linkedCard = BackendServices.instance.LinkedCards[codeName];
                        cards[i].UpdateCard(linkedCard);

                        linkedCard.SetAttackDeckUsage(index, true);
                    }
                }
            }
        }

        StartCoroutine(LoadCardImages());
    }

    /// <summary>
    /// Mirrors LoadAttackCards without a hero. The hero card from the attack deck stays as it is,
    /// because defence decks do not use it.
    /// </summary>
    private void LoadDefenceCards(int index)
    {
        chosenCardSlot = -1;
        List<string> deck = User.LocalUser.DefendSettings.GetDeck(index);
        int i = 0;

        if (cards.Count == 0)
        {
            for (; i < deck.Count && i < cardsNumber; i++)
            {
                LinkedCard linkedCard = BackendServices.instance.LinkedCards[Card.CardToBaseCodeName(deck[i])];
                cards.Add(new GUIBuildDeckBuilderCard(i, linkedCard) 
                {
                    parentViewModel = this
                });
                linkedCard.SetDefenseDeckUsage(index, true);
            }

            for (; i < cardsNumber; i++)
            {
                cards.Add(new GUIBuildDeckBuilderCard(i) 
                {
                    parentViewModel = this
                });
            }
        }
        else
        {
            for (; i < cardsNumber; i++)
            {
                if (deck.Count <= i)
                {
                    cards[i].SetCardEmpty();
                }
                else
                {
                    string codeName = Card.CardToBaseCodeName(deck[i]);

                    if (BackendServices.instance.LinkedCards.ContainsKey(codeName))
                    {
                        LinkedCard linkedCard = BackendServices.instance.LinkedCards[codeName];
                        // Unlike the attack path, the reuse branch does not mark the card with
                        // SetDefenseDeckUsage.
                        cards[i].UpdateCard(linkedCard, false, true);
                    }
                }
            }
        }

        StartCoroutine(LoadCardImages());
    }

    /// <summary>
    /// The attack deck is saved before the defence deck is loaded. If that save fails, the callback
    /// never runs, so the tab, the cards and selectedDefenceDeck stay unchanged.
    /// </summary>
    private void SwitchToDefenseSettings(int number)
    {
        UpdateSettings(selectedAttackDeck, () =>
            {
                // For example, tab 3 gives defence deck 0, and tab 5 gives defence deck 2.
                selectedDefenceDeck = number - LAST_ATTACK_DECK_INDEX - 1;
                tabsGroup.SelectButton(selectedDefenceDeck + LAST_ATTACK_DECK_INDEX);
                HideAllButtonsInCards();
                LoadDefenceCards(selectedDefenceDeck);
                UpdateItemsIndicator();
                CheckReadyToContinue();
                ShowDefenceDeck();
            });       
    }

    /// <summary>
    /// Saves the defence deck being left, then loads the newly chosen defence deck in the same way.
    /// </summary>
    private void StayInDefenceSettings(int number)
    {
        UpdateDefenceSettings(selectedDefenceDeck, () =>
           {
               selectedDefenceDeck = number - LAST_ATTACK_DECK_INDEX - 1;
               tabsGroup.SelectButton(selectedDefenceDeck + LAST_ATTACK_DECK_INDEX);
               HideAllButtonsInCards();
               LoadDefenceCards(selectedDefenceDeck);
               UpdateItemsIndicator();
               CheckReadyToContinue();
               ShowDefenceDeck();
           });
    }

    /// <summary>
    /// Saves the defence deck, then loads attack deck number - 1. For example, tab 2 gives attack
    /// deck 1 on button 1.
    /// </summary>
    private void SwitchToAttackSettings(int number)
    {
        UpdateDefenceSettings(selectedDefenceDeck, () =>
            {
                selectedAttackDeck = number - 1;
                tabsGroup.SelectButton(selectedAttackDeck);
                HideAllButtonsInCards();
                LoadAttackCards(selectedAttackDeck);
                UpdateItemsIndicator();
                CheckReadyToContinue();
                // The checkpoint is sent only when an attack deck other than the first one is
                // picked.
                if (selectedAttackDeck > 0)
                {
                    AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.SelectDeck);
                }
                ShowAttackDeck();
            });
    }

    /// <summary>
    /// Saves the attack deck being left, then loads the chosen attack deck in the same way.
    /// </summary>
    private void StayInAttackSettings(int number)
    {
        UpdateSettings(selectedAttackDeck, () =>
            {
                selectedAttackDeck = number - 1;
                tabsGroup.SelectButton(selectedAttackDeck);
                HideAllButtonsInCards();
                LoadAttackCards(selectedAttackDeck);
                UpdateItemsIndicator();
                CheckReadyToContinue();
                if (selectedAttackDeck > 0)
                {
                    AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.SelectDeck);
                }
                ShowAttackDeck();
            });
    }

    /// <summary>
    /// Defence decks use only slots 0 to 3. Slots 4 to 7 are deactivated, which makes
    /// CheckReadyToContinue skip them.
    /// </summary>
    private void ShowDefenceDeck()
    {
        WindowTitle = LocalizationService.Instance.Get("DEFENSE_DECK_TITLE");
        DefenceModeEnabled = true;

        guardianInfoPanel.Init(this);
        guardianInfoPanel.Prepare();
        guardianInfoPanel.UpdateView();

        for (int i = 4; i < cardsNumber; i++)
        {
            cards[i].gameObject.SetActive(false);
        }

        FTUEEventEvolveCard.TryTrigger();
    }

    /// <summary>
    /// Reactivates all eight slots that the defence view may have hidden.
    /// </summary>
    private void ShowAttackDeck()
    {
        WindowTitle =  LocalizationService.Instance.Get("ATTACK_DECK_TITLE");
        DefenceModeEnabled = false;

        foreach (GUIBuildDeckBuilderCard c in cards)
        {
            c.gameObject.SetActive(true);
        }

        FTUEEventEvolveCard.TryTrigger();
    }

    /// <summary>
    /// With eight slots it reveals the pairs (0,4), (1,5), (2,6) and (3,7) 50 ms apart. Readiness
    /// is checked again once the loop ends.
    /// </summary>
    IEnumerator LoadCardImages()
    {
        // Wait while the deck moves up.
        HeroCard.ChangeCardAnimation = "Show";
        yield return new WaitForSeconds(0.05f);

        if (cards.Count > 0)
        {
            // Waits until the first slot has a bound gameObject, because the reveal and the
            // readiness check read the slot objects.
            yield return new WaitUntil(() => cards[0].gameObject != null);


            // Reveal cards pair by pair.
            for (int i = 0; i < cards.Count / 2; ++i)
            {
                StartCoroutine(AnimateDoubleCard(cards[i], cards[i + cards.Count / 2]));

                yield return new WaitForSeconds(0.05f);
            }
        }

        CheckReadyToContinue();
    }

    /// <summary>
    /// Loads and shows the top card, then the bottom card 50 ms later. Either card may be null.
    /// </summary>
    private IEnumerator AnimateDoubleCard(GUIBuildDeckBuilderCard top, GUIBuildDeckBuilderCard bot)
    {
        if (top != null)
        {
            top.LoadImage();
            top.ChangeCardAnimation = "Show";
        }

        yield return new WaitForSeconds(0.05f);

        if (bot != null)
        {
            bot.LoadImage();
            bot.ChangeCardAnimation = "Show";
        }

    }

    /// <summary>
    /// The popup appears only if the pending save has not finished within one second. Both
    /// UpdateSettingsSuccess and OnUpdateSettingsFail stop this coroutine.
    /// </summary>
    private IEnumerator WaitForDisplayWaitingPopup()
    {
        yield return new WaitForSeconds(1);
        PopupWindow.Show(PopupCase.Reconnecting);
    }

    /// <summary>
    /// A non-negative chosenCardSlot replaces that slot, and its defence flag comes from the side
    /// recorded in LastParameters. A negative slot replaces the hero and writes the new hero id
    /// into the selected attack deck right away.
    /// </summary>
    private void AddCardToDeck(LinkedCard linkedCard)
    {
        if (chosenCardSlot >= 0)
        {
            cards[chosenCardSlot].UpdateCard(linkedCard, true, DeckBuilderWindowModeParameters.LastParameters != null && DeckBuilderWindowModeParameters.LastParameters.deckType == DeckType.Defence);
            cards[chosenCardSlot].LoadImage();
            cards[chosenCardSlot].ChangeCardAnimation = "Show";
            cards[chosenCardSlot].ToggleGrayscale(false);
        }
        else
        {
            HeroCard.UpdateCard(linkedCard, true);
            HeroCard.LoadImage();
            HeroCard.ChangeCardAnimation = "Show";
            HeroCard.ToggleGrayscale(false);

            User.LocalUser.AttackSettings[selectedAttackDeck].TryChangeHeroId(Card.CardToSimpleCodeName(HeroCard.LinkedCard.UserCard.CodeName));
        }

        // Attack changes are tracked through AttackSettings.IsDirty in UpdateSettings. Defence
        // changes are tracked only by this flag.
        if (DefenceModeEnabled)
        {
            isDefenceDeckDirty = true;
        }
        
        chosenCardSlot = -1;
        
        CheckReadyToContinue();
    }

    /// <summary>
    /// Always saves into attack deck 0, whichever deck is selected.
    /// </summary>
    public void UpdateAttackSettingsInTutorial(Action callback = null)
    {
        UpdateSettings(0, callback);
    }

    /// <summary>
    /// Writes the filled slots, in slot order with empty slots dropped, and the hero into
    /// AttackSettings[index]. The backend is called only when those settings report themselves
    /// dirty. Otherwise onSuccess runs synchronously before this method returns.
    /// </summary>
    private void UpdateSettings(int index, Action onSuccess = null)
    {
        User.LocalUser.AttackSettings[index].TryChangeDeck(cards
            .Where(c => c.IsFilled)
            .Select(c => c.LinkedCard.UserCard.CodeName)
            .ToList());
        User.LocalUser.AttackSettings[index].TryChangeHeroId(Card.CardToSimpleCodeName(HeroCard.LinkedCard.UserCard.CodeName));

        User.LocalUser.BackendUpdateHeroesInventory();

        if (User.LocalUser.AttackSettings[index].IsDirty)
        {
            // StartCoroutine needs an active object. When the view is inactive, no delayed popup
            // is shown.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(WaitForDisplayWaitingPopupCoroutine);
            }

            PlayerAttackSettings playerAttackSettingsSecured;
            if (User.LocalUser.AttackSettings[index].ToPlayerAttackSettingsSecured(User.LocalUser, index, out playerAttackSettingsSecured))
            {
                // IsDirty is cleared before the backend replies. A failed request marks the
                // settings dirty again after its GoBack (which saves too), so the next save sends
                // them.
                User.LocalUser.AttackSettings[index].IsDirty = false;

                BackendServices.instance.UpdateSettings(
                    index,
                    playerAttackSettingsSecured,
                    () =>
                    {
                        UpdateSettingsSuccess();
                        if (onSuccess != null)
                            onSuccess();
                    },
                    () =>
                    {
                        OnUpdateSettingsFail();
                        User.LocalUser.AttackSettings[index].IsDirty = true;
                    });
            }
            else
            {
                // The settings stay dirty and onSuccess is never called, so a pending deck switch
                // or fight callback does not happen.
                Debug.LogError("Failed to conver User Attack Settings to Player Attack Settings");
            }
        }
        else
        {
            UpdateSettingsSuccess();
            if (onSuccess != null)
                onSuccess();
        }
    }

    /// <summary>
    /// Set only by AddCardToDeck in defence mode, and cleared as soon as the defence deck has been
    /// sent.
    /// </summary>
    private bool isDefenceDeckDirty = false;

    /// <summary>
    /// The deck is always stored locally under this index. It is sent to the backend only when
    /// isDefenceDeckDirty is set. Defence entries use the game card's base code name, while attack
    /// entries use the user card's code name.
    /// </summary>
    private void UpdateDefenceSettings(int index, Action onSuccess = null)
    {
        var deck = cards
            .Where(c => c.IsFilled)
            .Select(c => c.LinkedCard.GetGameCard().BaseCodeName)
            .ToList();
        User.LocalUser.DefendSettings.SetDeck(deck, index);

        if (isDefenceDeckDirty)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(WaitForDisplayWaitingPopupCoroutine);
            }

            BackendServices.instance.UpdateDefendDeck(
                deck,
                index,
                () =>
                {
                    UpdateSettingsSuccess();
                    if (onSuccess != null)
                        onSuccess();
                },
                OnUpdateSettingsFail);

            isDefenceDeckDirty = false;
        }
        else
        {
            UpdateSettingsSuccess();
            if (onSuccess != null)
                onSuccess();
        }

        // Every defence save also makes this deck the used one. For example, viewing defence deck
        // 2 and switching away records UsedDeckId 2, even with no card changes.
        if (User.LocalUser.DefendSettings.UsedDeckId != index)
        {
            User.LocalUser.DefendSettings.UsedDeckId = index;
            
            BackendServices.instance.UpdateUsedDefendDeckId(index);
        }
    }

    /// <summary>
    /// Closes the reconnecting popup only if it is the current popup, so no other popup is closed.
    /// </summary>
    private void UpdateSettingsSuccess()
    {
        StopCoroutine(WaitForDisplayWaitingPopupCoroutine);
        if (PopupWindow.instance.CurrentPopupMessage != null &&
            PopupWindow.instance.CurrentPopupMessage.popupCase == PopupCase.Reconnecting)
        {
            PopupWindow.instance.CloseCurrentPopup();
        }
    }

    /// <summary>
    /// Re-enables Next, replaces the reconnecting popup with a failure message and leaves the
    /// screen. In some window modes GoBack saves again.
    /// </summary>
    private void OnUpdateSettingsFail()
    {
        StopCoroutine(WaitForDisplayWaitingPopupCoroutine);
        PopupWindow.instance.popupCaseDict[PopupCase.Reconnecting].Close();
        nextButtonClicked = false;
        PopupWindow.Show(PopupCase.AttackSettingsUpdateFailed);
        GoBack();
    }

    private bool CheckReadyToContinue()
    {
        // Every slot, except those hidden in defence mode, must be filled for the deck to count
        // as ready.
        foreach (GUIBuildDeckBuilderCard c in cards)
        {
            // A slot whose gameObject is not yet bound is still checked, even in defence mode.
            if (DefenceModeEnabled && c.gameObject != null && !c.gameObject.activeSelf)
                continue;

            if (!c.IsFilled)
            {
                IsReadyToContinue = false;
                return false;
            }
        }

        IsReadyToContinue = true;

        return true;
    }
    

    /// <summary>
    /// The indicator shows whether any empty inventory slot could take an item the player owns. The
    /// inventory tutorial can fire only after the indicator has been updated.
    /// </summary>
    private void UpdateItemsIndicator()
    {
        IsEditItemsIndicatorVisible = CanAddAnyCard();

        TryTriggerFTUEInventoryItems();
    }
    
    /// <summary>
    /// True when an unlocked, empty hero item slot i has an owned inventory-item card that is not
    /// attached to any hero and whose slot type maps to i in slotTypeToCardSlot. Each such slot
    /// index must appear as a value in that map, or First throws.
    /// </summary>
    private bool CanAddAnyCard()
    {
        var heroItemSlotsCards = Singleton<GUIBuild>.instance.HeroInventoryItemMenu.cards;
        var linkedCards = BackendServices.instance.GetOwnedLinkedCards();

        for (var i = 0; i < heroItemSlotsCards.Count; i++)
        {
            if (!heroItemSlotsCards[i].IsInventoryItemLocked && heroItemSlotsCards[i].IsInventoryItemEmpty)
            {
                foreach (var pair in linkedCards)
                {
                    if (pair.Value.GetGameCard().category == CardCategory.InventoryItem)
                    {
                        if (pair.Value.GetGameCard().InventoryItemInitData.slotType == (Singleton<GUIBuild>.instance.HeroInventoryItemMenu.slotTypeToCardSlot.First(p => p.Value == i)).Key && !pair.Value.IsAttachedToAnyHero())
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The card and exp values are ignored, and only the indicator is recomputed.
    /// </summary>
    void OnUserCardExpChange(string card, int exp)
    {     
        UpdateItemsIndicator();
    }

    /// <summary>
    /// Triggers the inventory tutorial only while it is still pending, the indicator is showing and
    /// this view is visible.
    /// </summary>
    private void TryTriggerFTUEInventoryItems()
    {
        if (!FTUEEventsManager.instance.CanTriggerEvent(FTUEEventType.InventoryItems, true))
        {
            return;
        }

        if (IsEditItemsIndicatorVisible && IsVisible)
        {
            FTUEEventsManager.instance.TryTriggerEvent(FTUEEventType.InventoryItems);
        }
    }
}
