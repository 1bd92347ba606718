/// <summary>
/// Holds a card definition with an experience amount; used as node data in LinkedCardsCache and
/// formatted for logs.
/// </summary>
public class LinkedCardSimplified
{
	public LinkedCardSimplified(GameCard gameCard, double exp)
	{
		this.GameCard = gameCard;
		Exp = exp;
	}

	public GameCard GameCard
	{
		get;
		private set;
	}

	public double Exp
	{
		get;
		set;
	}

	public static string ToString(GameCard gc, double exp)
	{
		return string.Format("{{ cardCodeName: {0}, exp: {1} }}", gc.codeName, exp);
	}

	public override string ToString()
	{
		return ToString(GameCard, Exp);
	}
}
