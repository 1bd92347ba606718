// The achievement checkers: each compares the signed-in user's counts with the condition of the first locked tier,
// and keeps the value it compared for the unlock report.
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;
using UnityEngine;
using Xunit;

namespace Game.Tests.Logic
{
	/// <summary>
	/// Same collection as the other Unity tests, so that they run one at a time against the shared
	/// signed-in user.
	/// </summary>
	[Collection("Unity stand-in")]
	public class AchievementCheckTests : IDisposable
	{
		/// <summary>
		/// A bare User; each test sets only the counts that the checker it calls reads.
		/// </summary>
		readonly User user = new User();
		readonly InitDataManager initData;

		public AchievementCheckTests()
		{
			// SignedIn.As returns the init data manager whose arenas and achievements the tests
			// replace or extend.
			initData = SignedIn.As(user);
		}

		public void Dispose()
		{
			StandIn.Reset();
		}

		/// <summary>
		/// Builds a tier with a single condition whose value is kept as text.
		/// </summary>
		static AchievementTier Tier(AchievementCondType type, string value)
		{
			AchievementTier tier = new AchievementTier();
			tier.conditionParams.Add(new AchievementConditionParam { paramType = type, value = value });
			return tier;
		}

		[Fact]
		public void AMissionConditionNeedsTheStageAfterItAndAnArenaConditionCountsArenasFromZero()
		{
			AchievementTier mission = Tier(AchievementCondType.MissionId, "5");
			AchievementTier arena = Tier(AchievementCondType.ArenaId, "3");
			initData.initData.arenas = new List<ArenaInitData>
			{
				new ArenaInitData { level = 1, minTrophies = 0 },
				new ArenaInitData { level = 2, minTrophies = 100 },
				new ArenaInitData { level = 3, minTrophies = 200 },
				new ArenaInitData { level = 4, minTrophies = 300 },
			};

			// A mission condition of 5 needs stage 6: stage 5 fails, stage 6 passes and caches 6.
			user.CampaignStage = 5;
			// Arena 3 counts from zero, so it is the fourth arena with 300 minimum trophies: 299
			// fails, 300 passes and caches 3.
			user.Trophies = 299;
			Assert.False(AchievementManager.CheckAchievementCampaignMission(mission));
			Assert.False(AchievementManager.CheckAchievementReachArena(arena));
			user.CampaignStage = 6;
			user.Trophies = 300;
			Assert.True(AchievementManager.CheckAchievementCampaignMission(mission));
			Assert.True(AchievementManager.CheckAchievementReachArena(arena));
			Assert.Equal(6, mission.RepresentativeUserIntValueCache);
			Assert.Equal(3, arena.RepresentativeUserIntValueCache);
		}

		[Fact]
		public void DefencesAreTheWinsThatWereNotAttacks()
		{
			AchievementTier defences = Tier(AchievementCondType.Defences, "3");
			// Defences are Wins minus WinsAttacks: 10 - 8 = 2 is short of 3, and 11 - 8 = 3 meets
			// it.
			user.Wins = 10;
			user.WinsAttacks = 8;

			Assert.False(AchievementManager.CheckAchievementBaseDefended(defences));
			user.Wins = 11;
			Assert.True(AchievementManager.CheckAchievementBaseDefended(defences));
		}

		[Fact]
		public void TheTierCheckedIsTheFirstLockedOneAndAFullStageCountEndsTheChecks()
		{
			initData.initData.achievements.Add(new AchievementInitData
			{
				achievementId = "a",
				tiers = new List<AchievementTier> { new AchievementTier(), new AchievementTier(), new AchievementTier() },
			});
			AchievementUserData progress = new AchievementUserData { achievementId = "a", tierStage = 2 };

			// With no progress, the first tier, 0, is the one checked.
			Assert.Equal(0, AchievementManager.GetTierIdToCheck(null));
			// With tierStage 2, tiers 0 and 1 are unlocked, so tier 2 is the first locked one.
			Assert.Equal(2, AchievementManager.GetTierIdToCheck(progress));
			Assert.False(progress.AllStagesUnlocked);
			// A tierStage of 3 equals the three tiers of "a", so every stage counts as unlocked.
			progress.tierStage = 3;
			Assert.True(progress.AllStagesUnlocked);
		}
	}
}
