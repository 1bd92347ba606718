// J25 rewarded ad, J26 daily spin, J27 achievements and J28 arena, level-up and tier-spending rewards, through
// AdManager and the watch-ad popup, BackendServices' spin and reward requests and AchievementManager, on a logged-in
// game.
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;
using GameSparks.Core;
using Game.Tests.Jobs.Base;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class RewardJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void WithNoAdTheWatchAdPopupOffersNothingToWatchOrClaim()
		{
			BaseView.Reach(session);
			int gems = User.LocalUser.Gems;
			GUIBuildWatchAdPopup popup = GUIBuild.instance.watchAdPopup;

			popup.Show();
			Assert.False(AdManager.instance.IsAdAvailable);
			Assert.False(popup.IsWatchAdButtonEnabled);
			Assert.False(popup.IsClaimButtonEnabled);
			bool started = false;
			AdManager.instance.onRewardedVideoAdStarted += () => started = true;
			AdManager.instance.ShowRewardedVideoAd();
			session.Frames();

			Assert.False(started);
			Assert.Null(session.Sent("ValidateRewardedVideoAd"));
			Assert.Equal(gems, User.LocalUser.Gems);
		}

		[Fact]
		public void TheFreeSpinSendsItsTicketAndAppliesTheReward()
		{
			DailyState state = null;
			BackendServices.instance.GetDailyRewardsState(s => state = s);
			session.Frames();
			Assert.True(state.hasFreeSpin);
			GSServerStandIn.SetAnswer("UseFreeTickets", "{\"scriptData\": {\"rewardName\": \"Gold100\", \"UserGold\": 300, "
				+ "\"dailyState\": {\"userId\": \"$userId\", \"day\": 1, \"tickets\": 0, \"lastFreeSpin\": \"$now\", \"hasFreeSpin\": false}}}");
			Pair<DailyState, string> spin = null;

			BackendServices.instance.UseFreeTickets(p => spin = p);
			session.Frames();

			Assert.NotNull(session.Sent("UseFreeTickets"));
			Assert.Equal("Gold100", spin.val2);
			Assert.False(spin.val1.hasFreeSpin);
			Assert.Equal(300, User.LocalUser.Gold);
		}

		[Fact]
		public void AReachedAchievementIsUnlockedAndItsRewardClaimed()
		{
			InitDataManager.instance.initData.achievements.Add(new AchievementInitData
			{
				achievementId = "Loyal",
				achievementType = AchievementType.LoginDaysNumber,
				tiers = new List<AchievementTier> { new AchievementTier { chestReward = "WoodenChest", conditionParams = { new AchievementConditionParam("Days:1") } } },
			});
			GSServerStandIn.SetAnswer("GetUserAchievements", "{\"scriptData\": {\"achievements\": {}}}");
			AchievementManager achievements = AchievementManager.instance;
			Assert.True(session.Start.RunUntil(() => achievements.DownloadedUserAchievements, 60), "achievements not downloaded");

			achievements.CheckAchievements();
			session.Frames();
			GSData unlocked = session.Sent("SetAchievementStage").Attributes;
			Assert.Equal("Loyal", unlocked.GetString("achievementId"));
			Assert.Equal(1, unlocked.GetInt("tierStage"));
			Assert.Equal(1, achievements.UserAchievements["Loyal"].tierStage);

			bool claimed = false;
			achievements.ClaimAchievementReward("Loyal", 1, () => claimed = true, () => Assert.Fail("failed"));
			session.Frames();

			Assert.True(claimed);
			Assert.Equal("Loyal", session.Sent("ClaimAchievementReward").Attributes.GetString("achievementId"));
			Assert.Equal("WoodenChest", achievements.UserAchievements["Loyal"].tiers[0].claimedReward);
		}

		[Fact]
		public void ClaimedRewardsAndSpendingTiersComeFromTheServersAnswers()
		{
			GSServerStandIn.SetAnswer("TriggerReceiveReward", "{\"scriptData\": {"
				+ "\"UserAddChest\": {\"chests\": [{\"chestCodeName\": \"WoodenChest\", \"openTime\": 10, \"createDate\": \"$now\"}], \"chestsIds\": [1]},"
				+ "\"TierSpendingCreates\": [{\"tierSpendingId\": \"Spend1\", \"currencyType\": 1, \"exp\": 0, \"tiers\": [{\"trigger\": 10, \"reward\": \"WoodenChest\"}, {\"trigger\": 50, \"reward\": \"StarChest\"}]}],"
				+ "\"TierSpendingExpAdds\": [{\"value\": 20, \"currencyType\": 1}]}}");
			bool claimed = false;

			BackendServices.instance.TriggerReceiveReward("Arena2Reward", () => claimed = true);
			session.Frames();

			Assert.True(claimed);
			Assert.Equal("Arena2Reward", session.Sent("TriggerReceiveReward").Attributes.GetString("triggeredRewardId"));
			Assert.Equal("WoodenChest", User.LocalUser.Chests[1].chestCodeName);
			TierSpendingData spending = User.LocalUser.TierSpendings.Find(t => t.tierSpendingId == "Spend1");
			Assert.Equal(20, spending.exp);
			Assert.True(spending.tiers[0].isUnlocked);
			Assert.False(spending.tiers[1].isUnlocked);

			BackendServices.instance.RedeemTier("Spend1", 0, () => { });
			session.Frames();
			GSData redeem = session.Sent("RedeemTier").Attributes;
			Assert.Equal("Spend1", redeem.GetString("tierSpendingId"));
			Assert.Equal(0, redeem.GetInt("tierId"));
		}
	}
}
