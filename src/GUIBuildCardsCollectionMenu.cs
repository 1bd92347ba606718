using System;
using System.Collections.Generic;
using Core;
using Core.Enums;
using UnityEngine;

/// <summary>
/// The card album. It lists the cards of one tab (attack cards, defence buildings, heroes, items)
/// in the long list, two cards a column, and works in the mode it was opened with: browsing
/// (select a card for its info / evolve / compare buttons), the storage of buildings to place,
/// picking a card, hero or item for the deck being edited, comparing one card with the others, or
/// picking a card to donate to the clan.
/// </summary>
public class GUIBuildCardsCollectionMenu : GUIBuildViewModel
{
	public enum WindowMode
	{
		None,
		Storage,
		ChoosingCardToDeck,
		ChoosingHeroToDeck,
		ChoosingItemToDeck,
		ComparingCardsFromDeck,
		ComparingCardsFromAlbum,
		ChoosingCardToDonate
	}

	/// <summary>
	/// The tabs of the album, in tab order.
	/// </summary>
	public enum Filter
	{
		Attack,
		Defence,
		Heroes,
		Items
	}

	/// <summary>
	/// How the album is opened: the mode, and for the deck modes the deck being edited and the card
	/// to replace (or to compare with).
	/// </summary>
	public class AlbumWindowModeParameters : WindowModeParameters
	{
		public WindowMode handleMethod;
		public GUIBuildDeckBuilderMenu.DeckType editedDeckType;
		public int selectedDeckIndex;
		public LinkedCard chosenCard;
		public LinkedCard chosenGameCardForDeckBuildingProcess;
		public InventoryItemSlotType inventoryItemSlotType;
		public Action<string> onDonationCardSelectedCallback;

		public AlbumWindowModeParameters(WindowMode handleMethod)
		{
			this.handleMethod = handleMethod;
		}

		/// <summary>
		/// True for plain browsing (no special mode).
		/// </summary>
		public bool IsNull()
		{
			return handleMethod == WindowMode.None;
		}
	}

	private Filter currentFilter = Filter.Attack;
	private CollectionCard selectedCard;
	private GUIBuildCardsCollectionTabButton[] tabButtons;

	public Filter CurrentFilter
	{
		get { return currentFilter; }
		private set
		{
			currentFilter = value;
			NotifyProperty("CurrentFilter", CurrentFilter);
		}
	}

	private AlbumWindowModeParameters Parameters
	{
		get { return windowModeParameters as AlbumWindowModeParameters; }
	}

	private WindowMode Mode
	{
		get { return Parameters != null ? Parameters.handleMethod : WindowMode.None; }
	}

	public bool IsComparingCards
	{
		get { return Mode == WindowMode.ComparingCardsFromDeck || Mode == WindowMode.ComparingCardsFromAlbum; }
	}

	public bool IsChoosingCardToDeck
	{
		get { return Mode == WindowMode.ChoosingCardToDeck || Mode == WindowMode.ChoosingHeroToDeck; }
	}

	public bool IsShownAsStorage
	{
		get { return Mode == WindowMode.Storage; }
	}

	private LongList CardList
	{
		get
		{
			LongList list = Singleton<GUIBuild>.instance.cardList;
			if (list != null && list.CardsCollectionMenu == null)
			{
				list.CardsCollectionMenu = this;
			}
			return list;
		}
	}

	private GUIBuildCardsCollectionTabButton[] TabButtons
	{
		get { return tabButtons ?? (tabButtons = GetComponentsInChildren<GUIBuildCardsCollectionTabButton>(true)); }
	}

	public override void Show()
	{
		CurrentFilter = FilterForMode(currentFilter);
		base.Show();
	}

	public override void Hide()
	{
		DeselectCard();
		base.Hide();
	}

	public override void UpdateView()
	{
		base.UpdateView();
		SwitchViewType(currentFilter);
	}

	/// <summary>
	/// Closing the album ends its interface view.
	/// </summary>
	protected override void ResetViewType()
	{
		GUIManager manager = PersistentSingleton<GUIManager>.instance;
		if (manager != null && (manager.CurrentView == GUIViewType.CARDS_COLLECTION || manager.CurrentView == GUIViewType.CARDS_COLLECTION_COMPARE
			|| manager.CurrentView == GUIViewType.CARDS_COLLECTION_CHANGE))
		{
			manager.SetIdleView();
		}
	}

	/// <summary>
	/// Shows the tab: its cards, the marks of the mode, and the interface view of the mode.
	/// </summary>
	public void SwitchViewType(Filter filter)
	{
		DeselectCard();
		CurrentFilter = filter;

		List<LinkedCard> cards = CollectCards(filter);
		UpdateCompareAvailability(cards);

		if (CardList != null)
		{
			CardList.SetCards(cards);
		}

		UpdateCardsLevelUpIndicators();

		if (PersistentSingleton<GUIManager>.instance != null)
		{
			PersistentSingleton<GUIManager>.instance.CurrentView = IsComparingCards ? GUIViewType.CARDS_COLLECTION_COMPARE
				: (IsChoosingCardToDeck || Mode == WindowMode.ChoosingItemToDeck) ? GUIViewType.CARDS_COLLECTION_CHANGE
				: GUIViewType.CARDS_COLLECTION;
		}
	}

	/// <summary>
	/// Tab buttons.
	/// </summary>
	public void OnAttackTabClick()
	{
		SwitchViewType(Filter.Attack);
	}

	public void OnDefenceTabClick()
	{
		SwitchViewType(Filter.Defence);
	}

	public void OnHeroesTabClick()
	{
		SwitchViewType(Filter.Heroes);
	}

	public void OnItemsTabClick()
	{
		SwitchViewType(Filter.Items);
	}

	/// <summary>
	/// Counts, for every tab, the owned cards that are new or can be evolved, and shows it on the
	/// tab.
	/// </summary>
	public void UpdateCardsLevelUpIndicators()
	{
		foreach (var tab in TabButtons)
		{
			int count = 0;
			foreach (var linkedCard in PersistentSingleton<BackendServices>.instance.LinkedCards.Values)
			{
				GameCard gameCard = linkedCard.GetGameCard();
				if (gameCard != null && IsInFilter(gameCard.category, tab.tabType) && linkedCard.IsOwned
					&& (linkedCard.IsNewCard || linkedCard.CanUpgrade()))
				{
					count++;
				}
			}
			tab.UpdateCardLevelIndicator(count);
		}
	}

	/// <summary>
	/// A card tapped in the album, handled by the mode.
	/// </summary>
	public void CardOnClick(CollectionCard card)
	{
		if (card == null || card.linkedCard == null || card.isEmpty)
		{
			return;
		}

		AlbumWindowModeParameters parameters = Parameters;
		switch (Mode)
		{
			case WindowMode.ChoosingCardToDeck:
			case WindowMode.ChoosingHeroToDeck:
				if (card.CardEnabled)
				{
					ReturnCardToDeck(card.linkedCard, parameters.editedDeckType);
				}
				break;

			case WindowMode.ChoosingItemToDeck:
				if (card.CardEnabled)
				{
					GoBackWithParams(new GUIBuildHeroInventoryItemMenu.HeroInventoryItemsMenuWindowModeParameters(GUIBuildHeroInventoryItemMenu.WindowMode.None)
					{
						chosenGameCardForDeckBuildingProcess = card.linkedCard
					});
				}
				break;

			case WindowMode.ComparingCardsFromDeck:
				if (card.CardEnabled)
				{
					Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowCompareInDeckBuildingProcess(
						parameters.chosenCard, card.linkedCard, parameters.editedDeckType, parameters.selectedDeckIndex);
				}
				break;

			case WindowMode.ComparingCardsFromAlbum:
				if (card.CardEnabled)
				{
					Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowCompareFromAlbum(parameters.chosenCard, card.linkedCard);
				}
				break;

			case WindowMode.ChoosingCardToDonate:
				if (card.linkedCard.IsOwned)
				{
					Action<string> callback = parameters.onDonationCardSelectedCallback;
					GoBack();
					if (callback != null)
					{
						callback(card.linkedCard.Card.codeName);
					}
				}
				break;

			default:
				SelectCard(card);
				break;
		}
	}

	public void HandleLevelUpOnClick(LinkedCard linkedCard)
	{
		DeselectCard();
		Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowEvolve(linkedCard, ParentWindow.CardsCollection);
	}

	public void HandleInfoOnClick(LinkedCard linkedCard)
	{
		DeselectCard();
		Singleton<GUIBuild>.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase.ShowCardInfo(linkedCard, ParentWindow.CardsCollection);
	}

	/// <summary>
	/// Compare button of a card: the album switches to comparing the others with it.
	/// </summary>
	public void HandleCompareOnClick(CollectionCard card)
	{
		DeselectCard();
		windowModeParameters = new AlbumWindowModeParameters(WindowMode.ComparingCardsFromAlbum) { chosenCard = card.linkedCard };
		SwitchViewType(currentFilter);
	}

	/// <summary>
	/// Place button of a building in the storage: the menus close and the building is put on the
	/// base, near the middle of the screen.
	/// </summary>
	public void OnPlaceClick(LinkedCard linkedCard)
	{
		DeselectCard();
		Singleton<GUIBuild>.instance.MainMenuController.HideAll(true);
		DestroyableSingleton<BuildManager>.instance.SpawnEntityFromStorage(linkedCard.GetGameCard().targetCodeName);
	}

	/// <summary>
	/// Compare window's change button: secondCard takes firstCard's place in the deck being
	/// edited.
	/// </summary>
	public void ChangeCard(LinkedCard firstCard, LinkedCard secondCard, GUIBuildDeckBuilderMenu.DeckType deckType, int deckIndex)
	{
		if (secondCard == null || secondCard == firstCard)
		{
			return;
		}
		ReturnCardToDeck(secondCard, deckType);
	}

	/// <summary>
	/// Back to the deck builder with the chosen card; it goes into the slot the deck builder
	/// opened the album for.
	/// </summary>
	private void ReturnCardToDeck(LinkedCard chosen, GUIBuildDeckBuilderMenu.DeckType deckType)
	{
		var deckParameters = GUIBuildDeckBuilderMenu.DeckBuilderWindowModeParameters.LastParameters
			?? new GUIBuildDeckBuilderMenu.DeckBuilderWindowModeParameters(GUIBuildDeckBuilderMenu.WindowMode.None, deckType);
		deckParameters.chosenGameCardForDeckBuildingProcess = chosen;
		GoBackWithParams(deckParameters);
	}

	private void SelectCard(CollectionCard card)
	{
		if (selectedCard == card)
		{
			DeselectCard();
			return;
		}
		DeselectCard();
		selectedCard = card;
		card.OnCardSelect();
	}

	private void DeselectCard()
	{
		if (selectedCard != null)
		{
			selectedCard.OnCardDeselect();
			selectedCard = null;
		}
	}

	/// <summary>
	/// The tab a mode opens on; browsing keeps the tab the player was on.
	/// </summary>
	private Filter FilterForMode(Filter current)
	{
		AlbumWindowModeParameters parameters = Parameters;
		switch (Mode)
		{
			case WindowMode.Storage:
				return Filter.Defence;
			case WindowMode.ChoosingHeroToDeck:
				return Filter.Heroes;
			case WindowMode.ChoosingItemToDeck:
				return Filter.Items;
			case WindowMode.ChoosingCardToDeck:
				return parameters.editedDeckType == GUIBuildDeckBuilderMenu.DeckType.Defence ? Filter.Defence : Filter.Attack;
			case WindowMode.ComparingCardsFromDeck:
			case WindowMode.ComparingCardsFromAlbum:
				GameCard chosen = parameters.chosenCard != null ? parameters.chosenCard.GetGameCard() : null;
				return chosen != null ? FilterOf(chosen.category) ?? current : current;
			case WindowMode.ChoosingCardToDonate:
				return Filter.Attack;
			default:
				return current;
		}
	}

	/// <summary>
	/// The tab a card category is listed in; null for categories the album does not list.
	/// </summary>
	private static Filter? FilterOf(CardCategory category)
	{
		switch (category)
		{
			case CardCategory.Unit:
			case CardCategory.Spell:
				return Filter.Attack;
			case CardCategory.Building:
				return Filter.Defence;
			case CardCategory.Hero:
				return Filter.Heroes;
			case CardCategory.InventoryItem:
				return Filter.Items;
			default:
				return null;
		}
	}

	private static bool IsInFilter(CardCategory category, Filter filter)
	{
		return FilterOf(category) == filter;
	}

	/// <summary>
	/// The tab's cards: owned ones first, each group by rarity, highest first.
	/// </summary>
	private List<LinkedCard> CollectCards(Filter filter)
	{
		var owned = new List<LinkedCard>();
		var notOwned = new List<LinkedCard>();
		foreach (var linkedCard in PersistentSingleton<BackendServices>.instance.LinkedCards.Values)
		{
			GameCard gameCard = linkedCard.GetGameCard();
			if (gameCard == null || linkedCard.IsEmpty() || !IsInFilter(gameCard.category, filter))
			{
				continue;
			}
			if (IsShownAsStorage && !linkedCard.IsOwned)
			{
				continue;
			}
			(linkedCard.IsOwned ? owned : notOwned).Add(linkedCard);
		}

		Comparison<LinkedCard> byRarity = (a, b) => ((int)b.Card.rarity).CompareTo((int)a.Card.rarity);
		owned.Sort(byRarity);
		notOwned.Sort(byRarity);
		owned.AddRange(notOwned);
		return owned;
	}

	/// <summary>
	/// In the compare and item modes only some cards can be picked; in the others every card can.
	/// </summary>
	private void UpdateCompareAvailability(List<LinkedCard> cards)
	{
		AlbumWindowModeParameters parameters = Parameters;
		GameCard chosen = parameters != null && parameters.chosenCard != null ? parameters.chosenCard.GetGameCard() : null;

		foreach (var linkedCard in cards)
		{
			bool isAvailable = true;
			if (IsComparingCards)
			{
				isAvailable = linkedCard != parameters.chosenCard && chosen != null && linkedCard.GetGameCard().category == chosen.category;
			}
			else if (Mode == WindowMode.ChoosingItemToDeck)
			{
				GameCard gameCard = linkedCard.GetGameCard();
				isAvailable = gameCard.InventoryItemInitData != null && gameCard.InventoryItemInitData.slotType == parameters.inventoryItemSlotType
					&& !linkedCard.IsAttachedToAnyHero() && linkedCard != parameters.chosenCard && linkedCard.IsOwned;
			}
			linkedCard.IsAvailableForCompare = isAvailable;
		}
	}
}
