/*
 * Shows one card in a card collection screen and keeps it in step with a bound LinkedCard.
 * UpdateThis binds a card: it resets every badge and button, moves its event handlers from the old
 * card to the new one, then redraws the deck badge, grayscale, item bonus, storage count, buttons
 * and experience bar. Later events from the LinkedCard call the same handlers again. Taps and
 * button clicks go to the CardsCollectionMenu reached through the container, so SetContainer must
 * run before UpdateThis or any click. Bindable properties push each change through NotifyProperty,
 * and the generator map gives localization keys explaining taps on inactive buttons.
 */
using Core;
using Core.Enums;
using Core.Models;
using Core.Settings;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CollectionCard : GUIBuildViewModel, IInactiveButtonClickHandler
{
    /// <summary>
    /// Badge shown when the card is in the currently selected attack or defence deck, or is in the
    /// user's inventory for item cards; it is hidden when the card is attached to a hero.
    /// </summary>
    public UIPro.ProImage usedInDeckImage;
    public Transform buttonsContainer;
    public UIPro.ProButton infoButton;
    public UIPro.ProButton compareButton;
    public UIPro.ProButton evolveButton;
    public UIPro.ProButton placeButton;
    public TextMeshProUGUI spawnedAmountLabel;

    public UIPro.ProImage attachedToHeroImage;
    public UIPro.ProImage itemBonusIconImage;
    public UIPro.ProImage cardBackImage;
    public UIPro.ProImage newCardIndicatorBandImage;
    public TextMeshProUGUI upgradeCostLabel;
    public TextMeshProUGUI itemBonusText;
    /// <summary>
    /// True when the bound card's codeName is the "empty" sentinel; it blocks clicks, EnableCard
    /// and the experience bar, and hides the image and border.
    /// </summary>
    public bool isEmpty;
    public LinkedCard linkedCard;       
    
    private Sprite usedInDefenceDeckIcon;
    private Sprite usedInAttackDeckIcon;    
    /// <summary>
    /// Set by SetContainer and read through DataLongListt.CardsCollectionMenu by UpdateThis, the
    /// deck handler and every click handler, so it must be assigned before any of them runs.
    /// </summary>
    private GUIBuildCardsCollectionDoubleCard container;
    private GameObject thisGameObject;
    private GUICardBase cardBase;
    private CollectionCardReferenceContainer referenceContainer;
    
    

    /// <summary>
    /// Maps a button key to a function that returns the localization key explaining why that
    /// inactive button can't be used; built in Awake and set to null on Dispose.
    /// </summary>
    protected Dictionary<string, Func<string>> inactiveClickKeyGenerators;

    private Sprite UsedInDefenceDeckIcon
    {
        // Loaded from the AssetPool on first use and cached in the backing field; the attack icon
        // below works the same way.
        get { return usedInDefenceDeckIcon ?? (usedInDefenceDeckIcon = AssetPool.Load<Sprite>("DefenceDeck", AssetType.CardImagePart)); }
    }
    private Sprite UsedInAttackDeckIcon
    {
        get { return usedInAttackDeckIcon ?? (usedInAttackDeckIcon = AssetPool.Load<Sprite>("AttackDeck", AssetType.CardImagePart)); }
    }
    /// <summary>
    /// State names written into the bindable animation properties to play the show or hide
    /// transition of the button panel.
    /// </summary>
    private const string showButtonAnimation = "Show";
    private const string hideButtonAnimation = "Hide";

    private string packageName;
    private Rarity rarity;
    private bool cardEnabled;
    private string levelUpButtonAnimation;
    private string infoButtonAnimation;
    private string compareButtonAnimation;
    /// <summary>
    /// Gates CardOnClick only; UpdateThis sets it to !isEmpty, and it is separate from the bindable
    /// CardEnabled.
    /// </summary>
    private bool enabled = true;

    /// <summary>
    /// Caches the child GUICardBase used by nearly every update, and builds the key generators
    /// before any inactive tap can be resolved.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        cardBase = gameObject.GetComponentInChildren<GUICardBase>();
        referenceContainer = gameObject.GetComponent<CollectionCardReferenceContainer>();
        SetupKeyGenerators();
    }

    public void SetContainer(GUIBuildCardsCollectionDoubleCard container)
    {
        this.container = container;
    }

    /// <summary>
    /// Finalizer that detaches three linkedCard handlers and drops the generator map.
    /// </summary>
    ~CollectionCard()
    {
        if (linkedCard != null)
        {
            linkedCard.onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged -= OnIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged;
            linkedCard.onCardUpdated -= UpdateThis;
            linkedCard.onExperienceChanged -= UpdateExpInfo;
        }
        inactiveClickKeyGenerators = null;
    }    

    public Dictionary<string, Func<string>> InactiveClickKeyGenerators
    {
        get { return inactiveClickKeyGenerators; }
    }

    /// <summary>
    /// Detaches all four linkedCard handlers, including the spawned-amount one, before the base
    /// teardown.
    /// </summary>
    public override void Dispose()
    {
        if (linkedCard != null)
        {
            linkedCard.onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged -= OnIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged;
            linkedCard.onCardUpdated -= UpdateThis;
            linkedCard.onExperienceChanged -= UpdateExpInfo;
            linkedCard.onSpawnedAmountChanged -= UpdateSpawnedCount;
        }
        inactiveClickKeyGenerators = null;

        base.Dispose();
    }

    /// <summary>
    /// Rebinds the view. SetDefaultValues comes first so the later steps only switch on what
    /// applies to the new card. Handlers are removed from the previous card before being added, so
    /// rebinding the same card, as the onCardUpdated event does, still leaves exactly one
    /// subscription per event.
    /// </summary>
    public void UpdateThis(LinkedCard newLinkedCard)
    {  
        SetDefaultValues();
        // Cards whose codeName is "empty" act as blank slots.
        isEmpty = newLinkedCard.Card.codeName == "empty";
        newCardIndicatorBandImage.gameObject.SetActive(newLinkedCard.IsNewCard);
        
        var newGameCard = newLinkedCard.GetGameCard();

        if (linkedCard != null)
        {
            linkedCard.onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged -= OnIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged;
            linkedCard.onCardUpdated -= UpdateThis;
            linkedCard.onExperienceChanged -= UpdateExpInfo;
            linkedCard.onSpawnedAmountChanged -= UpdateSpawnedCount;
        }
        
        linkedCard = newLinkedCard;

        linkedCard.onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged += OnIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged;
        linkedCard.onCardUpdated += UpdateThis;
        linkedCard.onExperienceChanged += UpdateExpInfo;
        // Only buildings get the spawned-amount handler, which matches the condition ClearEvents
        // uses to remove it.
        if (newGameCard != null && newGameCard.category == CardCategory.Building)
        {
            linkedCard.onSpawnedAmountChanged += UpdateSpawnedCount;
        }

        // Calls the handler once with the current flags so the deck badge and enabled state are
        // right before any change event fires.
        OnIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged(linkedCard.AttackDecks, linkedCard.IsAvailableForCompare, linkedCard.AttachedToHero);

        // Runs after the deck handler, so unowned cards stay gray outside compare mode; in compare
        // mode the availability-based grayscale set just above is kept.
        if (!linkedCard.IsOwned && !this.container.DataLongListt.CardsCollectionMenu.IsComparingCards)
        {
            cardBase.ToggleGrayscale(true, false, true);
        }

        enabled = !isEmpty;

        // Empty slots publish "empty" as PackageName and keep their previous Rarity.
        if (isEmpty)
        {
            PackageName = newLinkedCard.Card.codeName;
        }
        else
        {
            PackageName = linkedCard.GetCardPackageName();
            Rarity = newLinkedCard.Card.rarity;
        }


        cardBase.UpdateWithGameCard(newGameCard, false, false);
        // Non-forced, so it only switches the animations to Hide when the panel is active.
        HideButtons(false);

        UpdateCardIsHidden();
        
        UpdateItemBonusInfo();
        UpdateSpawnedCount();
        UpdateButtons();
        UpdateVisibilities();
        // Falls back to 0 experience when the card has no UserCard.
        UpdateExpInfo(linkedCard != null && linkedCard.UserCard != null ? linkedCard.UserCard.Experience : 0.0);

    }    

    /// <summary>
    /// Applies the card image material only when MaterialsManager has a grayscale material
    /// registered under PackageName; otherwise it just logs the name.
    /// </summary>
    public void UpdateCardImage()
    {
        if (isEmpty)
        {
            return;
        }

        Material mat;
        if (PersistentSingleton<MaterialsManager>.instance.cardsMaterialsGrayScaleOn.TryGetValue(PackageName, out mat))
            cardBase.SetImageMaterial(PackageName);
        else
            Debug.Log("ImageMaterial is null for: " + PackageName);
    }

    /// <summary>
    /// Decides whether the card counts as used, then applies mode-specific enabling. With no window
    /// parameters the attack deck is assumed; otherwise the edited deck type picks the attack or
    /// defence flags, indexed by the static selected deck index. For inventory items, membership in
    /// the user's inventory replaces the deck flag.
    /// </summary>
    public void OnIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged(bool[] attackDecks, bool isAvailableForCompare, string attachedToHero)
    {
        bool isCardUsed;
        bool isAttackDeck;

        if (container.DataLongListt.CardsCollectionMenu.windowModeParameters != null)
        {
            // Cast with "as" to AlbumWindowModeParameters; the editedDeckType read next relies on
            // that type.
            var parameters = (container.DataLongListt.CardsCollectionMenu.windowModeParameters as GUIBuildCardsCollectionMenu.AlbumWindowModeParameters);
            isAttackDeck = (parameters.editedDeckType == GUIBuildDeckBuilderMenu.DeckType.Attack);
        }
        else
        {
            isAttackDeck = true;
        }

        if (isAttackDeck)
            isCardUsed = attackDecks[GUIBuildDeckBuilderMenu.selectedAttackDeck];
        else
            isCardUsed = linkedCard.DefenceDecks[GUIBuildDeckBuilderMenu.selectedDefenceDeck];

        var gameCard = linkedCard.GetGameCard();
        if (gameCard != null && gameCard.category == CardCategory.InventoryItem)
        {
            isCardUsed = PersistentSingleton<BackendServices>.instance.User.Inventory.ContainsItem(Card.CardToSimpleCodeName(gameCard.codeName));
        }

        usedInDeckImage.gameObject.SetActive(isCardUsed);
        if (isCardUsed && gameCard != null)
            usedInDeckImage.sprite = (gameCard.category == CardCategory.Building) ? UsedInDefenceDeckIcon : UsedInAttackDeckIcon;

        // Modes are checked in this order: choosing a card for a deck, comparing, choosing an
        // item, otherwise plain browsing.
        if (container.DataLongListt.CardsCollectionMenu.IsChoosingCardToDeck)
        {
            // Selectable only if owned and not already used; an owned card already in the selected
            // attack deck ends up disabled and gray.
            CardEnabled = !isCardUsed && linkedCard.IsOwned;
            cardBase.ToggleGrayscale(isCardUsed, false, true);
        }
        else if (container.DataLongListt.CardsCollectionMenu.IsComparingCards)
        {
            cardBase.ToggleGrayscale(!isAvailableForCompare, false, true);
            CardEnabled = isAvailableForCompare;
        }
        else if (container.DataLongListt.CardsCollectionMenu.windowModeParameters != null && ((GUIBuildCardsCollectionMenu.AlbumWindowModeParameters)container.DataLongListt.CardsCollectionMenu.windowModeParameters).handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ChoosingItemToDeck)
        {
            cardBase.ToggleGrayscale(!isAvailableForCompare, false, true);
            CardEnabled = isAvailableForCompare;
        }
        else
        {
            // Plain browsing: EnableCard clears grayscale only for owned, non-empty cards.
            EnableCard();
        }

        attachedToHeroImage.gameObject.SetActive(linkedCard.IsAttachedToAnyHero());
        if (linkedCard.IsAttachedToAnyHero())
        {
            // Icon asset name is "HeroIcon" followed by the attachedToHero string; the hero badge
            // replaces the deck badge.
            attachedToHeroImage.sprite = AssetPool.Load<Sprite>("HeroIcon"+ attachedToHero, AssetType.HeroIconImage);
            usedInDeckImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The spawned-amount handler is removed only for buildings, matching the condition under which
    /// UpdateThis added it.
    /// </summary>
    public void ClearEvents()
    {
        if (linkedCard != null)
        {
            linkedCard.onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged -= OnIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged;
            linkedCard.onCardUpdated -= UpdateThis;
            linkedCard.onExperienceChanged -= UpdateExpInfo;
            if (linkedCard.GetGameCard() != null && linkedCard.GetGameCard().category == CardCategory.Building)
            {
                linkedCard.onSpawnedAmountChanged -= UpdateSpawnedCount;
            }
        }
    }

    /// <summary>
    /// Returns the view to a blank slot: handlers detached, binding dropped, image material cleared
    /// and deck badge hidden. PackageName "empty" matches the codeName sentinel.
    /// </summary>
    public void Clear()
    {
        ClearEvents();
        linkedCard = null;
            linkedCard = null;
        PackageName = "empty";

        cardBase.SetImageMaterial(null);
            
        isEmpty = true;
        usedInDeckImage.gameObject.SetActive(false);

    }

    public void HideCardBase()
    {
        cardBase.SetBorderVisiblity(false);
        cardBase.SetCardImageVisiblity(false);
        cardBase.SetManaVisiblity(false);
    }

    /// <summary>
    /// Ignored for empty slots, since enabled is false for them.
    /// </summary>
    public void CardOnClick()
    {
        if (enabled)
        {
            container.DataLongListt.CardsCollectionMenu.CardOnClick(this);
        }
    }

    /// <summary>
    /// Hidden or face-down cards only show a floating message with the level and localized name of
    /// the arena that unlocks them. Otherwise a new card is marked old (band hidden, status stored
    /// in CardsStatuses, flag cleared, level-up indicators refreshed), and then the button panel is
    /// shown with the Show animation.
    /// </summary>
    public void OnCardSelect()
    {
        if (linkedCard.IsCardHidden() || linkedCard.IsCardFacedDown())
        {
            var arena = PersistentSingleton<Core.InitData.InitDataManager>.instance.Arenas.Find(arena => arena.arenaCodeName == linkedCard.AvailableSinceArena);
            FloatingText.instance.Show(string.Format(LocalizationService.Instance.Get("CARD_WILL_BE_AVAILABLE_1.1.0"), arena.level, LocalizationService.Instance.Get(linkedCard.AvailableSinceArena.ToUpper())));
        }
        else
        {
            if ( linkedCard.IsNewCard)
            {
                newCardIndicatorBandImage.gameObject.SetActive(false);
                PersistentSingleton<CardsManager>.instance.CardsStatuses.SetCardOld(linkedCard.Card.BaseCodeName);
                linkedCard.IsNewCard = false;
                Singleton<GUIBuild>.instance.Cards.UpdateCardsLevelUpIndicators();
            }
            buttonsContainer.gameObject.SetActive(true);
            LevelUpButtonAnimation = showButtonAnimation;
            InfoButtonAnimation = showButtonAnimation;
            CompareButtonAnimation = showButtonAnimation;
        }
    }

    public void OnCardDeselect()
    {
        HideButtons();
        EnableCard();

    }

    /// <summary>
    /// Does nothing when the panel is already inactive in the hierarchy. force deactivates it at
    /// once; otherwise only the Hide animation states are set and the object stays active.
    /// </summary>
    public void HideButtons(bool force = false)
    {
        if (buttonsContainer.gameObject.activeInHierarchy)
        {
            if ( force == true)
            {
                buttonsContainer.gameObject.SetActive(false);
            }
            else
            { 
                LevelUpButtonAnimation = hideButtonAnimation;
                InfoButtonAnimation = hideButtonAnimation;
                CompareButtonAnimation = hideButtonAnimation;
            }
        }
    }

    /// <summary>
    /// Each click handler closes the panel before handing off to the menu; CompareOnClick passes
    /// this view, while the others pass the LinkedCard.
    /// </summary>
    public void LevelUpOnClick()
    {
        buttonsContainer.gameObject.SetActive(false);
        container.DataLongListt.CardsCollectionMenu.HandleLevelUpOnClick(linkedCard);
    }

    public void InfoOnClick()
    {
        buttonsContainer.gameObject.SetActive(false);
        container.DataLongListt.CardsCollectionMenu.HandleInfoOnClick(linkedCard);
    }

    public void CompareOnClick()
    {
        buttonsContainer.gameObject.SetActive(false);
        container.DataLongListt.CardsCollectionMenu.HandleCompareOnClick(this);
    }

    public void PlaceOnClick()
    {
        buttonsContainer.gameObject.SetActive(false);
        container.DataLongListt.CardsCollectionMenu.OnPlaceClick(linkedCard);
    }

    /// <summary>
    /// Disables the card and always grays it, whatever it owns.
    /// </summary>
    public void DisableCard()
    {
        CardEnabled = false;
        cardBase.ToggleGrayscale(!CardEnabled, false, true);
    }

    /// <summary>
    /// Marks the card enabled, but clears grayscale only for owned cards, so unowned ones stay gray
    /// from UpdateThis.
    /// </summary>
    public void EnableCard()
    {
        if (isEmpty)
        {
            return;
        }
        CardEnabled = true;
        if (linkedCard.IsOwned)
        {
            cardBase.ToggleGrayscale(!CardEnabled, false, true);
        }
    }

    public void DisableButtonsPanel()
    {
        buttonsContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Info and compare only work while a card is bound.
    /// </summary>
    private void UpdateButtons()
    {
        infoButton.interactable = compareButton.interactable = linkedCard != null;
    }

    private void UpdateVisibilities()
    {
        cardBase.SetCardImageVisiblity(isEmpty == false);
        cardBase.SetBorderVisiblity(isEmpty == false);
    }

    /// <summary>
    /// Handler for onExperienceChanged and the last step of UpdateThis. The bar is hidden for
    /// unowned cards and empty slots. Below max rarity, the requirement comes from XpCardCosts at
    /// the next rarity index: with xpEvolveCost 100 and newExp 250.7, progress is truncated to 250,
    /// 250/100 = 2.5 is at least 1, so evolve becomes interactable.
    /// </summary>
    private void UpdateExpInfo(double newExp)
    {
        if (!linkedCard.IsOwned)
        {
            cardBase.SetExpProgressVisibility(false);
            return;

        }
        cardBase.SetExpProgressVisibility(isEmpty == false);
        if (isEmpty)
        {
            return;
        }

        // Uses the numeric Rarity value against the count of declared names minus one, so the last
        // declared rarity counts as max; with five names, value 4 takes the MAX branch.
        if ((int)linkedCard.Card.rarity < Enum.GetNames(typeof(Rarity)).Length - 1)
        {
            var xpReq = PersistentSingleton<Core.InitData.InitDataManager>.instance.XpCardCosts[(int)linkedCard.Card.rarity + 1].xpEvolveCost;
            var expProgress = (int)newExp;
            cardBase.SetExpProgress(expProgress, xpReq);
            evolveButton.interactable = (float)expProgress / (float)xpReq >= 1;

            // Cost text is the next rarity's evolveGoldCost followed by a TextMeshPro gold sprite
            // tag.
            upgradeCostLabel.text = PersistentSingleton<Core.InitData.InitDataManager>.instance.XpCardCosts[(int)linkedCard.Card.rarity + 1].evolveGoldCost + "<sprite name=goldCurrencyIcon>";
        }
        else
        {
            cardBase.SetExpProgressProgress(1f);
            cardBase.SetExpProgressText(LocalizationService.Instance.Get("OTHER_MAX").ToUpper());
            evolveButton.interactable = false;
            upgradeCostLabel.text = LocalizationService.Instance.Get("OTHER_MAX").ToUpper();
        }
    }

    private void UpdateStorageComponentsVisibility()
    {
        UpdatePlaceButtonVisibility();
    }

    /// <summary>
    /// The flag is false only in the storage view, for an owned building. In that case the place
    /// button and spawned count are shown and compare is hidden; in every other case the method
    /// returns after the toggles.
    /// </summary>
    private void UpdatePlaceButtonVisibility()
    {
        var showUpIfShouldBeShown = !container.DataLongListt.CardsCollectionMenu.IsShownAsStorage || linkedCard.GetGameCard().category != CardCategory.Building || linkedCard.IsOwned == false;
        placeButton.gameObject.SetActive(!showUpIfShouldBeShown);
        compareButton.gameObject.SetActive(showUpIfShouldBeShown);
        spawnedAmountLabel.gameObject.SetActive(!showUpIfShouldBeShown);
        if (showUpIfShouldBeShown)
        {
            return;
        }

        // c is the unlock count for this building at the player's level (level 1 reads index 0),
        // and s counts placed defend entities with the same base code name. For example, c = 3 and
        // s = 1 gives "x 2/3".
        var c = PersistentSingleton<Core.InitData.InitDataManager>.instance.PlayerLevels[User.LocalUser.Level - 1].buildingUnlocks.First(building => building.packageName == linkedCard.GetGameCard().PackageName).count;
        var s = User.LocalUser.DefendSettings.Entities.FindAll(entity => Card.CardToBaseCodeName(entity.CodeName) == Card.CardToBaseCodeName(linkedCard.Card.codeName)).Count;
        spawnedAmountLabel.text = "x " + (c - s) + "/" + c;
    }

    /// <summary>
    /// The bonus badge shows only for owned cards with inventory item data. The icon is chosen by
    /// bonus type, and the value is rounded to 4 decimals and scaled to a percentage, so 0.25 shows
    /// "+25%".
    /// </summary>
    private void UpdateItemBonusInfo()
    {
        var isVisible = linkedCard.GetGameCard().InventoryItemInitData != null && linkedCard.IsOwned;
        itemBonusIconImage.gameObject.SetActive(isVisible);
        if (isVisible)
        {
            var bonus = linkedCard.GetGameCard().InventoryItemInitData.bonusType;
            switch (bonus)
            {
                case InventoryItemBonusType.HeroDMGPercBonus:
                    itemBonusIconImage.sprite = AssetPool.Load<Sprite>("IconHeroDmg", AssetType.ItemBonusIcons);
                    break;
                case InventoryItemBonusType.HeroHPPercBonus:
                    itemBonusIconImage.sprite = AssetPool.Load<Sprite>("IconHeroHP", AssetType.ItemBonusIcons);
                    break;
                case InventoryItemBonusType.UnitsDMGPercBonus:
                    itemBonusIconImage.sprite = AssetPool.Load<Sprite>("IconMinionDmg", AssetType.ItemBonusIcons);
                    break;
                case InventoryItemBonusType.UnitsHPPercBonus:
                    itemBonusIconImage.sprite = AssetPool.Load<Sprite>("IconMinionHP", AssetType.ItemBonusIcons);
                    break;
                // Unknown bonus types log an error and keep the previous sprite, but the
                // percentage text is still written.
                default:
                    Debug.LogError("Unknown InventoryItemBonusType: " + bonus);
                    break;
            }
            itemBonusText.text = string.Format("+{0}%", GameMath.RoundFloat(linkedCard.GetGameCard().InventoryItemInitData.bonus, 4) * 100.0f);
        }
    }

    /// <summary>
    /// Handler for onSpawnedAmountChanged; it recomputes the storage visibility and count.
    /// </summary>
    private void UpdateSpawnedCount()
    {
        UpdateStorageComponentsVisibility();
    }

    /// <summary>
    /// The card back shows for face-down cards. The experience bar is visible unless the card is
    /// face down and not hidden. Hidden cards turn on the SET_ALPHA_TO_COLOR material keyword, and
    /// all others turn it off. UpdateThis ignores the returned hidden flag.
    /// </summary>
    private bool UpdateCardIsHidden()
    {
        cardBackImage.gameObject.SetActive(linkedCard.IsCardFacedDown());

        cardBase.expProgresBar.SetActive(!linkedCard.IsCardFacedDown() || linkedCard.IsCardHidden() );

            if (linkedCard.IsCardHidden())
        {
            cardBase.EnableCardImageMaterialKeyword("SET_ALPHA_TO_COLOR");
        }
        else
        {
            cardBase.DisableCardImageMaterialKeyword("SET_ALPHA_TO_COLOR");
        }
        
        return linkedCard.IsCardHidden();
    }
   
    private void OnInfoChanged()
    {

    }

    #region property for binding
    /// <summary>
    /// Each bindable setter stores the value and then publishes it under its own name string, which
    /// must match the name the binding listens for.
    /// </summary>
    public string PackageName
    {
        get { return packageName; }
        set
        {
            packageName = value;
            NotifyProperty("PackageName", PackageName);
        }
    }

    public Rarity Rarity
    {
        get { return rarity; }
        set
        {
            rarity = value;
            NotifyProperty("Rarity", Rarity);
        }
    }

    public bool CardEnabled
    {
        get { return cardEnabled; }
        set
        {
            cardEnabled = value;
            NotifyProperty("CardEnabled", CardEnabled);
        }
    }

    public string LevelUpButtonAnimation
    {
        get { return levelUpButtonAnimation; }
        set
        {
            levelUpButtonAnimation = value;
            NotifyProperty("LevelUpButtonAnimation", LevelUpButtonAnimation);
        }
    }

    public string InfoButtonAnimation
    {
        get { return infoButtonAnimation; }
        set
        {
            infoButtonAnimation = value;
            NotifyProperty("InfoButtonAnimation", InfoButtonAnimation);
        }
    }

    public string CompareButtonAnimation
    {
        get { return compareButtonAnimation; }
        set
        {
            compareButtonAnimation = value;
            NotifyProperty("CompareButtonAnimation", CompareButtonAnimation);
        }
    }
    #endregion

    #region inactive buttons key generation

    /// <summary>
    /// Delegates to GUIViewModel.ResolveInactiveButtonClick with the given button key and generator
    /// map.
    /// </summary>
    public string GetInactiveClickKey(string buttonKey, Dictionary<string, Func<string>> generatorsDictionary)
    {
        return GUIViewModel.ResolveInactiveButtonClick(buttonKey, generatorsDictionary);
    }

    /// <summary>
    /// Creates a new dictionary on each call, so repeated calls don't hit duplicate-key errors from
    /// Add.
    /// </summary>
    public void SetupKeyGenerators()
    {
        inactiveClickKeyGenerators = new Dictionary<string, Func<string>>();
        inactiveClickKeyGenerators.Add("FT_CollectionCard_CollectionCard", HandleCardInactiveClick);
        inactiveClickKeyGenerators.Add("FT_CollectionCard_LevelUp", HandleEvolveInactiveClick);
    }

    /// <summary>
    /// Picks a message key for a tap on this inactive card based on the window mode parameters.
    /// When no specific reason applies, or there are no parameters, it returns the inherited
    /// genericInactiveClickKey.
    /// </summary>
    string HandleCardInactiveClick()
    {
        var collectionMenu = container.DataLongListt.CardsCollectionMenu;
        var parameters = (collectionMenu.windowModeParameters as GUIBuildCardsCollectionMenu.AlbumWindowModeParameters);
        if (parameters != null)
        {
            if (parameters.handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ComparingCardsFromAlbum || (parameters.handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ComparingCardsFromDeck && collectionMenu.CurrentFilter == GUIBuildCardsCollectionMenu.Filter.Attack))
            {
                if (parameters.chosenCard == linkedCard)
                {
                    return "FT_CHOOSE_CARD_SAME_CARD";
                }
                // A category mismatch gives a message only when the chosen card is a spell or a
                // unit; any other mismatch falls through to the generic key.
                if (parameters.chosenCard.GetGameCard().category != linkedCard.GetGameCard().category)
                {
                    if (parameters.chosenCard.GetGameCard().category == CardCategory.Spell)
                    {
                        return "FT_CHOOSE_CARD_SPELL_ONLY";
                    }
                    else if (parameters.chosenCard.GetGameCard().category == CardCategory.Unit)
                    {
                        return "FT_CHOOSE_CARD_UNITS_ONLY";
                    }
                }
            }
            else if (parameters.handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ComparingCardsFromDeck)
            {
                if (collectionMenu.CurrentFilter == GUIBuildCardsCollectionMenu.Filter.Heroes || collectionMenu.CurrentFilter == GUIBuildCardsCollectionMenu.Filter.Items)
                {
                    if (parameters.chosenCard == linkedCard)
                    {
                        return "FT_CHOOSE_CARD_SAME_CARD";
                    }
                }
            }
            else if (parameters.handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ChoosingCardToDeck)
            {
                // Deck membership is checked before ownership, so an unowned card already in the
                // deck reports FT_CARD_ALREADY_IN_DECK.
                if (parameters.editedDeckType == GUIBuildDeckBuilderMenu.DeckType.Defence && linkedCard.IsUsedInDefenceDeck(parameters.selectedDeckIndex))
                {
                    return "FT_CARD_ALREADY_IN_DECK";
                }
                else if (parameters.editedDeckType == GUIBuildDeckBuilderMenu.DeckType.Attack && linkedCard.IsUsedInAttackDeck(parameters.selectedDeckIndex))
                {
                    return "FT_CARD_ALREADY_IN_DECK";
                }
                else if (!linkedCard.IsOwned)
                {
                    return "FT_CARD_NOT_OWNED";
                }
            }
            else if (parameters.handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ChoosingHeroToDeck)
            {
                if (parameters.chosenCard == linkedCard)
                {
                    return "FT_CARD_ALREADY_IN_DECK";
                }
                else if(linkedCard.IsUsedInAttackDeck(parameters.selectedDeckIndex) && linkedCard.IsUsedInDefenceDeck(parameters.selectedDeckIndex))
                {
                    return "FT_CARD_ALREADY_IN_DECK";
                }
                else if (!linkedCard.IsOwned)
                {
                    return "FT_CARD_NOT_OWNED";
                }
            }
            else if (parameters.handleMethod == GUIBuildCardsCollectionMenu.WindowMode.ChoosingItemToDeck)
            {
                // Checks run in this order: wrong slot type, then in use (attached to any hero or
                // already chosen), then not owned.
                if (linkedCard.GetGameCard().InventoryItemInitData.slotType != parameters.inventoryItemSlotType)
                {
                    return "FT_CHOOSE_CARD_INVALID_ITEM_TYPE";
                }
                else if (linkedCard.IsAttachedToAnyHero() || parameters.chosenCard == linkedCard)
                {
                    return "FT_CHOOSE_CARD_ITEM_IN_USE";
                }
                else if (!linkedCard.IsOwned)
                {
                    return "FT_CARD_NOT_OWNED";
                }
            }
        }
        return genericInactiveClickKey;
    }

    /// <summary>
    /// The reasons are checked in order: max rarity, then too little experience, then not owned.
    /// The requirement is set to 1 at max rarity so the next-rarity lookup isn't made. For example,
    /// a requirement of 100 with 40 experience gives 0.4, which returns the not-enough-exp key.
    /// </summary>
    string HandleEvolveInactiveClick()
    {
        var requiredEvolveXp = linkedCard.IsMaxRarity() ? 1 : PersistentSingleton<Core.InitData.InitDataManager>.instance.XpCardCosts[(int)linkedCard.Card.rarity + 1].xpEvolveCost;
        var experience = linkedCard != null && linkedCard.UserCard != null ? linkedCard.UserCard.Experience : 0.0;
        var evolveProgress = (float)(experience / requiredEvolveXp);

        if ((int)linkedCard.Card.rarity >= Enum.GetNames(typeof(Rarity)).Length - 1)
        {
            return "FT_CARD_EVOLVE_MAX_LEVEL_REACHED";
        }
        else if (evolveProgress < 1)
        {
            return "FT_CARD_EVOLVE_NOT_ENOUGH_EXP";
        }
        else if (!linkedCard.IsOwned)
        {
            return "FT_CARD_NOT_OWNED";
        }
        else
        {
            return genericInactiveClickKey;
        }
    }

    #endregion
    /// <summary>
    /// Resets buttons and badges to a blank state before a rebind. The info button stays visible
    /// but can't be used, while the compare and place buttons are hidden.
    /// </summary>
    void SetDefaultValues()
    {
        infoButton.interactable = false;

        compareButton.interactable = false;
        evolveButton.interactable = false;

        compareButton.gameObject.SetActive(false);

        placeButton.gameObject.SetActive(false);
        attachedToHeroImage.gameObject.SetActive(false);
        itemBonusIconImage.gameObject.SetActive(false);
        cardBackImage.gameObject.SetActive(false);
        newCardIndicatorBandImage.gameObject.SetActive(false);
        spawnedAmountLabel.gameObject.SetActive(false);

        upgradeCostLabel.text = string.Empty;
        itemBonusText.text = string.Empty;
    }
}
