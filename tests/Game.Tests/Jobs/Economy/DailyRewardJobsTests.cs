// J26 daily reward spin at the player's base, as the host's scenes hold it: the main menu's daily rewards button opens
// the wheel on the server's daily state, the spin button spends the free spin, the wheel lands on the server's reward
// and its popup shows it; the claim hands it to the HUD. Without a free spin a ticket is bought and spent; a refused
// spin gives the button back.
using System;
using System.Linq;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class DailyRewardJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		static GUIBuildDailyRewardsMenu Menu
		{
			get { return GUIBuild.instance.MainMenuController.GetComponentInChildren<GUIBuildDailyRewardsMenu>(true); }
		}

		void Open()
		{
			GUIBuild.instance.MainMenu.OnDailyRewardsButtonClick();
			Assert.True(session.Start.RunUntil(() => Menu.IsVisible && Menu.IsSpinButtonEnabled, 30 * 3), "the daily rewards menu is not shown");
			Assert.NotNull(session.Sent("GetDailyRewardsState"));
		}

		[Fact]
		public void TheFreeSpinLandsOnTheServersRewardWhichThePopupShows()
		{
			Open();
			GUIBuildDailyRewardsDailyRewardPanel[] tiles = Menu.GetComponentsInChildren<GUIBuildDailyRewardsDailyRewardPanel>();
			Assert.Equal(new[] { "Gold100", "WoodenChest", "Gems10" }, tiles.Select(t => t.Model.rewardName));
			Assert.Equal(new[] { true, true, false }, tiles.Select(t => t.IsEnabled));
			Assert.Equal("DAILY_REWARDS_FREE_SPIN", Menu.SpinButtonText);

			Menu.OnSpinButtonClick();
			session.Frames();
			Assert.NotNull(session.Sent("UseFreeTickets"));
			Assert.False(Menu.IsSpinButtonEnabled);
			GUIBuildDailyRewardsRewardPopup popup = Menu.rewardPopup;
			Assert.True(session.Start.RunUntil(() => popup.IsVisible, 30 * 10), "no reward popup");
			Assert.Equal("100", popup.RewardMultiplier);

			popup.OnClaimClick();
			session.Frames();
			Assert.False(popup.IsVisible);
			Assert.Equal(300, User.LocalUser.Gold);
			Assert.False(Menu.DailyRewardState.hasFreeSpin);
			Assert.Equal("DAILY_REWARDS_SPIN", Menu.SpinButtonText);
		}

		[Fact]
		public void WithoutAFreeSpinATicketIsBoughtInTheShopThenSpent()
		{
			GSServerStandIn.SetAnswer("GetDailyRewardsState", "{\"scriptData\": {\"dailyState\": {\"userId\": \"$userId\", \"day\": 1, \"tickets\": 0, "
				+ "\"lastFreeSpin\": \"$now\", \"lastPaidSpin\": \"2000-01-01T00:00:00.000Z\", \"friendsCount\": 0, \"hasFreeSpin\": false}}}");
			Open();
			Assert.Equal("DAILY_REWARDS_SPIN", Menu.SpinButtonText);
			Assert.Equal(0, User.LocalUser.DailyRewardsTickets);

			Menu.OnSpinButtonClick();
			session.Frames();
			GUIBuildShopConfirmationWindow confirmation = GUIBuild.instance.paymentPopups.shopConfirmationWindow;
			Assert.True(confirmation.IsVisible);
			Assert.Null(session.Sent("UseFreeTickets"));
			confirmation.OnConfirmationClicked();
			session.Frames();
			Assert.Equal("TicketPack1", session.Sent("BuyShopItem").Attributes.GetString("itemId"));
			Assert.Equal(1, session.Sent("UsePaidTickets").Attributes.GetInt("tickets"));
			Assert.True(session.Start.RunUntil(() => Menu.rewardPopup.IsVisible, 30 * 10), "no reward popup");
		}

		[Fact]
		public void ARefusedSpinGivesTheSpinButtonBackAndShowsNoReward()
		{
			Open();
			GSServerStandIn.SetAnswer("UseFreeTickets", "{\"error\": \"refused\"}");

			Menu.OnSpinButtonClick();
			session.Frames();

			Assert.NotNull(session.Sent("UseFreeTickets"));
			Assert.True(Menu.IsSpinButtonEnabled);
			Assert.False(InputManager.instance.IsTotalBlock);
			session.Wait(5f);
			Assert.False(Menu.rewardPopup.IsVisible);
			Assert.Equal(200, User.LocalUser.Gold);
		}
	}
}
