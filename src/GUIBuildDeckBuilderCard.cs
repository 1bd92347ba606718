/*
 * Drives one card slot in the deck builder, binding a LinkedCard to the GUICardBase found under
 * its game object and exposing bindable state for the slot's buttons, experience bar and inventory
 * item bonus. Init looks up the card base and then calls UpdateCard with the stored card or the
 * shared empty card, so Init must run before any other UpdateCard call. UpdateCard moves the
 * onCardUpdated and onExperienceChanged subscriptions from the old card to the new one, then
 * refreshes package name, image, exp info, buttons and visibility. Click handlers close the button
 * panel and forward the card and slot to parentViewModel, which must be assigned beforehand.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UIPro;
using Core.InitData;

public class GUIBuildDeckBuilderCard : ListBinderElementObject, IInactiveButtonClickHandler
{
	public GUIBuildDeckBuilderCard()
	{
	}

	/// <summary>
	/// Buttons start allowed but hidden; only this constructor builds the inactive-click
	/// generators, so the parameterless one leaves them null and cardSlot at -1.
	/// </summary>
	public GUIBuildDeckBuilderCard(int newCardSlot, LinkedCard newLinkedCard = null)
	{
		AreButtonsVisible = true;
		IsShowingButtons = false;
		cardSlot = newCardSlot;
		linkedCard = newLinkedCard;
		SetupKeyGenerators();
	}

	~GUIBuildDeckBuilderCard()
	{
		if (linkedCard != null)
		{
			linkedCard.onCardUpdated -= UpdateCard;
			linkedCard.onExperienceChanged -= UpdateExpInfo;
		}
		inactiveClickKeyGenerators = null;
	}

	public bool IsShowingButtons { get; protected set; }

	/// <summary>
	/// False both for no card and for the shared LinkedCard.EmptyGameCard placeholder, which is
	/// compared by reference.
	/// </summary>
	public bool IsFilled
	{
		get
		{
			return linkedCard != null && !object.ReferenceEquals(linkedCard, LinkedCard.EmptyGameCard);
		}
	}

	public LinkedCard LinkedCard
	{
		get
		{
			return linkedCard;
		}
	}

	public Dictionary<string, Func<string>> InactiveClickKeyGenerators
	{
		get
		{
			return inactiveClickKeyGenerators;
		}
	}

	/// <summary>
	/// Change stays enabled in both states, labelled "Add" when the slot is empty and "Change" when
	/// filled; Info and Compare need a filled slot.
	/// </summary>
	public virtual void UpdateButtons()
	{
		IsChangeButtonEnabled = true;
		ChangeCardButtonText = (IsFilled ? "Change" : "Add");
		IsCompareButtonEnabled = (IsInfoButtonEnabled = IsFilled);
	}

	/// <summary>
	/// Forwards with analytics and defence-deck handling off.
	/// </summary>
	public virtual void UpdateCard(LinkedCard newLinkedCard)
	{
		UpdateCard(newLinkedCard, false, false);
	}

	public virtual void UpdateCard(LinkedCard newLinkedCard, bool sendInfoToAnalitycs = false, bool isDefenceDeckCard = false)
	{
		// A null card is rejected before anything is unsubscribed, so the slot keeps its current
		// card and subscriptions.
		if (newLinkedCard == null)
		{
			Debug.LogError("NewLinkedCard is null");
			return;
		}
		if (linkedCard != null)
		{
			linkedCard.onCardUpdated -= UpdateCard;
			linkedCard.onExperienceChanged -= UpdateExpInfo;
			if (sendInfoToAnalitycs)
			{
				AnalyticsManager.SendAddRemoveCardFromAttackDeck(linkedCard.GetCardPackageName(), true);
			}
		}
		// cardBase must already be set by Init.
		cardBase.UpdateWithGameCard(newLinkedCard.GetGameCard(), false, false);
		// In defence mode a defence-deck slot moves the selected defence deck's usage flag from
		// the old card to the new one; both cards must exist for this.
		if (parentViewModel != null && parentViewModel.DefenceModeEnabled && linkedCard != null && newLinkedCard != null && isDefenceDeckCard)
		{
			linkedCard.SetDefenseDeckUsage(GUIBuildDeckBuilderMenu.selectedDefenceDeck, false);
			newLinkedCard.SetDefenseDeckUsage(GUIBuildDeckBuilderMenu.selectedDefenceDeck, true);
		}
		linkedCard = newLinkedCard;
		linkedCard.onCardUpdated += UpdateCard;
		linkedCard.onExperienceChanged += UpdateExpInfo;
		// The package name is refreshed before LoadImage, which uses it as the material name.
		UpdatePackageName();
		if (linkedCard != null && linkedCard.Card.codeName != "empty")
		{
			if (sendInfoToAnalitycs)
			{
				AnalyticsManager.SendAddRemoveCardFromAttackDeck(linkedCard.GetCardPackageName(), false);
			}
			// Other cards only reset the button state; inventory items also fill the item name,
			// bonus text and icon.
			if (linkedCard.GetGameCard().category != global::Core.Enums.CardCategory.InventoryItem)
			{
				IsShowingButtons = false;
			}
			else if (linkedCard.GetGameCard().category == global::Core.Enums.CardCategory.InventoryItem)
			{
				GameCard gameCard = linkedCard.GetGameCard();
				// The hero inventory is the one of the hero in the currently selected attack deck,
				// found through that hero card's base code name.
				HeroInventory heroInventory = User.LocalUser.Inventory.GetHeroInventoryByPackageName(PersistentSingleton<BackendServices>.instance.LinkedCards[(Card.CardToBaseCodeName(User.LocalUser.AttackSettings[GUIBuildDeckBuilderMenu.selectedAttackDeck].HeroId))].Card.BaseCodeName);
				// With the item's whole set equipped, the stat is drawn yellow and the bonus is
				// multiplied by inSetBonusFactor.
				bool inSet = heroInventory.HasFullSetEquiped(gameCard.InventoryItemInitData.setCodeName);
				InventoryItemStatColor = (inSet ? Color.yellow : Color.white);
				IsShowingButtons = false;
				LoadImage();
				InventoryItemName = global::Foundation.LocalizationService.Instance.Get(Card.AnyToLocalizationKey(gameCard.codeName));
				float baseValue = gameCard.InventoryItemInitData.bonus;
				float value = inSet ? (baseValue * gameCard.InventoryItemInitData.inSetBonusFactor) : baseValue;
				// The bonus is rounded to 4 places and shown as a percentage: bonus 0.25 with
				// factor 2 in a full set becomes 0.5, shown as "+50% ".
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append("+");
				stringBuilder.Append(GameMath.RoundFloat(value, 4) * 100f);
				stringBuilder.Append("% ");
				global::Core.Enums.InventoryItemBonusType bonusType = gameCard.InventoryItemInitData.bonusType;
				switch (bonusType)
				{
				case global::Core.Enums.InventoryItemBonusType.HeroDMGPercBonus:
					stringBuilder.Append("Hero DMG");
					ItemBonusSprite = AssetPool.Load<Sprite>("IconHeroDmg", AssetType.ItemBonusIcons);
					break;
				case global::Core.Enums.InventoryItemBonusType.HeroHPPercBonus:
					stringBuilder.Append("Hero HP");
					ItemBonusSprite = AssetPool.Load<Sprite>("IconHeroHP", AssetType.ItemBonusIcons);
					break;
				case global::Core.Enums.InventoryItemBonusType.UnitsDMGPercBonus:
					stringBuilder.Append("Units DMG");
					ItemBonusSprite = AssetPool.Load<Sprite>("IconMinionDmg", AssetType.ItemBonusIcons);
					break;
				case global::Core.Enums.InventoryItemBonusType.UnitsHPPercBonus:
					stringBuilder.Append("Units HP");
					ItemBonusSprite = AssetPool.Load<Sprite>("IconMinionHP", AssetType.ItemBonusIcons);
					break;
				// Unknown bonus types are logged and keep the previous icon.
				default:
					Debug.LogError("Unknown InventoryItemBonusType: " + bonusType);
					InventoryItemBonusText = bonusType.ToString();
					break;
				}
				InventoryItemBonusText = stringBuilder.ToString();
			}
		}
		// A card without user data shows 0 experience.
		UpdateExpInfo((linkedCard != null && linkedCard.UserCard != null) ? linkedCard.UserCard.Experience : 0.0);
		UpdateButtons();
		UpdateVisiblities();
	}

	/// <summary>
	/// Runs on experience changes and after every UpdateCard. Below the highest rarity the bar runs
	/// to the next rarity's xpEvolveCost in XpCardCosts, indexed by rarity value; exp is truncated
	/// to int, and exp 120 against cost 100 gives ratio 1.2 and enables level up. At the highest
	/// rarity the bar is full and both texts show the localized max label.
	/// </summary>
	protected void UpdateExpInfo(double newExp)
	{
		// The progress bar is hidden whenever there is no card or game card, before the early
		// return.
		cardBase.SetExpProgressVisibility(linkedCard != null && linkedCard.GetGameCard() != null);
		if (linkedCard == null || linkedCard.GetGameCard() == null)
		{
			return;
		}
		if ((int)linkedCard.Card.rarity < Enum.GetNames(typeof(global::Core.Enums.Rarity)).Length - 1)
		{
			int maxExp = PersistentSingleton<InitDataManager>.instance.XpCardCosts[(int)(linkedCard.Card.rarity + 1)].xpEvolveCost;
			int currentExp = (int)newExp;
			cardBase.SetExpProgress(currentExp, maxExp);
			IsLevelUpButtonEnabled = ((float)currentExp / (float)maxExp >= 1f);
			// The cost text is the next rarity's evolveGoldCost followed by an inline gold icon
			// sprite tag.
			UpgradeCostText = PersistentSingleton<InitDataManager>.instance.XpCardCosts[(int)(linkedCard.Card.rarity + 1)].evolveGoldCost + "<sprite name=goldCurrencyIcon>";
		}
		else
		{
			cardBase.SetExpProgressProgress(1f);
			cardBase.SetExpProgressText(global::Foundation.LocalizationService.Instance.Get("OTHER_MAX").ToUpper());
			IsLevelUpButtonEnabled = false;
			UpgradeCostText = global::Foundation.LocalizationService.Instance.Get("OTHER_MAX").ToUpper();
		}
	}

	protected virtual void UpdatePackageName()
	{
		PackageName = linkedCard.GetCardPackageName();
	}

	protected void UpdateVisiblities()
	{
		// Image and border show whenever a card is set, the empty placeholder included; the border
		// then takes the card's rarity styling.
		cardBase.SetCardImageVisiblity(linkedCard != null);
		cardBase.SetBorderVisiblity(linkedCard != null);
		if (linkedCard != null)
		{
			cardBase.ChangeCardBorderElements(linkedCard.Card.rarity);
		}
	}

	public override void Dispose()
	{
		// Unsubscribes before base disposal so the card's events no longer reach this slot.
		if (linkedCard != null)
		{
			linkedCard.onCardUpdated -= UpdateCard;
			linkedCard.onExperienceChanged -= UpdateExpInfo;
		}
		base.Dispose();
	}

	public override void Init()
	{
		base.Init();
		cardBase = gameObject.GetComponentInChildren<GUICardBase>();
		UpdateCard(linkedCard ?? LinkedCard.EmptyGameCard);
	}

	public void LoadImage()
	{
		// Missing, unowned and "empty" cards get the card back with border, image and mana hidden;
		// owned cards use PackageName, so UpdatePackageName must run first.
		if (linkedCard == null || !linkedCard.IsOwned || linkedCard.Card.codeName == "empty")
		{
			HideCardBase();
			cardBase.SetImageMaterial("rewers");
		}
		else
		{
			cardBase.SetImageMaterial(PackageName);
			cardBase.SetCardImageVisiblity(true);
		}
	}

	public virtual void CardOnClick()
	{
		// Asks the parent to hide buttons across cards, passing this card, then toggles this
		// card's own panel; HeroCardOnClick does the same.
		parentViewModel.HideButtonsInAllCards(this);
		if (IsShowingButtons)
		{
			HideButtons(false);
		}
		else
		{
			ShowButtons();
		}
	}

	public virtual void ShowButtons()
	{
		// The three animation properties notify the view; nothing changes when buttons are not
		// allowed or are already shown.
		if (AreButtonsVisible && !IsShowingButtons)
		{
			ChangeButtonAnimation = showButtonAnimation;
			LevelUpButtonAnimation = showButtonAnimation;
			InfoButtonAnimation = showButtonAnimation;
			IsShowingButtons = true;
		}
	}

	public virtual void HideButtons(bool force = false)
	{
		if (AreButtonsVisible && IsShowingButtons)
		{
			ChangeButtonAnimation = hideButtonAnimation;
			LevelUpButtonAnimation = hideButtonAnimation;
			InfoButtonAnimation = hideButtonAnimation;
			IsShowingButtons = false;
		}
	}

	public void HeroCardOnClick()
	{
		parentViewModel.HideButtonsInAllCards(this);
		if (IsShowingButtons)
		{
			HideButtons(false);
		}
		else
		{
			ShowButtons();
		}
	}

	public void SetCardEmpty()
	{
		// Plays the "Show" change animation, swaps in the shared empty card and then shows the
		// card back.
		ChangeCardAnimation = "Show";
		UpdateCard(LinkedCard.EmptyGameCard);
		LoadImage();
	}

	public virtual void ChangeOnClick()
	{
		// Each action closes the panel first, then hands the card, and except for level up the
		// slot, to the parent.
		HideButtons(false);
		parentViewModel.HandleChangeOnClick(linkedCard, cardSlot);
	}

	public virtual void LevelUpOnClick()
	{
		HideButtons(false);
		parentViewModel.HandleLevelUpOnClick(linkedCard);
	}

	public virtual void InfoOnClick()
	{
		HideButtons(false);
		parentViewModel.HandleInfoOnClick(linkedCard, cardSlot);
	}

	public void CompareOnClick()
	{
		HideButtons(false);
		parentViewModel.HandleCompareOnClick(linkedCard, cardSlot);
	}

	public void DisableButtonsPanel()
	{
		HideButtons(false);
	}

	public void ToggleGrayscale(bool isOn)
	{
		cardBase.ToggleGrayscale(isOn, false, true);
	}

	public void HideCardBase()
	{
		cardBase.SetBorderVisiblity(false);
		cardBase.SetCardImageVisiblity(false);
		cardBase.SetManaVisiblity(false);
	}

	public string PackageName
	{
		get
		{
			return this.packageName;
		}
		set
		{
			this.packageName = value;
			NotifyProperty("PackageName", PackageName);
		}
	}

	public bool AreButtonsVisible
	{
		get
		{
			return this.areButtonsVisible;
		}
		set
		{
			// Unlike the other bound properties, this one notifies only when the value changes.
			if (value != this.areButtonsVisible)
			{
				this.areButtonsVisible = value;
				NotifyProperty("AreButtonsVisible", this.areButtonsVisible);
			}
		}
	}

	public bool IsChangeButtonEnabled
	{
		get
		{
			return this.isChangeButtonEnabled;
		}
		set
		{
			this.isChangeButtonEnabled = value;
			NotifyProperty("IsChangeButtonEnabled", IsChangeButtonEnabled);
		}
	}

	public bool IsInfoButtonEnabled
	{
		get
		{
			return this.isInfoButtonEnabled;
		}
		set
		{
			this.isInfoButtonEnabled = value;
			NotifyProperty("IsInfoButtonEnabled", IsInfoButtonEnabled);
		}
	}

	public bool IsCompareButtonEnabled
	{
		get
		{
			return this.isCompareButtonEnabled;
		}
		set
		{
			this.isCompareButtonEnabled = value;
			NotifyProperty("IsCompareButtonEnabled", IsCompareButtonEnabled);
		}
	}

	public bool IsLevelUpButtonEnabled
	{
		get
		{
			return this.isLevelUpButtonEnabled;
		}
		set
		{
			this.isLevelUpButtonEnabled = value;
			NotifyProperty("IsLevelUpButtonEnabled", IsLevelUpButtonEnabled);
		}
	}

	public string ChangeCardButtonText
	{
		get
		{
			return this.changeCardButtonText;
		}
		set
		{
			this.changeCardButtonText = value;
			NotifyProperty("ChangeCardButtonText", ChangeCardButtonText);
		}
	}

	public string ChangeButtonAnimation
	{
		get
		{
			return this.changeButtonAnimation;
		}
		set
		{
			this.changeButtonAnimation = value;
			NotifyProperty("ChangeButtonAnimation", ChangeButtonAnimation);
		}
	}

	public string AddCardButtonText
	{
		get
		{
			return this.addCardButtonText;
		}
		set
		{
			this.addCardButtonText = value;
			NotifyProperty("AddCardButtonText", this.addCardButtonText);
		}
	}

	public string LevelUpButtonAnimation
	{
		get
		{
			return this.levelUpButtonAnimation;
		}
		set
		{
			this.levelUpButtonAnimation = value;
			NotifyProperty("LevelUpButtonAnimation", LevelUpButtonAnimation);
		}
	}

	public string InfoButtonAnimation
	{
		get
		{
			return this.infoButtonAnimation;
		}
		set
		{
			this.infoButtonAnimation = value;
			NotifyProperty("InfoButtonAnimation", InfoButtonAnimation);
		}
	}

	public string ChangeCardAnimation
	{
		get
		{
			return this.changeCardAnimation;
		}
		set
		{
			this.changeCardAnimation = value;
			NotifyProperty("ChangeCardAnimation", ChangeCardAnimation);
		}
	}

	public string UpgradeCostText
	{
		get
		{
			return this.upgradeCostText;
		}
		set
		{
			this.upgradeCostText = value;
			NotifyProperty("UpgradeCostText", UpgradeCostText);
		}
	}

	public string InventoryItemBonusText
	{
		get
		{
			return this.inventoryItemBonusText;
		}
		set
		{
			this.inventoryItemBonusText = value;
			NotifyProperty("InventoryItemBonusText", InventoryItemBonusText);
		}
	}

	public Sprite ItemBonusSprite
	{
		get
		{
			return this.itemBonusSprite;
		}
		set
		{
			this.itemBonusSprite = value;
			NotifyProperty("ItemBonusSprite", ItemBonusSprite);
		}
	}

	public string InventoryItemName
	{
		get
		{
			return this.inventoryItemName;
		}
		set
		{
			this.inventoryItemName = value;
			NotifyProperty("InventoryItemName", InventoryItemName);
		}
	}

	public Color InventoryItemStatColor
	{
		get
		{
			return this.inventoryItemStatColor;
		}
		set
		{
			this.inventoryItemStatColor = value;
			NotifyProperty("InventoryItemStatColor", InventoryItemStatColor);
		}
	}

	public string GetInactiveClickKey(string buttonKey, Dictionary<string, Func<string>> generatorsDictionary)
	{
		// Resolves the key through GUIViewModel.ResolveInactiveButtonClick with the given
		// generators.
		return GUIViewModel.ResolveInactiveButtonClick(buttonKey, generatorsDictionary);
	}

	public virtual void SetupKeyGenerators()
	{
		// Maps the level-up button's key to HandleEvolveInactiveClick; it is virtual and called
		// from the slot constructor.
		inactiveClickKeyGenerators = new Dictionary<string, Func<string>>();
		inactiveClickKeyGenerators.Add("FT_GUIBuildDeckBuilderCard_LevelUp", HandleEvolveInactiveClick);
	}

	private string HandleEvolveInactiveClick()
	{
		// Picks the message for a tap on the disabled level-up button, checking max rarity, then
		// missing exp, then ownership. At max rarity the cost is taken as 1 so the next rarity's
		// entry is not indexed; exp 80 against cost 100 gives 0.8 and returns the not-enough-exp
		// key.
		double cardMaxExp = (!linkedCard.IsMaxRarity()) ? PersistentSingleton<InitDataManager>.instance.XpCardCosts[(int)(linkedCard.Card.rarity + 1)].xpEvolveCost : 1.0;
		double cardCurrentExp = (linkedCard != null && linkedCard.UserCard != null) ? linkedCard.UserCard.Experience : 0.0;
		float expPercentage = (float)(cardCurrentExp / cardMaxExp);
		if ((int)linkedCard.Card.rarity >= Enum.GetNames(typeof(global::Core.Enums.Rarity)).Length - 1)
		{
			return "FT_CARD_EVOLVE_MAX_LEVEL_REACHED";
		}
		if (expPercentage < 1f)
		{
			return "FT_CARD_EVOLVE_NOT_ENOUGH_EXP";
		}
		if (!linkedCard.IsOwned)
		{
			return "FT_CARD_NOT_OWNED";
		}
		return "FT_GENERIC_INACTIVE_CLICK";
	}

	public const string showButtonAnimation = "Show";

	public const string hideButtonAnimation = "Hide";

	public const string changeCardAnimationName = "Show";

	public GUIBuildDeckBuilderMenu parentViewModel;

	/// <summary>
	/// Stays -1 when built by the parameterless constructor; forwarded to the parent by Change,
	/// Info and Compare.
	/// </summary>
	protected int cardSlot = -1;

	/// <summary>
	/// The card whose events this slot is subscribed to while it holds it.
	/// </summary>
	protected LinkedCard linkedCard;

	protected GUICardBase cardBase;

	protected Dictionary<string, Func<string>> inactiveClickKeyGenerators;

	private string packageName;

	private bool areButtonsVisible;

	private bool isChangeButtonEnabled;

	private bool isInfoButtonEnabled;

	private bool isCompareButtonEnabled;

	private bool isLevelUpButtonEnabled;

	private string changeCardButtonText;

	private string changeButtonAnimation;

	protected const string changeButtonText = "Change";

	private string addCardButtonText;

	protected const string addButtonText = "Add";

	private string levelUpButtonAnimation;

	private string infoButtonAnimation;

	private string changeCardAnimation;

	private string upgradeCostText;

	private string inventoryItemBonusText;

	private Sprite itemBonusSprite;

	private string inventoryItemName;

	private Color inventoryItemStatColor;
}
