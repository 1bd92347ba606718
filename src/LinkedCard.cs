/*
 * Pairs a card definition (Card) with the player's owned copy (UserCard, null when the card is not
 * owned) and keeps per-card state for the UI: attack and defence deck flags, hero attachment,
 * compare availability, the new flag and the arena the card is available from. The constructors,
 * UpdateByUserCard and UpdateByCard set Card and UserCard first and then call OnUpdate, which
 * recomputes the derived values. State changes are reported through the events. UpdateByUserCard
 * can also rewrite the local user's decks, defence and hero inventories from the old code name to
 * the new one. The static maxVisibleRarity, refreshed by UpdateMaxVisibleRarity, controls
 * IsCardHidden.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Core.Enums;
using Core.InitData;
using UnityEngine;

[DefaultValueOnAppResetClass]
public class LinkedCard
{
	//To use it, call LinkedCard.EmptyGameCard
	static LinkedCard emptyGameCard;

	private InventoryItemInitData itemData;

	/// <summary>
	/// Highest requiredDropRarity an unowned card may have and still be shown by IsCardHidden.
	/// </summary>
	[DefaultValueOnAppReset(Rarity.Common)]
	public static Rarity maxVisibleRarity = Rarity.Common;

	/// <summary>
	/// Does not call OnUpdate, so instances built only through this constructor keep default
	/// AvailableSinceArena and IsNewCard.
	/// </summary>
	public LinkedCard()
	{
		wasCleared = false;
	}

	/// <summary>
	/// Card is looked up from init data by the owned card's code name rather than taken from the
	/// user card; OnUpdate needs Card set first.
	/// </summary>
	public LinkedCard(UserGameCard ugc) : this()
	{
		UserCard = ugc;
		Card = PersistentSingleton<InitDataManager>.instance.FindGameCard(ugc.CodeName, true);
		OnUpdate();
	}

	/// <summary>
	/// Builds an unowned card, so IsOwned is false and UpdateIsNew always leaves IsNewCard false.
	/// </summary>
	public LinkedCard(GameCard gc) : this()
	{
		UserCard = null;
		Card = gc;
		OnUpdate();
	}

	public event Action<LinkedCard> onCardUpdated;

	/// <summary>
	/// Arguments are a deck flag array (attack or defence, depending on the caller), the compare
	/// flag and the attached hero's name.
	/// </summary>
	public event Action<bool[], bool, string> onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged;

	public event Action<double> onExperienceChanged;

	public event Action onSpawnedAmountChanged;

    bool startingArenaName;

	/// <summary>
	/// True only after ClearCard; every constructor and update sets it back to false.
	/// </summary>
	public bool wasCleared;

	public Card Card
	{
		get;
		private set;
	}

	public UserCard UserCard
	{
		get;
		private set;
	}

	public string AvailableSinceArena
	{
		get;
		private set;
	}

    bool isNewCard;
    public bool IsNewCard
    {
        get
        {
            return isNewCard;
        }
        set
        {
            isNewCard = value;
        }
    }

	int usedInDeck = -2;

	private string attachedToHero = string.Empty;

	/// <summary>
	/// Both arrays hold one element, so only deck index 0 is valid; any other index throws
	/// IndexOutOfRangeException in the setters and getters below.
	/// </summary>
	private bool[] defenceDecks = new bool[1];
	private bool[] attackDecks = new bool[1];

	/// <summary>
	/// Returns the live array rather than a copy, so writing into it skips the change event.
	/// </summary>
	public bool[] AttackDecks
	{
		get
		{
			return this.attackDecks;
		}
	}

	public bool[] DefenceDecks
	{
		get
		{
			return this.defenceDecks;
		}
	}

    public static LinkedCard EmptyGameCard
    {
        get
        {
            return emptyGameCard ?? (emptyGameCard = CreateEmptyGameCard());
        }
    }

	/// <summary>
	/// The old flag is read before the null check, so a bad index throws even for a card without a
	/// definition. Inventory items are always stored as not in a deck. The event fires only when
	/// the requested value differs from the previous flag.
	/// </summary>
	public void SetAttackDeckUsage(int deckIndex, bool value)
	{
        bool wasInDeck = this.attackDecks[deckIndex];

		var gc = GetGameCard();
		if (gc == null)
		{
			return;
		}

		CardCategory category = CardCategory.InventoryItem;
		
		if (gc.category == category)
		{
			this.attackDecks[deckIndex] = false;
		}
		else
		{
			this.attackDecks[deckIndex] = value;
		}

        if (wasInDeck != value && onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged != null)
        {
            onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged(attackDecks, IsAvailableForCompare, AttachedToHero);
        }
	}

	/// <summary>
	/// Same rules as SetAttackDeckUsage, but the event carries the defence array.
	/// </summary>
	public void SetDefenseDeckUsage(int deckIndex, bool value)
	{
        bool wasInDeck = this.defenceDecks[deckIndex];

		var gc = GetGameCard();
		if (gc == null)
		{
			return;
		}

		CardCategory category = CardCategory.InventoryItem;
		
		if (gc.category == category)
		{
			this.defenceDecks[deckIndex] = false;
		}
		else
		{
			this.defenceDecks[deckIndex] = value;
		}

        if (wasInDeck != value && onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged != null)
        {
            onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged(defenceDecks, IsAvailableForCompare, AttachedToHero);
        }
	}

	public bool IsUsedInAttackDeck(int deckIndex)
	{
		return attackDecks[deckIndex];
	}

	public bool IsUsedInDefenceDeck(int deckIndex)
	{
		return defenceDecks[deckIndex];
	}

	/// <summary>
	/// An empty string means not attached (see IsAttachedToAnyHero). The setter fires the event
	/// only when the name actually changes and passes the attack deck array.
	/// </summary>
	public string AttachedToHero
	{
		get
		{
			return attachedToHero;
		}

		set
		{
            string wasAttachedToHero = attachedToHero;
			attachedToHero = value;
            if (attachedToHero != wasAttachedToHero && onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged != null)
			{
				onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged(attackDecks, IsAvailableForCompare, AttachedToHero);
			}
		}
	}

	bool isAvailableForCompare;

	public bool IsAvailableForCompare
	{
		get
		{
			return this.isAvailableForCompare;
		}
		// Unlike AttachedToHero, this raises the event on every assignment, even when the value
		// does not change.
		set
		{
            bool wasAvailableForCompare = isAvailableForCompare;
			this.isAvailableForCompare = value;
			if (onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged != null)
			{
                onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged(attackDecks, IsAvailableForCompare, AttachedToHero);
			}
		}
	}

	public bool IsOwned
	{
		get
		{
			return !(this.UserCard == null);
		}
	}

	/// <summary>
	/// Placeholder with code name "empty" and category None, which IsCardHidden and IsCardFacedDown
	/// treat as never hidden. It has a UserCard, so IsOwned is true. OnUpdate is not run.
	/// </summary>
	public static LinkedCard CreateEmptyGameCard()
	{
		return new LinkedCard
		{
			UserCard = new UserGameCard
			{
				CodeName = "empty",
				Experience = 0d
			},
			Card = new GameCard
			{
				codeName = "empty",
				category = CardCategory.None
			},
			AvailableSinceArena = string.Empty
		};
	}

	/// <summary>
	/// Falls back to Common when there is no local user or init data. Otherwise it reads the rarity
	/// mapped to the current arena's code name.
	/// </summary>
	public static void UpdateMaxVisibleRarity()
	{
		if (User.LocalUser == null || PersistentSingleton<InitDataManager>.instance == null)
		{
			maxVisibleRarity = Rarity.Common;
		}
		else
		{
			maxVisibleRarity = PersistentSingleton<InitDataManager>.instance.RarityPerArena[User.LocalUser.GetCurrentArena().arenaCodeName];
		}
	}

	/// <summary>
	/// With doSilentDeckUpdate and an existing UserCard, references to the old code name are first
	/// rewritten to uc's in the local user's settings, chosen by category. Then the card is
	/// replaced, derived values are recomputed, wasCleared is reset and onCardUpdated fires.
	/// </summary>
	public void UpdateByUserCard(UserCard uc, bool doSilentDeckUpdate = false)
	{
		if (doSilentDeckUpdate && UserCard != null)
		{
			GameCard gc = GetGameCard();
			if (gc != null)
			{
				switch (gc.category)
				{
					case CardCategory.Unit:
					case CardCategory.Spell:
						// Each attack setting swaps only its first slot that matches the old code
						// name.
						foreach (var aS in User.LocalUser.AttackSettings)
						{
							if (aS == null || aS.Deck == null)
								continue;
							for (int i = 0; i < aS.Deck.Count; i++)
							{
								if (aS.Deck[i] == UserCard.CodeName)
								{
									aS.Deck[i] = uc.CodeName;
									break;
								}
							}
						}
						break;
					case CardCategory.Building:
						// Buildings are tracked in the defend settings and matched by simple code
						// names.
						User.LocalUser.DefendSettings.TryToUpdateEntityInstance(Card.CardToSimpleCodeName(UserCard.CodeName), Card.CardToSimpleCodeName(uc.CodeName));
						break;
					case CardCategory.Hero:
						foreach (var aS in User.LocalUser.AttackSettings)
						{
							if (aS == null || aS.Deck == null)
								continue;
							// Matched by base code name, so the deck's hero is switched to the new
							// version whatever version it held.
							if (Card.CardToBaseCodeName(aS.HeroId) == Card.CardToBaseCodeName(uc.CodeName))
							{
								aS.TryChangeHeroId(Card.CardToSimpleCodeName(uc.CodeName));
							}
						}
						break;
					case CardCategory.InventoryItem:
						// Changes are gathered while scanning all owned heroes and applied only
						// afterwards, in the order collected.
						var notifyHeroInventoryChange = new List<InventoryItemActionDetail>();
						foreach (var linkedHero in PersistentSingleton<BackendServices>.instance.GetOwnedHeroesLinkedCards())
						{
							HeroInventory hi = User.LocalUser.Inventory.GetHeroInventoryByPackageName(linkedHero.Value.Card.BaseCodeName);
							InventoryItemInitData itemToModify = null;
							var iil = hi.GetInventoryItemsList();
							for (int i = 0; i < iil.Count; i++)
							{
								// Only the first item in each hero's inventory with the same base
								// code name is replaced.
								if (Card.CardToBaseCodeName(iil[i].itemCodeName) == uc.BaseCodeName)
								{
									itemToModify = iil[i];
									break;
								}
							}
							if (itemToModify != null)
							{
								// Each match produces a Remove of the old item followed by an Add
								// of the new one in the same slot. The apply loop uses only the
								// hero, the item name and whether it is an Add.
								var iiAction = new User.InventoryItemAction
								{
									actionType = User.InventoryItemAction.InventoryItemActionType.Remove,
									itemCodeNameLocalInventory = Card.CardToSimpleCodeName(itemToModify.itemCodeName)
								};
								notifyHeroInventoryChange.Add(new InventoryItemActionDetail()
								{
									heroBaseCodeName = linkedHero.Value.Card.BaseCodeName,
									iiAction = iiAction,
									iiSlot = itemToModify.slotType
								});

								iiAction = new User.InventoryItemAction
								{
									actionType = User.InventoryItemAction.InventoryItemActionType.Add,
									itemCodeNameLocalInventory = Card.CardToSimpleCodeName(uc.CodeName)
								};
								notifyHeroInventoryChange.Add(new InventoryItemActionDetail()
								{
									heroBaseCodeName = linkedHero.Value.Card.BaseCodeName,
									iiAction = iiAction,
									iiSlot = itemToModify.slotType
								});
							}
						}
						foreach (var action in notifyHeroInventoryChange)
						{
							User.LocalUser.HandleHeroInventoryChanged(action.heroBaseCodeName, action.iiAction.itemCodeNameLocalInventory, action.iiAction.actionType == User.InventoryItemAction.InventoryItemActionType.Add);
						}
						break;
						
					default:
						// Other categories, such as None, only log an error; the card is still
						// replaced below.
						UnityEngine.Debug.LogError("Unknown CardCategory: " + gc.category);
						break;
				}
			}
		}
		UserCard = uc;
		// Card is looked up again so that it always matches the new user card's code name.
		Card = PersistentSingleton<InitDataManager>.instance.FindGameCard(uc.CodeName, true);
		OnUpdate();
		wasCleared = false;
		if (onCardUpdated != null)
		{
			onCardUpdated(this);
		}
	}

    /// <summary>
    /// Switches to an unowned definition, so IsNewCard becomes false and GetUserGameCard returns
    /// null.
    /// </summary>
    public void UpdateByCard(Card c)
    {
        UserCard = null;
        Card = c;
        OnUpdate();
        wasCleared = false;
        if (onCardUpdated != null)
        {
            onCardUpdated(this);
        }
    }

	/// <summary>
	/// Raises no event and leaves AvailableSinceArena and IsNewCard at their old values; wasCleared
	/// marks this state.
	/// </summary>
	public void ClearCard()
	{
		UserCard = null;
		Card = null;
		wasCleared = true;
	}

	/// <summary>
	/// Only notifies listeners; UserCard.Experience is not changed here.
	/// </summary>
	public void UpdateWithNewExperience(double newExperience)
	{
		if (onExperienceChanged != null)
		{
			onExperienceChanged(newExperience);
		}
	}

	/// <summary>
	/// Fires only for buildings; other categories log a warning and return.
	/// </summary>
	public void UpdateSpawnedAmount()
	{
		if (GetGameCard().category != CardCategory.Building)
		{
			UnityEngine.Debug.LogWarning("Can't update spawned amount! Card is not a building type!");
			return;
		}
		if (onSpawnedAmountChanged != null)
		{
			onSpawnedAmountChanged();
		}
	}

	/// <summary>
	/// Null when the card is not owned or the user card is of another class type.
	/// </summary>
	public UserGameCard GetUserGameCard()
	{
		return (this.UserCard == null || this.UserCard.ClassType != UserCard.UserCardClassType.UserGameCard) ? null : ((UserGameCard)this.UserCard);
	}

	/// <summary>
	/// Null when there is no definition or it is not a GameCard. If both Card and UserCard are
	/// null, the error message itself throws, and the catch logs it and returns null.
	/// </summary>
	public GameCard GetGameCard()
	{
		try
		{
			if (this.Card == null)
			{
				UnityEngine.Debug.LogError("Card definition not found for UserCard: " + this.UserCard.CodeName);
				return null;
			}

			return this.Card.ClassType == Card.CardClassType.GameCard ? ((GameCard)this.Card) : null;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError(e);
			return null;
		}
	}

	public string GetCardPackageName()
	{
		if (GetGameCard() != null)
		{
			return GetGameCard().PackageName;
		}
		return string.Empty;
	}

	/// <summary>
	/// Reference test: a separate CreateEmptyGameCard result fails here but passes IsEmptyByName.
	/// </summary>
	public bool IsEmpty()
	{
		return this == EmptyGameCard;
	}

	public bool IsEmptyByName()
	{
		return this.Card.codeName == "empty";
	}

	/// <summary>
	/// Checks attack decks only.
	/// </summary>
	public bool IsUsedInDeck(int index)
	{
		return this.IsUsedInAttackDeck(index);
	}

	public bool IsAttachedToHero(string heroBaseCodeName)
	{
		return this.AttachedToHero == heroBaseCodeName;
	}

	public bool IsAttachedToAnyHero()
	{
		return !this.AttachedToHero.IsNullOrEmpty();
	}

	/// <summary>
	/// Relies on Rarity values counting up from 0. For example, with 5 rarity names and a card at
	/// rarity 1: 1 &lt; 4, so the cost is XpCardCosts[2].xpEvolveCost and the card can upgrade once
	/// Experience reaches it.
	/// </summary>
	public bool CanUpgrade()
	{
		if (!this.IsOwned)
		{
			return false;
		}
		if ((int)this.Card.rarity < Enum.GetNames(typeof(Rarity)).Length - 1)
		{
			double xpEvolveCost = PersistentSingleton<InitDataManager>.instance.XpCardCosts[(int)(this.Card.rarity + 1)].xpEvolveCost;
			return this.UserCard.Experience >= xpEvolveCost;
		}
		return false;
	}

	/// <summary>
	/// True when the rarity's int value is the last index of the Rarity names.
	/// </summary>
	public bool IsMaxRarity()
	{
		return (int)this.Card.rarity == Enum.GetNames(typeof(Rarity)).Length - 1;
	}

	public void ClearEvents()
	{
		onCardUpdated = null;
		onIsUsedInDeckOrAvailableForCompareOrAttachedToHeroChanged = null;
		onExperienceChanged = null;
		onSpawnedAmountChanged = null;
	}

	/// <summary>
	/// Owned cards and category None are never hidden. An unowned card is hidden when its
	/// requiredDropRarity is above maxVisibleRarity.
	/// </summary>
	public bool IsCardHidden()
	{
		if (GetGameCard().category == CardCategory.None)
		{
			return false;
		}
		return !IsOwned && GetGameCard().requiredDropRarity > maxVisibleRarity;
	}

	/// <summary>
	/// Finds the first arena mapped to the card's rarity and compares levels. For example, with a
	/// target arena level of 5, an unowned card stays face down while the current level is below 4.
	/// A missing arena makes First throw; that is logged and the method returns false.
	/// </summary>
	public bool IsCardFacedDown()
	{
		if (GetGameCard().category == CardCategory.None)
		{
			return false;
		}

		try
		{
			string targetArenaName = string.Empty;
			if (PersistentSingleton<InitDataManager>.instance.RarityPerArena.ContainsValue(Card.rarity))
			{
				targetArenaName = (from obj in PersistentSingleton<InitDataManager>.instance.RarityPerArena
					where (obj.Value == Card.rarity)
					select obj).First<KeyValuePair<string, Rarity>>().Key;
			}
			return !IsOwned && targetArenaName.IsNotNullOrEmpty()
				&& User.LocalUser.GetCurrentArena().level < (from arena in PersistentSingleton<InitDataManager>.instance.Arenas
					where (arena.arenaCodeName == targetArenaName)
				    select arena).First<ArenaInitData>().level - 1;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError(e);
		}
		return false;
	}

	/// <summary>
	/// Picks the first entry, in RarityPerArena's enumeration order, whose rarity is at least the
	/// card's requiredDropRarity; "NOT_AVAILABLE" if none. The early returns keep the previous
	/// value.
	/// </summary>
	private void UpdateAvailableSinceArena()
	{
		List<ArenaInitData> arenas = PersistentSingleton<InitDataManager>.instance.Arenas;
		if (arenas == null)
		{
			return;
		}
		GameCard gc = GetGameCard();
		if (gc == null)
		{
			return;
		}
        var rarityPerArena = PersistentSingleton<InitDataManager>.instance.RarityPerArena;
		foreach (var r in rarityPerArena)
		{
			if (r.Value >= gc.requiredDropRarity)
			{
				AvailableSinceArena = r.Key;
				return;
			}
		}
		AvailableSinceArena = "NOT_AVAILABLE";
	}

	private void UpdateIsNew()
	{
        // True only when a definition exists, CardsManager marks its base code name as new, and
        // the card is owned.
        isNewCard = Card != null && PersistentSingleton<CardsManager>.instance.CardsStatuses.IsCardNew(Card.BaseCodeName) && IsOwned;
	}

	private void OnUpdate()
	{
		// Both steps read Card, so callers set it before calling this.
		UpdateAvailableSinceArena();
		UpdateIsNew();
	}

    /// <summary>
    /// One queued hero inventory change collected in UpdateByUserCard.
    /// </summary>
    private class InventoryItemActionDetail
    {
        public User.InventoryItemAction iiAction;
        public InventoryItemSlotType iiSlot;
        public string heroBaseCodeName;
    }
}
