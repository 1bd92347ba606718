// J25 rewarded ad and J28 arena, level-up and tier-spending rewards, through AdManager and the watch-ad popup and
// BackendServices' reward requests, on a logged-in game.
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
