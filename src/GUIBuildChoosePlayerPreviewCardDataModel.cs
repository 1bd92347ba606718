/*
 * Read-only data for one preview card: the card, how many there are and whether to show the count.
 * All values are fixed when it is built.
 */
using UIPro;

public class GUIBuildChoosePlayerPreviewCardDataModel : GUIDataModel
{
	private GameCard gameCard;
	public GameCard GameCard
	{
		get {return this.gameCard;}
	}
	
	private int amount;
	public int Amount
	{
		get {return this.amount;}
	}
	
	private bool showAmount;
	public bool ShowAmount
	{
		get {return this.showAmount;}
	}
	
	public GUIBuildChoosePlayerPreviewCardDataModel(GameCard gameCard, int amount, bool showAmount)
	{
		this.gameCard = gameCard;
		this.amount = amount;
		this.showAmount = showAmount;
	}
}
