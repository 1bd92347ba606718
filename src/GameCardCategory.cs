using Core.Enums;

/// <summary>
/// Card categories as the shop names them; a GameCard's category is a CardCategory.
/// </summary>
public static class GameCardCategory
{
	public const CardCategory Hero = CardCategory.Hero;
}
