/*
 * Holds the bindable state of one shop category tab: whether it shows a discount and its label,
 * and whether it shows a counter and its number. Each property setter stores the value and then
 * raises a change notification under the property's name, so bound views refresh. UpdateDiscount
 * and UpdateCounter derive these properties from raw numbers.
 */
using Core.Enums;
using Foundation.Databinding;

public class GUIBuildShopTabButton : ObservableBehaviour
{
	public ShopCategoryType shopCategory;

	private bool isDiscounted;
	public bool IsDiscounted
	{
		get
		{
			return this.isDiscounted;
		}
		set
		{
			this.isDiscounted = value;
			this.NotifyProperty("IsDiscounted", (object)this.IsDiscounted);
		}
	}

	private string discountText;
	public string DiscountText
	{
		get
		{
			return this.discountText;
		}
		set
		{
			this.discountText = value;
			this.NotifyProperty("DiscountText", this.DiscountText);
		}
	}

	private bool isCounterVisible;
	public bool IsCounterVisible
	{
		get
		{
			return this.isCounterVisible;
		}
		set
		{
			this.isCounterVisible = value;
			this.NotifyProperty("IsCounterVisible", this.IsCounterVisible);
		}
	}

	private int counterAmount;
	public int CounterAmount
	{
		get
		{
			return this.counterAmount;
		}
		set
		{
			this.counterAmount = value;
			this.NotifyProperty("CounterAmount", this.CounterAmount);
		}
	}

	public void UpdateDiscount(float discount)
	{
		// A discount of 0.25 gives "-25%". A zero or negative discount only clears IsDiscounted,
		// and DiscountText keeps its previous value.
		this.IsDiscounted = (discount > 0f);
		if (this.IsDiscounted)
		{
			this.DiscountText = "-" + (discount * 100f) + "%";
		}
	}
	
	public void UpdateCounter(int count)
	{
		this.CounterAmount = count;
		// A zero or negative count hides the counter, but CounterAmount still stores that count.
		this.IsCounterVisible = (count > 0);
	}
}
