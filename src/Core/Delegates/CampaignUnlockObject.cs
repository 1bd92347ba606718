
/*
 * Two achievement delegates: one passes progress back through ref counters and name and
 * description strings, the other returns a bool for a tier.
 */
namespace Core.Delegates
{
	public delegate void CheckAchievementProgress(string achiId, AchievementTier tierToCheck, ref int current, ref int required, ref string name, ref string desc);
	public delegate bool CheckAchievement(AchievementTier tierToCheck);
}
