// Promotions at the player's base, as the host's scenes hold it: the server's offers come at login; a player for
// whom multiplayer is open (past the campaign's first mission) entering the base starts the main menu's one-time offer
// on the server, whose main menu button then shows its offer window; a level reached (by an opened chest) starts the
// offer whose trigger condition the player meets and shows it, and not when he does not meet it.
using System;
using System.Linq;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class PromotionJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession(user => ChestJobsTests.WithChest(user.Replace("\"CampaignStage\": 0", "\"CampaignStage\": 2"), 1, 0f, 0, 100));

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		static GUISpecialOfferWindow Window
		{
			get { return GUIBuild.instance.paymentPopups.specialOfferWindow; }
		}

		static GUIBuildPromotionsButtons Buttons
		{
			get { return GUIBuild.instance.MainMenu.GetComponentInChildren<GUIBuildPromotionsButtons>(true); }
		}

		/// <summary>
		/// The player's chest unlocked and opened at the base, whose experience raises his level.
		/// </summary>
		void LevelUp()
		{
			UserChestView chest = ChestJobsTests.ChestIn(session, 1);
			ChestJobsTests.Tap(session, chest);
			GUIBuild.instance.ChestOpenWindow.OpenOnClick();
			Assert.True(session.Start.RunUntil(() => chest.IsUnlocked, 30 * 60), "not unlocked");
			chest.TryOpen(false);
			ChestJobsTests.TapThroughTheChestHall(session);
			Assert.Equal(2, User.LocalUser.Level);
		}

		/// <summary>
		/// The player presses the level-up window's button when it shows.
		/// </summary>
		static void CloseLevelUpWindow()
		{
			if (GUIBuild.instance.levelUpWindow.IsVisible)
			{
				GUIBuild.instance.levelUpWindow.OnOKButtonClick();
			}
		}

		[Fact]
		public void EnteringTheBaseStartsTheOneTimeOfferWhoseButtonShowsItsWindow()
		{
			Assert.NotNull(session.Sent("GetPromotionsList"));
			Assert.Equal("GoldPackOffer", session.Sent("StartPromotion").Attributes.GetString("promotionId"));
			Assert.True(ShopManager.instance.promotionsList.FindPromotionById("GoldPackOffer").IsPromotionActive);
			Assert.True(Buttons.IsOneTimeOfferAvailable);

			Buttons.oneTimeOfferButton.OnButtonClicked();
			session.Frames();

			Assert.True(Window.IsVisible);
			Assert.Equal("-50%", Window.DiscountPercent);
			Assert.True(ShopManager.instance.ShownPromototionsList.Contains("GoldPackOffer"));
			Assert.Single(GSServerStandIn.Requests.Where(r => r.EventKey == "StartPromotion"));
		}

		[Fact]
		public void ALevelReachedStartsTheOfferWhoseConditionThePlayerMeets()
		{
			LevelUp();
			Assert.Equal("LowGoldOffer", session.Sent("StartPromotion").Attributes.GetString("promotionId"));
			Assert.True(session.Start.RunUntil(() =>
			{
				CloseLevelUpWindow();
				return Window.IsVisible;
			}, 30 * 5), "no offer window");
			Assert.Equal("-30%", Window.DiscountPercent);
		}

		[Fact]
		public void ALevelReachedStartsNoOfferWhoseConditionThePlayerDoesNotMeet()
		{
			User.LocalUser.Gold = 1000;
			LevelUp();
			Assert.Equal("GoldPackOffer", session.Sent("StartPromotion").Attributes.GetString("promotionId"));
			Assert.False(session.Start.RunUntil(() =>
			{
				CloseLevelUpWindow();
				return Window.IsVisible;
			}, 30 * 5));
		}
	}
}
