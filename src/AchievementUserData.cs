using System;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Core.InitData;

[Serializable]
public class AchievementUserData
{
	public string achievementId;		// The id of the achievement this user data is for.
	public int tierStage;	// Stage for the achievement for this user
	
	// Tiers this user has unlocked for the achievement, index 0 is tier 1. Includes info whether the reward has been claimed.
	public List<AchievementTierUserData> tiers = new List<AchievementTierUserData>();	

	/// <summary>
	/// Returns true if the user has all the stages for this achievement.
	/// </summary>
	public bool AllStagesUnlocked
	{
		get 
		{
			var initData = InitDataManager.instance.GetAchievementData(achievementId);
			// All stages count as unlocked once tierStage reaches the tier count in the init data;
			// a higher stage also counts.
			if (initData.tiers.Count > tierStage)
			{
				return false;
			}

			return true;
		}
	}

	/// <summary>
    /// Returns true if there's any unclaimed rewards.
	/// </summary>
	public bool HasUnclaimedRewards
	{
		get
		{
			// Only the first tierStage entries are checked, so tiers must hold at least that many;
			// null entries are skipped.
			for (int i = 0; i < tierStage; ++i)
            {
				if (tiers[i] != null && tiers[i].claimedReward.IsNullOrEmpty())
                	{
					return true;
                }
            }

			return false;
        }
    }

	/// <summary>
	/// Returns true if all rewards for the stages the player has unlocked have been claimed.
	/// </summary>
	public bool AllRewardsClaimed
	{
		get
		{
				if (!AllStagesUnlocked)
				{
                    return false;
				}
			
			for (int i = 0; i < tiers.Count; i++)
			{
				// Here a null tier counts as unclaimed.
				if (tiers[i] == null || tiers[i].claimedReward.IsNullOrEmpty())
				{
					return false;
				}
			}

			return true;
		}
	}

	/// <summary>
	/// Returns the index of the lowest tier the user hasn't claimed a reward for.
	/// Maximum returned index is maxTier.
	/// </summary>
	/// <param name="maxTier">Max tier to return.</param>
	public int GetLowestTierWithUnclaimedReward(int maxTier)
	{
		var hitUnclaimedReward = false;
		var index = 0;

		for (int i = 0; i < tiers.Count; i++)
		{
			index = i;
			if (tiers[i] == null || tiers[i].claimedReward.IsNullOrEmpty())
			{
				hitUnclaimedReward = true;
				break;
			}
		}

		if (!hitUnclaimedReward)
		{
			index = tiers.Count;
		}

		// One-based: first unclaimed at index 1 returns 2; three tiers all claimed returns 4,
		// capped by maxTier.
		return Mathf.Min(index + 1, maxTier);
	}

	public AchievementInitData GetInitData()
	{
		return InitDataManager.instance.GetAchievementData(achievementId);
	}
}
