using System;

/// <summary>
/// Stored in AchievementUserData.tiers, where index 0 is tier 1.
/// </summary>
[Serializable]
public class AchievementTierUserData
{
	public string claimedReward;	// Reward claimed for this tier, empty if not yet claimed.
	public string claimDate;		// Date the reward was claimed.
}
