// Rewarded ad and tier-spending events, through AdManager and the watch-ad popup and the shop, on a logged-in
// game.
using System;
using System.Linq;
using Game.Tests.Jobs.Base;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class RewardJobsTests : IDisposable
	{
		/// <summary>
		/// The session is made inside each test, not in a field initializer, because the spending
		/// test passes an edited player document to its constructor; Dispose relies on the test
		/// having assigned it.
		/// </summary>
		JobSession session;

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void WithNoAdTheWatchAdPopupOffersNothingToWatchOrClaim()
		{
			session = new JobSession();
			BaseView.Reach(session);
			int gems = User.LocalUser.Gems;
			GUIBuildWatchAdPopup popup = GUIBuild.instance.watchAdPopup;

			popup.Show();
			Assert.False(AdManager.instance.IsAdAvailable);
			Assert.False(popup.IsWatchAdButtonEnabled);
			Assert.False(popup.IsClaimButtonEnabled);
			// This flag turns true only if the ad's start event is raised; with no ad available it
			// must stay false.
			bool started = false;
			AdManager.instance.onRewardedVideoAdStarted += () => started = true;
			AdManager.instance.ShowRewardedVideoAd();
			session.Frames();

			Assert.False(started);
			// No validation request and unchanged gems show that a missing ad grants no reward.
			Assert.Null(session.Sent("ValidateRewardedVideoAd"));
			Assert.Equal(gems, User.LocalUser.Gems);
		}

		[Fact]
		public void GemsSpentInTheShopCountTowardASpendingEventAndUnlockTheTiersTheyReach()
		{
			// The player takes part in an event for gems spent, whose tiers are at 20 and 50 gems.
			session = new JobSession(user => user.Replace("\"TierSpendings\": []", "\"TierSpendings\": [{\"tierSpendingId\": \"Spend1\", "
				+ "\"endRoundDate\": \"2099-01-01T00:00:00.000Z\", \"endDate\": \"2099-01-01T00:00:00.000Z\", \"currencyType\": \"Gems\", \"exp\": 0, \"roundsLeft\": 1, "
				+ "\"currentRoundId\": \"1\", \"tiers\": [{\"trigger\": 20, \"reward\": \"Gold100\"}, {\"trigger\": 50, \"reward\": \"Arena1_Star\"}]}]"));
			GUIBuild.instance.MainMenu.ShopButtonOnClick();
			// This waits up to 30 frames for the shop to initialize before its tiles are looked
			// up.
			Assert.True(session.Start.RunUntil(() => GUIBuild.instance.Shop.IsInitialized, 30), "the shop is not shown");
			GUIBuildShopItem pack = GUIBuild.instance.Shop.shopCategoriesContainer.FindGuiBuildShopItem("GoldPack1");

			pack.OnClick();
			session.Frames();
			GUIBuild.instance.paymentPopups.shopConfirmationWindow.OnConfirmationClicked();
			session.Frames();

			TierSpendingData spending = User.LocalUser.TierSpendings.Single(t => t.tierSpendingId == "Spend1");
			// The event's exp equals the pack's gem price. The first tier unlocked and the second
			// not means that price is at least 20 and below 50.
			Assert.Equal((int)pack.ShopItemData.priceData.price, spending.exp);
			Assert.True(spending.tiers[0].isUnlocked);
			Assert.False(spending.tiers[1].isUnlocked);
		}
	}
}
