using Core.InitData;

/// <summary>
/// One achievement as its panel shows it: the definition, the player's record (null before the
/// first tier), how many tiers are unlocked out of all, and the tier the panel tracks (1-based):
/// the lowest unlocked tier whose reward waits, else the next tier to unlock.
/// </summary>
public class GUIBuildAchievementPanelDataModel : GUIDataModel
{
	public readonly AchievementInitData achiInitData;
	public readonly AchievementUserData achiUserData;

	public GUIBuildAchievementPanelDataModel(AchievementInitData achiInitData, AchievementUserData achiUserData)
	{
		this.achiInitData = achiInitData;
		this.achiUserData = achiUserData;
	}

	public string AchiID
	{
		get { return achiInitData.achievementId; }
	}

	/// <summary>
	/// Unlocked tiers.
	/// </summary>
	public int AchiTier
	{
		get { return achiUserData != null ? achiUserData.tierStage : 0; }
	}

	public int TiersAmount
	{
		get { return achiInitData.tiers != null ? achiInitData.tiers.Count : 0; }
	}

	public int CurrentTrackedTierNo
	{
		get
		{
			if (achiUserData == null)
			{
				return 1;
			}
			return achiUserData.GetLowestTierWithUnclaimedReward(TiersAmount);
		}
	}

	public bool HasUnlcaimedRewards
	{
		get { return achiUserData != null && achiUserData.HasUnclaimedRewards; }
	}

	public bool AllRewardsClaimed
	{
		get { return achiUserData != null && achiUserData.AllRewardsClaimed; }
	}

	/// <summary>
	/// The tracked tier is unlocked and its reward not claimed yet.
	/// </summary>
	public bool CanClaimTrackedTier
	{
		get
		{
			int tier = CurrentTrackedTierNo;
			return achiUserData != null && tier <= achiUserData.tierStage && tier - 1 < achiUserData.tiers.Count
				&& achiUserData.tiers[tier - 1] != null && string.IsNullOrEmpty(achiUserData.tiers[tier - 1].claimedReward);
		}
	}
}
