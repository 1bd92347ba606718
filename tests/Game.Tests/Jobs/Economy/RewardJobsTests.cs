// J25 rewarded ad and J28 tier-spending events, through AdManager and the watch-ad popup and the server's answers, on
// a logged-in game.
using System;
using System.Linq;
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
		public void ASpendingEventTheServerStartsUnlocksTheTiersItsSpendingReaches()
		{
			// Gold spent in the shop starts an event for gold spending and counts toward it.
			GSServerStandIn.SetAnswer("BuyShopItem", "{\"scriptData\": {\"UserGold\": 100, "
				+ "\"TierSpendingCreates\": [{\"tierSpendingId\": \"Spend1\", \"currencyType\": 1, \"exp\": 0, \"tiers\": [{\"trigger\": 10, \"reward\": \"WoodenChest\"}, {\"trigger\": 50, \"reward\": \"Arena1_Star\"}]}],"
				+ "\"TierSpendingExpAdds\": [{\"value\": 20, \"currencyType\": 1}]}}");

			BackendServices.instance.BuyShopItem("WoodenChestItem", () => { });
			session.Frames();

			TierSpendingData spending = User.LocalUser.TierSpendings.Single(t => t.tierSpendingId == "Spend1");
			Assert.Equal(20, spending.exp);
			Assert.True(spending.tiers[0].isUnlocked);
			Assert.False(spending.tiers[1].isUnlocked);
		}
	}
}
