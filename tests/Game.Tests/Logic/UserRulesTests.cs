// The signed-in user's helpers that the chest, daily spin and matchmaking screens decide by, and the
// user-data breakpoints that open an offer once the user's counts meet their requirements.
using System;
using System.Collections.Generic;
using Core;
using Core.Enums;
using Core.InitData;
using UnityEngine;
using Xunit;

namespace Game.Tests.Logic
{
	[Collection("Unity stand-in")]
	public class UserRulesTests : IDisposable
	{
		readonly User user = new User();
		readonly InitDataManager initData;

		public UserRulesTests()
		{
			initData = SignedIn.As(user);
			// Arena thresholds 0, 100 and 300; an arena applies from its minimum upward.
			initData.initData.arenas = new List<ArenaInitData>
			{
				new ArenaInitData { level = 1, minTrophies = 0 },
				new ArenaInitData { level = 2, minTrophies = 100 },
				new ArenaInitData { level = 3, minTrophies = 300 },
			};
		}

		public void Dispose()
		{
			StandIn.Reset();
		}

		[Fact]
		public void TheArenaFollowsTrophiesAndPricesAndPvpFollowTheArenaAndTheCampaign()
		{
			// 150 trophies falls in arena 2 (100 ≤ 150 < 300), which takes the second price, 20.
			initData.GameSettings.matchmakingLockPrices = new List<int> { 10, 20, 30 };
			initData.GameSettings.campaignIdFinishedForPVP = 3;
			user.Trophies = 150;
			user.CampaignStage = 3;

			Assert.Equal(2, user.GetCurrentArena().level);
			Assert.Equal(new[] { 2, 3 }, Array.ConvertAll(user.GetCurrentAndNextArenas(), a => a.level));
			Assert.Equal(20, user.GetMatchmakingLockPrice());
			// Stage 3 is not enough; multiplayer opens once stage 4 and 300 trophies are set
			// together, and the test does not separate the two.
			Assert.False(user.IsMultiplayerAvailable());
			user.Trophies = 300;
			user.CampaignStage = 4;
			// In the top arena, the next arena repeats the current one.
			Assert.Equal(new[] { 3, 3 }, Array.ConvertAll(user.GetCurrentAndNextArenas(), a => a.level));
			Assert.True(user.IsMultiplayerAvailable());
			user.Trophies = 0;
			user.MaxTrophies = 100;
			Assert.Equal(1, user.GetCurrentArena().level);
			Assert.Equal(3, user.GetTheBestArena().level);
		}

		[Fact]
		public void TheFreeSpinComesBackAtTheFirstDailyResetAfterTheLastOne()
		{
			initData.GameSettings.dailyRewardResetTime = "10:00:00";

			// The last spin at 09:00 comes before that day's 10:00 reset, so the next spin is at
			// 10:00 the same day; at 11:00 it moves to the next day. DateTime equality compares
			// ticks only, so Kind does not matter.
			user.DailyRewardsLastFreeSpin = new DateTime(2024, 3, 5, 9, 0, 0, DateTimeKind.Utc);
			Assert.Equal(new DateTime(2024, 3, 5, 10, 0, 0), user.NextFreeSpinTime());
			user.DailyRewardsLastFreeSpin = new DateTime(2024, 3, 5, 11, 0, 0, DateTimeKind.Utc);
			Assert.Equal(new DateTime(2024, 3, 6, 10, 0, 0), user.NextFreeSpinTime());
			// That reset lies long in the past, so a spin is free; a spin taken now removes it.
			Assert.True(user.HasFreeSpin());
			user.DailyRewardsLastFreeSpin = TimeManager.CurrentUTCTime;
			Assert.False(user.HasFreeSpin());
		}

		[Fact]
		public void AChestIsReadyToUnlockOnlyWithAFreeGoblinAndAChestNotYetStarted()
		{
			UserChest started = new UserChest { startUnlockDate = "2024-03-05T10:00:00.000Z" };
			// The only goblin works at index 0, the started chest.
			UserGoblinChestWorker goblin = new UserGoblinChestWorker { workingAtChest = 0 };
			// A null entry is an empty slot.
			user.Chests = new List<UserChest> { started, null };
			user.ChestGoblins = new List<UserGoblinChestWorker> { goblin };

			Assert.True(user.HasAnyChestSlotFree());
			Assert.False(user.HasAnyChestReadyToUnlock());
			// Filling the empty slot leaves none free, and the unstarted chest is not ready while
			// the only goblin is busy.
			user.Chests[1] = new UserChest();
			Assert.False(user.HasAnyChestSlotFree());
			Assert.False(user.HasAnyChestReadyToUnlock());
			// -1 marks the goblin as idle.
			goblin.workingAtChest = -1;
			Assert.True(user.HasAnyChestReadyToUnlock());
		}

		[Fact]
		public void ABreakpointRunsItsActionOnlyWhenEveryRequirementHolds()
		{
			new GameObject("shop").AddComponent<ShopManager>();
			// The action is observed only through log messages that mention its promotion id.
			List<string> logs = new List<string>();
			Action<string, string, LogType> listen = (message, stack, type) => logs.Add(message);
			BreakpointTrigger pvpEnd = new BreakpointTrigger(BreakpointTriggerType.OnPvPBattleEnd);
			pvpEnd.breakpoints.Add(new UserDataBreakpoint("losing streak", new List<UserDataBreakpointRequirement>
			{
				new UserDataBreakpointRequirement { type = BreakpointUserDataRequirementType.PvPDefenceLoses, comparison = BreakpointComparisonType.EGreater, comparisonValue = 6 },
				new UserDataBreakpointRequirement { type = BreakpointUserDataRequirementType.Gems, comparison = BreakpointComparisonType.Less, comparisonValue = 50 },
			}, new BreakpointAction { type = BreakpointActionType.Popup, promotionId = "comeback offer" }));
			// Both requirements must hold: defence losses taken as Loses minus LosesAttacks, 10 -
			// 5 = 5, miss ≥ 6, while Gems 10 < 50 holds; at 10 - 4 = 6 both hold.
			user.Loses = 10;
			user.LosesAttacks = 5;
			user.Gems = 10;

			// The listener is removed in finally so that a failed assert does not leave it on the
			// static event.
			StandIn.LogMessage += listen;
			try
			{
				pvpEnd.Activate();
				Assert.DoesNotContain(logs, l => l.Contains("comeback offer"));
				user.LosesAttacks = 4;
				pvpEnd.Activate();
				Assert.Contains(logs, l => l.Contains("comeback offer"));
			}
			finally
			{
				StandIn.LogMessage -= listen;
			}
		}
	}
}
