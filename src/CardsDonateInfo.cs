using Core.Enums;

/// <summary>
/// Result of ClanManager.GetAmountOfCardsToDonateToUser: the card the clan mate asked for, how
/// many of it the local user may give now, and why not when none may be given.
/// </summary>
public class CardsDonateInfo
{
	public CardsDonateInfo(string cardCodeName, int cardsAmount, DonateCardException donateCardException)
	{
		CardCodeName = cardCodeName;
		CardsAmount = cardsAmount;
		DonateCardException = donateCardException;
	}

	public string CardCodeName { get; private set; }

	public int CardsAmount { get; private set; }

	public DonateCardException DonateCardException { get; private set; }

	public bool CanDonate
	{
		get { return DonateCardException == DonateCardException.None && CardsAmount > 0; }
	}
}
