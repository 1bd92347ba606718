namespace Core.Enums
{
	/// <summary>
	/// How the player's arena changed since the last session: a new best arena with a reward to
	/// claim, a higher arena, or a lower one.
	/// </summary>
	public enum ArenaPromotionType
	{
		Unlocked,
		Promoted,
		Demoted
	}
}
