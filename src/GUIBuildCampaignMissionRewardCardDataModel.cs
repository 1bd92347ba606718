/// <summary>
/// A reward of a campaign mission: the card (or the gold, gems or experience pseudo card), how many,
/// whether the player has earned it already, and whether it is a currency rather than a card.
/// </summary>
public class GUIBuildCampaignMissionRewardCardDataModel : GUIDataModel
{
	private readonly GameCard gameCard;
	private readonly int amount;
	private readonly bool isEarned;
	private readonly bool isCurrency;

	public GUIBuildCampaignMissionRewardCardDataModel(GameCard gameCard, int amount, bool isEarned = false, bool isCurrency = false)
	{
		this.gameCard = gameCard;
		this.amount = amount;
		this.isEarned = isEarned;
		this.isCurrency = isCurrency;
	}

	public GameCard GameCard
	{
		get { return gameCard; }
	}

	public int Amount
	{
		get { return amount; }
	}

	public bool IsEarned
	{
		get { return isEarned; }
	}

	public bool IsCurrency
	{
		get { return isCurrency; }
	}
}
