/*
 * Bindable state for a card-collection tab button's level-up badge. The badge's visibility and
 * count are exposed as notifying properties and are set together from a single amount.
 */
using Foundation.Databinding;

public class GUIBuildCardsCollectionTabButton : ObservableBehaviour
{
	public GUIBuildCardsCollectionMenu.Filter tabType;
	
    private bool isCardLevelUpIndicatorVisbile;
    public bool IsCardLevelUpIndicatorVisbile
    {
    	get {return this.isCardLevelUpIndicatorVisbile;}
    	set
    	{
    		this.isCardLevelUpIndicatorVisbile = value;
    		this.NotifyProperty("IsCardLevelUpIndicatorVisbile", this.IsCardLevelUpIndicatorVisbile);
    	}
    }
	private int cardLevelUpIndicatorValue;
    public int CardLevelUpIndicatorValue
    {
    	get {return this.cardLevelUpIndicatorValue;}
    	set
    	{
    		this.cardLevelUpIndicatorValue = value;
    		this.NotifyProperty("CardLevelUpIndicatorValue", this.CardLevelUpIndicatorValue);
    	}
    }
    
    /// <summary>
    /// A zero or negative amount hides the badge and leaves the last count unchanged. A positive
    /// amount shows it with that count.
    /// </summary>
    public void UpdateCardLevelIndicator(int amount)
    {
    	this.IsCardLevelUpIndicatorVisbile = amount > 0;
    	if (this.IsCardLevelUpIndicatorVisbile)
    	{
    		this.CardLevelUpIndicatorValue = amount;
    	}
    }
}
