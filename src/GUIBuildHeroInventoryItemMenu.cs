/*
 * Drives the hero inventory panel, which has four equipment slot cards (robe, wand, ring, amulet)
 * for the hero of the selected attack deck. Init builds the slot cards once, and
 * RefreshChosenHeroAndHisItems rebuilds their contents from the hero's inventory. The click
 * handlers route to the shared card preview window or to the cards menu. Removing an item goes
 * through ClearCardSlot and AddCardToDeck, which record the change in the local user inventory.
 * chosenCardSlot is the state shared between these steps: it holds the slot being edited, and -1
 * means none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Enums;
using Core.InitData;
using Foundation;
using Foundation.Databinding;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Serialization;
using UIPro;


public class GUIBuildHeroInventoryItemMenu : GUIBuildViewModel
{
    public Sprite emptySlotRobe;
    public Sprite emptySlotWand;
    public Sprite emptySlotRing;
    public Sprite emptySlotAmulet;

    public GUIBuildHeroInventoryMenuSetsInfoWindow setsInfoWindow;

    /// <summary>
    /// Slot cards in the order Init adds them; every lookup indexes this list by a
    /// slotTypeToCardSlot value.
    /// </summary>
    public ObservableCollection<GUIBuildDeckBuilderInventoryItemCard> cards = new ObservableCollection<GUIBuildDeckBuilderInventoryItemCard>();
    private string setStatusText;
    public string SetStatusText
    {
        get { return setStatusText;  }
        set
        {
            setStatusText = value;
            // The property name string must match the binding name for the bound UI to pick up the
            // new text.
            NotifyProperty("SetStatusText", SetStatusText);
        }
    }

    /// <summary>
    /// Maps each slot type to its index in cards. HandleChangeOnClick and AddCardToDeck reverse it
    /// with First, which throws InvalidOperationException for an index with no entry.
    /// </summary>
    public Dictionary<InventoryItemSlotType, int> slotTypeToCardSlot = new Dictionary<InventoryItemSlotType, int>
    {
        { InventoryItemSlotType.Robe, 0 },
        { InventoryItemSlotType.Wand, 1 },
        { InventoryItemSlotType.Ring, 2 },
        { InventoryItemSlotType.Amulet, 3 }
    };

    /// <summary>
    /// Per-refresh flags: a slot still true after the inventory pass has no item and is shown
    /// empty.
    /// </summary>
    private Dictionary<InventoryItemSlotType, bool> dirtySlotsForRefresh = new Dictionary<InventoryItemSlotType, bool>()
    {
        { InventoryItemSlotType.Robe, true },
        { InventoryItemSlotType.Wand, true },
        { InventoryItemSlotType.Ring, true },
        { InventoryItemSlotType.Amulet, true }
    };

    private bool isInit;
    private bool nextButtonClicked;
    private int chosenCardSlot;
    private KeyValuePair<string, LinkedCard>[] inventoryItemCards;
    private LinkedCard heroLinkedCard;

    private const int heroCardSlot = -10;
    private const int inventoryItemCardsCount = 4;

    /// <summary>
    /// Show here only posts the disabled message, so this effectively runs the one-time Init and
    /// then Hide.
    /// </summary>
    public void Preinit()
    {
        Show();
        Init();
        Hide();
    }
    public void HandleInfoOnClick(LinkedCard linkedCard, int cardSlot)
    {
        Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowCardInfo(linkedCard);
    }

    public void HandleChangeOnClick(LinkedCard linkedCard, int cardSlot)
    {
        // Remembers the slot being changed so the reverse lookup below and a later AddCardToDeck
        // know which slot is meant.
        chosenCardSlot = cardSlot;
        
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(
        GUIBuildViewModelType.CardsMenu,
            new GUIBuildCardsCollectionMenu.AlbumWindowModeParameters(GUIBuildCardsCollectionMenu.WindowMode.ChoosingItemToDeck)
              {
                  chosenGameCardForDeckBuildingProcess = null,
                  chosenCard = linkedCard,
                  inventoryItemSlotType = slotTypeToCardSlot.First(pair => pair.Value == chosenCardSlot).Key
              });
    }

    public void HandleRemoveOnClick(LinkedCard linkedCard, int cardSlot)
    {
        // Order matters: ClearCardSlot records the Remove in the local inventory before the
        // refresh re-reads that inventory to redraw every slot.
        ClearCardSlot(cardSlot);
        linkedCard.AttachedToHero = string.Empty;
        HideButtonsInAllCards();
        RefreshChosenHeroAndHisItems();
    }

    /// <summary>
    /// Hides the buttons on every slot card except the one passed in; with the default null, all
    /// cards are hidden.
    /// </summary>
    public void HideButtonsInAllCards(GUIBuildDeckBuilderCard card = null)
    {
        foreach (var guiBuildDeckBuilderInventoryItemCard in cards)
        {
            if (guiBuildDeckBuilderInventoryItemCard == card)
            {
                continue;
            }
            guiBuildDeckBuilderInventoryItemCard.HideButtons();
        }
    }

    public void HideAllButtonsInCards()
    {
        foreach (var guiBuildDeckBuilderInventoryItemCard in cards)
        {
            guiBuildDeckBuilderInventoryItemCard.HideButtons();
        }
    }

    public override void HideAll()
    {
        foreach (GUIBuildDeckBuilderInventoryItemCard guiBuildDeckBuilderInventoryItemCard in cards)
        {
            // Unlike the other hide helpers, this passes true to HideButtons before the base
            // HideAll runs.
            guiBuildDeckBuilderInventoryItemCard.HideButtons(true);
        }
        base.HideAll();
    }

    public override void Show()
    {
        // Does not call base.Show; it only shows a floating message and logs a warning.
        FloatingText.instance.Show("Items menu is disabled!");
        Debug.LogWarning("Items menu is disabled! Shouldn't try to show it!");
    }

    public override void Hide()
    {
        HideButtonsInAllCards();
        base.Hide();
    }

    public void RefreshChosenHeroAndHisItems()
    {
        // Re-reads the hero from the selected attack deck each time, so switching decks changes
        // whose items are shown.
        heroLinkedCard = PersistentSingleton<BackendServices>.instance.LinkedCards[Card.CardToBaseCodeName(User.LocalUser.AttackSettings[GUIBuildDeckBuilderMenu.selectedAttackDeck].HeroId)];

        // Marks all four slots dirty first; the item loop below clears the flag only for slots
        // that hold an item.
        foreach (var inventoryItemSlotType in slotTypeToCardSlot.Keys)
        {
            dirtySlotsForRefresh[inventoryItemSlotType] = true;
        }

        HeroInventory info = User.LocalUser.Inventory.GetHeroInventoryByPackageName(heroLinkedCard.Card.BaseCodeName);
        info.RefreshSetItemsEquipped();

        foreach (var itemDataSerialized in info.GetInventoryItemsEnumerable())
        {
            string name = Card.CardToBaseCodeName(itemDataSerialized.itemCodeName);
            // Items whose base code name is missing from LinkedCards are logged and skipped, so
            // their slot stays dirty and is emptied below.
            if (!(PersistentSingleton<BackendServices>.instance.LinkedCards.ContainsKey(name)))
            {
                Debug.LogError("Can't find item in LinkedCards: " + name);
                continue;
            }
            cards[slotTypeToCardSlot[itemDataSerialized.slotType]].UpdateCard(PersistentSingleton<BackendServices>.instance.LinkedCards[Card.CardToBaseCodeName(itemDataSerialized.itemCodeName)]);
            cards[slotTypeToCardSlot[itemDataSerialized.slotType]].LoadImage();
            cards[slotTypeToCardSlot[itemDataSerialized.slotType]].ToggleGrayscale(false);
            dirtySlotsForRefresh[itemDataSerialized.slotType] = false;
        }

        // The status shows the highest count among equipped sets, for example {A: 2, B: 3} gives
        // 3. No sets gives 0.
        int maxPoints = 0;
        foreach (var keyValuePair in info.setItemsEquipped)
        {
            if (keyValuePair.Value > maxPoints)
            {
                maxPoints = keyValuePair.Value;
            }
        }
        SetStatusText = string.Format(LocalizationService.Instance.Get("HERO_INVENTORY_SET_STATUS"), maxPoints);

        foreach (var inventoryItemSlotType in slotTypeToCardSlot.Keys)
        {
            if (dirtySlotsForRefresh[inventoryItemSlotType])
            {
                cards[slotTypeToCardSlot[inventoryItemSlotType]].SetCardEmpty();
            }
        }
        foreach (GUIBuildDeckBuilderInventoryItemCard guiBuildDeckBuilderCard in cards)
        {
            // Every card gets the hero's rarity before UpdateButtons, so the buttons are worked
            // out against the current hero.
            guiBuildDeckBuilderCard.SetCurrentHeroRarity(heroLinkedCard.Card.rarity);
            guiBuildDeckBuilderCard.UpdateButtons();
        }
    }

    public void OnSetTipInfoClicked()
    {
        setsInfoWindow.Show();
    }

    public void HandleLevelUpOnClick(LinkedCard linkedCard)
    {
        HideButtonsInAllCards();
        Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowEvolve(linkedCard);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        for (int i = 0; i < cards.Count; i++)
        {
            cards[i].Dispose();
        }
    }

    private void Init()
    {
        // Runs only once; a repeated Preinit does not add a second set of slot cards.
        if (isInit)
        {
            return;
        }

        heroLinkedCard = PersistentSingleton<BackendServices>.instance.LinkedCards[Card.CardToBaseCodeName(User.LocalUser.AttackSettings[GUIBuildDeckBuilderMenu.selectedAttackDeck].HeroId)];

        foreach (var slotTypeToCardSlotPair in slotTypeToCardSlot)
        {
            // The card's slot index comes from the map, and the card is appended to cards. The
            // list position therefore matches that index only if the dictionary enumerates in
            // insertion order, 0 to 3.
            var newCard = new GUIBuildDeckBuilderInventoryItemCard(slotTypeToCardSlotPair.Value, null) { parentViewModel = this };

            newCard.SetCurrentHeroRarity(heroLinkedCard.Card.rarity);

            switch (slotTypeToCardSlotPair.Key)
            {
                case InventoryItemSlotType.Ring:
                    newCard.CardBgImage = emptySlotRing;
                    break;
                case InventoryItemSlotType.Robe:
                    newCard.CardBgImage = emptySlotRobe;
                    break;
                case InventoryItemSlotType.Wand:
                    newCard.CardBgImage = emptySlotWand;
                    break;
                case InventoryItemSlotType.Amulet:
                    newCard.CardBgImage = emptySlotAmulet;
                    break;
                default:
                    // The four slot types listed in the map are the only ones handled; any other
                    // key stops Init here.
                    throw new ArgumentOutOfRangeException();
            }

            cards.Add(newCard);

            newCard.SetCardEmpty();
        }

        isInit = true;
    }

    private IEnumerator LoadCardImages()
    {
        if (cards.Count > 0)
        {
            // Wait until we have instantiated cards
            yield return new WaitUntil(() =>
                cards[0].gameObject != null);

            foreach (var card in cards)
            {
                card.LoadImage();
                yield return null;
            }
        }
    }

    private void AddCardToDeck(LinkedCard linkedCard)
    {
        // A negative slot means no slot is being edited, so nothing is written.
        if (chosenCardSlot < 0)
        {
            return;
        }
        // Holds the item currently in the slot; it becomes the removed item when the slot is being
        // emptied.
        var tempCard = cards[chosenCardSlot].LinkedCard;
        cards[chosenCardSlot].ChangeCardAnimation = "Show";

        // Passing LinkedCard.EmptyGameCard produces a Remove action for the card currently in
        // the slot; any other card is equipped (Add).
        var inventoryItemAction = new User.InventoryItemAction
        {
            actionType = (linkedCard == LinkedCard.EmptyGameCard) ? User.InventoryItemAction.InventoryItemActionType.Remove :
                                                                    User.InventoryItemAction.InventoryItemActionType.Add,
            linkedCard = (linkedCard == LinkedCard.EmptyGameCard) ? tempCard : linkedCard,
            itemCodeNameLocalInventory = (linkedCard == LinkedCard.EmptyGameCard) ? Card.CardToSimpleCodeName(tempCard.Card.codeName) : Card.CardToSimpleCodeName(linkedCard.Card.codeName)
        };

        // The old occupant is detached, and a real new item is attached to the hero by base code
        // name.
        if (!tempCard.IsEmpty())
        {
            tempCard.AttachedToHero = string.Empty;
        }
        if (!linkedCard.IsEmpty())
        {
            linkedCard.AttachedToHero = heroLinkedCard.Card.BaseCodeName;
        }

        // Writes the action to the local inventory under the slot type that the chosen index maps
        // back to.
        User.LocalUser.LocalUpdateHeroesInventory(heroLinkedCard.Card.BaseCodeName, slotTypeToCardSlot.First(pair => pair.Value == chosenCardSlot).Key, inventoryItemAction);
        // Resets to "no slot chosen" so a later call without a new selection does nothing.
        chosenCardSlot = -1;
    }

    private void ClearCardSlot(int cardsSlot)
    {
        // Sets the chosen slot so AddCardToDeck's guard passes; AddCardToDeck then resets it to
        // -1.
        chosenCardSlot = cardsSlot;
        // Passing the empty card makes AddCardToDeck build a Remove action for the current
        // occupant.
        AddCardToDeck(LinkedCard.EmptyGameCard);
        cards[cardsSlot].SetCardEmpty();
    }

    public enum WindowMode
    {
        None,
    }

    public class HeroInventoryItemsMenuWindowModeParameters : GUIViewModel.WindowModeParameters
    {
        public WindowMode handleMethod;
        public LinkedCard chosenGameCardForDeckBuildingProcess;

        public HeroInventoryItemsMenuWindowModeParameters(GUIBuildHeroInventoryItemMenu.WindowMode method)
        {
            handleMethod = method;
        }
    }
}
