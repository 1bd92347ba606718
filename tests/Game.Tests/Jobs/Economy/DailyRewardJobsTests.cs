// Daily reward spin at the player's base, as the host's scenes hold it: the main menu's daily rewards button opens
// the wheel on the server's daily state, the spin button spends the free spin, the wheel lands on the server's reward
// and its popup shows it; the claim hands it to the HUD. Without a free spin a ticket is bought and spent; the spin
// used is kept for the next start.
using System;
using System.Linq;
using Core.InitData;
using Host;
using UnityEngine;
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

		/// <summary>
		/// The gold of the reward the wheel lands on (the server's Gold100), as the init data's chest of it holds it (no
		/// friends: times 1).
		/// </summary>
		static int RewardGold
		{
			get { return InitDataManager.instance.ChestsDict["Gold100"].goldMax; }
		}

		void SpinAndClaim()
		{
			Menu.OnSpinButtonClick();
			session.Frames();
			Assert.True(session.Start.RunUntil(() => Menu.rewardPopup.IsVisible, 30 * 10), "no reward popup");
			Menu.rewardPopup.OnClaimClick();
			session.Frames();
		}

		[Fact]
		public void TheFreeSpinLandsOnTheServersRewardWhichThePopupShowsAndTheGoldAdds()
		{
			Open();
			GUIBuildDailyRewardsDailyRewardPanel[] tiles = Menu.GetComponentsInChildren<GUIBuildDailyRewardsDailyRewardPanel>();
			Assert.Equal(new[] { "Gold100", "WoodenChest", "Gems10" }, tiles.Select(t => t.Model.rewardName));
			Assert.Equal(new[] { true, true, false }, tiles.Select(t => t.IsEnabled));
			Assert.Equal("DAILY_REWARDS_FREE_SPIN", Menu.SpinButtonText);
			int gold = User.LocalUser.Gold;

			Menu.OnSpinButtonClick();
			session.Frames();
			Assert.NotNull(session.Sent("UseFreeTickets"));
			Assert.False(Menu.IsSpinButtonEnabled);
			GUIBuildDailyRewardsRewardPopup popup = Menu.rewardPopup;
			Assert.True(session.Start.RunUntil(() => popup.IsVisible, 30 * 10), "no reward popup");
			Assert.Equal(RewardGold.ToString(), popup.RewardMultiplier);

			popup.OnClaimClick();
			session.Frames();
			Assert.False(popup.IsVisible);
			Assert.Equal(gold + RewardGold, User.LocalUser.Gold);
			Assert.False(Menu.DailyRewardState.hasFreeSpin);
			Assert.Equal("DAILY_REWARDS_SPIN", Menu.SpinButtonText);
		}

		[Fact]
		public void AfterTheFreeSpinATicketIsBoughtInTheShopThenSpent()
		{
			Open();
			SpinAndClaim();
			Assert.Equal("DAILY_REWARDS_SPIN", Menu.SpinButtonText);
			Assert.Equal(0, User.LocalUser.DailyRewardsTickets);
			int gold = User.LocalUser.Gold, gems = User.LocalUser.Gems;

			Menu.OnSpinButtonClick();
			session.Frames();
			GUIBuildShopConfirmationWindow confirmation = GUIBuild.instance.paymentPopups.shopConfirmationWindow;
			Assert.True(confirmation.IsVisible);
			Assert.Null(session.Sent("UsePaidTickets"));
			int price = (int)ShopManager.instance.GetShopItemPriceData("TicketPack1").price;
			confirmation.OnConfirmationClicked();
			session.Frames();
			Assert.Equal("TicketPack1", session.Sent("BuyShopItem").Attributes.GetString("itemId"));
			Assert.Equal(1, session.Sent("UsePaidTickets").Attributes.GetInt("tickets"));
			Assert.True(session.Start.RunUntil(() => Menu.rewardPopup.IsVisible, 30 * 10), "no reward popup");
			Menu.rewardPopup.OnClaimClick();
			session.Frames();

			// The ticket bought for the shop's price is spent; the reward is added.
			Assert.Equal(gems - price, User.LocalUser.Gems);
			Assert.Equal(0, User.LocalUser.DailyRewardsTickets);
			Assert.Equal(gold + RewardGold, User.LocalUser.Gold);
		}

		[Fact]
		public void TheFreeSpinUsedIsNotOfferedAgainOnTheNextStart()
		{
			Open();
			SpinAndClaim();
			int gold = User.LocalUser.Gold;

			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			Assert.True(again.RunUntil(() => GameStart.IsAtBaseView, 30 * 60 * 5), "base view not reached on the next start");
			Assert.Equal(gold, User.LocalUser.Gold);
			GUIBuild.instance.MainMenu.OnDailyRewardsButtonClick();
			Assert.True(again.RunUntil(() => Menu.IsVisible && Menu.DailyRewardState != null, 30 * 3), "the daily rewards menu is not shown");
			Assert.False(Menu.DailyRewardState.hasFreeSpin);
			Assert.Equal("DAILY_REWARDS_SPIN", Menu.SpinButtonText);
		}
	}
}
