/*
 * View model for one inventory-item slot card in the hero deck builder, built on
 * GUIBuildDeckBuilderCard. UpdateButtons works out whether the slot is locked or empty from the
 * slot index and the hero rarity given by SetCurrentHeroRarity. The private setters of those two
 * flags then set the visibility and interactability properties, which call NotifyProperty for the
 * view bindings. Clicks on the card and its buttons go to parentViewModel, which must be assigned
 * first. Init finds the child GUICardBase, so it must run before anything that uses cardBase.
 */
using UnityEngine;
using Core;
using Core.Enums;


public class GUIBuildDeckBuilderInventoryItemCard : GUIBuildDeckBuilderCard {

    /// <summary>
    /// Every click handler below calls into this without a null check, so it must be set before the
    /// card receives input.
    /// </summary>
    public GUIBuildHeroInventoryItemMenu parentViewModel;

    // - - - - - Rarity of the hero in parent view
    Rarity currentSelectedHeroRarity;

    // ----------------------------------------- Bindings

    // -------- Getters/Setters / Fields

    bool isInventoryItemLocked;
    public bool IsInventoryItemLocked {
        get{ return isInventoryItemLocked; }
        // Greys the card out and recomputes the add button, bonus panel, lock image and
        // interactability from both the locked and the empty flags.
        private set{
            isInventoryItemLocked = value;
            cardBase.ToggleGrayscale(isInventoryItemLocked);
            // The add button shows only for an unlocked empty slot. The empty setter recomputes
            // the same expression, so the result is consistent whichever flag UpdateButtons
            // assigns last.
            IsAddButtonVisible = !IsInventoryItemLocked && IsInventoryItemEmpty;
            IsBonusPanelVisible = !IsInventoryItemEmpty;
            IsLockImageVisible = IsInventoryItemLocked;
            IsCardInteractable = !IsInventoryItemLocked;
        }
    }

    bool isInventoryItemEmpty;
    public bool IsInventoryItemEmpty {
        get{ return isInventoryItemEmpty; }
        private set{
            isInventoryItemEmpty = value;
            IsAddButtonVisible = !IsInventoryItemLocked && IsInventoryItemEmpty;
            IsBonusPanelVisible = !IsInventoryItemEmpty;
            IsInventoryItemNameVisible = !IsInventoryItemEmpty;
        }
    }

    bool isAddButtonVisible;
    public bool IsAddButtonVisible {
        get{ return isAddButtonVisible; }
        set{
            // The guarded setters raise a notification only when the value actually changes.
            if(value != isAddButtonVisible){
                isAddButtonVisible = value;
                NotifyProperty("IsAddButtonVisible",isAddButtonVisible);
            }
        }
    }

    string removeButtonAnimation;
    public string RemoveButtonAnimation {
        get{ return removeButtonAnimation; }
        set{
            if(value != removeButtonAnimation){
                removeButtonAnimation = value;
                NotifyProperty("RemoveButtonAnimation",RemoveButtonAnimation);
            }
        }
    }

    bool isCardInteractable;
    public bool IsCardInteractable{
        get{ return isCardInteractable; }
        set{
            if(value != isCardInteractable){
                isCardInteractable = value;
                NotifyProperty("IsCardInteractable",isCardInteractable);
            }
        }
    }

    bool isInventoryItemNameVisible;
    public bool IsInventoryItemNameVisible {
        get { return isInventoryItemNameVisible; }
        set {
            if (value != isInventoryItemNameVisible) {
                isInventoryItemNameVisible = value;
                NotifyProperty("IsInventoryItemNameVisible", isInventoryItemNameVisible);
            }
        }
    }

    bool isBonusPanelVisible;
    public bool IsBonusPanelVisible {
        get { return isBonusPanelVisible; }
        set {
            if (value != isBonusPanelVisible) {
                isBonusPanelVisible = value;
                NotifyProperty("IsBonusPanelVisible", isBonusPanelVisible);
            }
        }
    }

    bool isLockImageVisible;
    public bool IsLockImageVisible {
        get { return isLockImageVisible; }
        set {
            if (value != isLockImageVisible) {
                isLockImageVisible = value;
                NotifyProperty("IsLockImageVisible", IsLockImageVisible);
            }
        }
    }

    string addButtonAnimation;
    public string AddButtonAnimation {
        get{ return addButtonAnimation; }
        // Unlike the guarded setters, this raises a notification on every assignment, even when
        // the value is the same.
        set{ addButtonAnimation = value;
            NotifyProperty("AddButtonAnimation", addButtonAnimation);
        }
    }

    Sprite cardBGImage;
    public Sprite CardBgImage {
        get { return cardBGImage; }
        set {
            cardBGImage = value;
            NotifyProperty("CardBgImage", CardBgImage);
        }
    }

    string lockedText;
    public string LockedText {
        get { return lockedText; }
        set {
            lockedText = value;
            NotifyProperty("LockedText", LockedText);
        }
    }

    // -------- Constructor(s)

    public GUIBuildDeckBuilderInventoryItemCard( int newCardSlot, LinkedCard newLinkedCard = null ) {
        cardSlot = newCardSlot;
        // May be null here; Init replaces a null card with LinkedCard.EmptyGameCard.
        linkedCard = newLinkedCard;
        AreButtonsVisible = false;
    }

    // ----------------------------------------- Main Methods

    public virtual void AddOnClick() {
        // Clears the other cards' buttons the same way CardOnClick does, then takes the same
        // change path as ChangeOnClick, so adding and changing share one handler.
        parentViewModel.HideButtonsInAllCards( this );
        parentViewModel.HandleChangeOnClick(linkedCard, cardSlot);
    }

    // ----------------------------------------- Overridden Methods

    public override void Init() {
        cardBase = gameObject.GetComponentInChildren<GUICardBase>();
        cardBase.SetExpProgressVisibility( false );

        // Using the empty sentinel instead of null gives later code a card object to work with.
        // UpdateButtons compares against this sentinel to decide whether the slot is empty.
        UpdateCard((linkedCard != null) ? linkedCard : LinkedCard.EmptyGameCard);

        SetupKeyGenerators();
    }

    // Calls base.UpdateCard to do "default" card setup, and then additionally sets the custom background image
    public override void UpdateCard( LinkedCard newLinkedCard, bool sendInfoToAnalitycs = false, bool isDefenceDeckCard = false )
    {
        // isDefenceDeckCard is always passed to the base as false, whatever the caller supplies.
        base.UpdateCard( newLinkedCard, sendInfoToAnalitycs, false );
            
        // The custom background is applied only after CardBgImage has been set; otherwise the base
        // appearance stays.
        if (cardBGImage != null) 
        {
            cardBase.SetCustomBgImage( cardBGImage );
        }   
    }

    protected override void UpdatePackageName()
    {
        // A missing linked card yields an empty package name.
        PackageName = linkedCard != null ? linkedCard.GetCardPackageName() : string.Empty;
    }

    #region button states
	public override void CardOnClick() {

        // While the add button is showing, taps on the card body are ignored and adding goes
        // through AddOnClick.
        if (IsAddButtonVisible) {
            return;
        }

        // Tapping toggles the buttons: a second tap hides the buttons on all cards, while a first
        // tap clears the others and shows this card's buttons.
        if( AreButtonsVisible ) 
        {
            parentViewModel.HideButtonsInAllCards(null);
        }
        else 
        {
            parentViewModel.HideButtonsInAllCards(this);
            ShowButtons();
        }
	}
	
	public override void ShowButtons() {

        if( !AreButtonsVisible ) 
        {
            AreButtonsVisible = true;

            // The show animations start only when they are not already playing, so a repeated show
            // does not restart them.
            if( !IsShowingButtons ) 
            {
                ChangeButtonAnimation = "Show";
                LevelUpButtonAnimation = "Show";
                InfoButtonAnimation = "Show";
                RemoveButtonAnimation = "Show";
            }

            IsShowingButtons = true;
        }
	}
	
	public override void HideButtons(bool force = false) {

        if( AreButtonsVisible  ) {
			
            // The hide animation uses hideButtonAnimation and plays only if the buttons were
            // showing.
            if( IsShowingButtons ) {
                ChangeButtonAnimation = hideButtonAnimation;
                LevelUpButtonAnimation = hideButtonAnimation;
                InfoButtonAnimation = hideButtonAnimation;
                RemoveButtonAnimation = hideButtonAnimation;
            }

            IsShowingButtons = false;
            AreButtonsVisible = false;
		}
	}
	
	#endregion
	
	#region button actions 
	
	public override void InfoOnClick() {
        parentViewModel.HandleInfoOnClick( linkedCard, cardSlot );
    }
	
	public override void ChangeOnClick() {
        parentViewModel.HandleChangeOnClick(linkedCard, cardSlot);
    }
	
	public override void LevelUpOnClick() {
        parentViewModel.HandleLevelUpOnClick(linkedCard);
    }

    public void RemoveOnClick()
    {
        parentViewModel.HandleRemoveOnClick(linkedCard, cardSlot);
    }
#endregion

    public void SetCurrentHeroRarity(Rarity r)
    {
        // Only stored here; it takes effect at the next UpdateButtons call.
        currentSelectedHeroRarity = r;
    }

    /// <summary>
    /// Updates and displays the states of each button
    /// </summary>
    public override void UpdateButtons() {
        // A slot is unlocked when cardSlot <= rarity value - 4. For example, a hero whose rarity
        // value is 5 unlocks slots 0 and 1. Slot 2 then gives deficit 1, so it is locked, and
        // targetRarity is 5 + 1 = 6.
        var slotDeficit = cardSlot - ((int)currentSelectedHeroRarity - 4);
        IsInventoryItemLocked = slotDeficit > 0;

        if (IsInventoryItemLocked)
        {
            // This always reduces to cardSlot + 4, the lowest rarity value that unlocks this slot.
            var targetRarity = (int)currentSelectedHeroRarity + slotDeficit;
            LockedText = "Available for " + ((Rarity)targetRarity) + " Hero";
        }

        if( linkedCard.IsOwned && !IsInventoryItemLocked) 
        {
            // Emptiness is detected by comparing with the EmptyGameCard sentinel that Init
            // substitutes for a missing card.
            IsInventoryItemEmpty = linkedCard == LinkedCard.EmptyGameCard;

            ChangeCardButtonText = linkedCard != null ? changeButtonText : addButtonText;

            IsCompareButtonEnabled = IsChangeButtonEnabled = IsInfoButtonEnabled = true;
        }
        else 
        {
            // Locked or unowned slots are shown as empty, with their compare, change and info
            // buttons disabled.
            IsInventoryItemEmpty = true;

            IsCompareButtonEnabled = IsChangeButtonEnabled = IsInfoButtonEnabled = false;
        }

        // Experience progress is hidden on every update, as in Init.
        cardBase.SetExpProgressVisibility(false);

        // The add button animation is started only when the slot is unlocked and empty.
        if ( IsAddButtonVisible ) {
            AddButtonAnimation = "Show";
        }
    }

    public override void SetupKeyGenerators() {

        base.SetupKeyGenerators();

        // Keys for item indices 0 to 3 all map to the same locked-slot handler.
        inactiveClickKeyGenerators.Add( "FT_GUIBuildDeckBuilderInventoryItemCard__Item 0", HandleLockedSlotClick );
        inactiveClickKeyGenerators.Add( "FT_GUIBuildDeckBuilderInventoryItemCard__Item 1", HandleLockedSlotClick );
        inactiveClickKeyGenerators.Add( "FT_GUIBuildDeckBuilderInventoryItemCard__Item 2", HandleLockedSlotClick );
        inactiveClickKeyGenerators.Add( "FT_GUIBuildDeckBuilderInventoryItemCard__Item 3", HandleLockedSlotClick );
    }

    private string HandleLockedSlotClick() {
        // LockedText is written only when UpdateButtons finds the slot locked, so this shows the
        // most recent lock message.
        FloatingText.instance.Show(LockedText);
        return string.Empty;
    }
}
