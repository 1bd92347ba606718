// J27 achievements at the player's base, as the host's scenes hold them: a card evolved in the album reaches the
// evolver achievement's first tier, which the server is told of; the main menu's achievements button opens the menu on
// it with its reward waiting, and its panel's claim button claims it; a refused claim and claiming all of an
// achievement's rewards at once.
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using Game.Tests.Jobs.Base;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class AchievementJobsTests : IDisposable
	{
		JobSession session;

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		static AchievementManager Achievements
		{
			get { return AchievementManager.instance; }
		}

		static GUIBuildAchievementMenu Menu
		{
			get { return GUIBuild.instance.AchievementsMenu; }
		}

		static GUIBuildAchievementPanel Panel(string achievementId)
		{
			return Menu.GetComponentsInChildren<GUIBuildAchievementPanel>().Single(p => p.AchiDataModel.AchiID == achievementId);
		}

		/// <summary>
		/// The album's evolve of a card with the experience and the gold for it, then its window closed.
		/// </summary>
		void EvolveACard()
		{
			GlobalResponse.OnUserCardExpChangeLocalHandle(new List<string> { "UndeadTower_cCard" }, new List<int> { 20 });
			GUIBuild.instance.MainMenu.CardsButtonOnClick();
			GUIBuild.instance.Cards.OnDefenceTabClick();
			session.Frames();
			CollectionCard card = GUIBuild.instance.cardList.GetComponentsInChildren<CollectionCard>().First(c => c.linkedCard != null && c.linkedCard.Card.codeName == "UndeadTower_cCard");
			card.CardOnClick();
			card.LevelUpOnClick();
			GUIBuildCardInfoEvolveCompareCardPurchase window = GUIBuild.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase;
			Assert.True(session.Start.RunUntil(() => window.IsVisible, 30 * 10), "the card window was not shown");
			window.OnUpgradeClick();
			Assert.True(session.Start.RunUntil(() => User.LocalUser.Cards["UndeadTower"].CodeName == "UndeadTower_nCard", 30), "not evolved");
			Assert.True(session.Start.RunUntil(() => !window.IsEvolving, 30 * 5), "the evolve effect did not end");
			window.Hide();
			session.Frames();
		}

		[Fact]
		public void AnEvolvedCardReachesTheEvolverAchievementWhoseRewardIsClaimedInTheMenu()
		{
			session = new JobSession();
			BaseView.Reach(session);
			Assert.True(Achievements.DownloadedUserAchievements);
			Assert.Empty(Achievements.UserAchievements);

			EvolveACard();
			Assert.Equal("Evolver", session.Sent("SetAchievementStage").Attributes.GetString("achievementId"));
			Assert.Equal(1, session.Sent("SetAchievementStage").Attributes.GetInt("tierStage"));
			Assert.Equal(1, Achievements.UserAchievements["Evolver"].tierStage);

			GUIBuild.instance.MainMenu.OnAchievementsButtonClick();
			session.Frames();
			Assert.Equal((int)GUIBuildViewModelType.AchievementMenu, GUIBuild.instance.MainMenuController.CurrentType);
			GUIBuildAchievementPanel evolver = Panel("Evolver");
			Assert.True(evolver.claimButton.interactable);
			Assert.False(Panel("Loyal").claimButton.interactable);
			Assert.Equal(1, GUIBuild.instance.achiPlateController.IndicatorValue);
			Assert.Equal("1/1", evolver.progressLabel.text);

			evolver.OnClaimClick();
			session.Frames();

			GSData claim = session.Sent("ClaimAchievementReward").Attributes;
			Assert.Equal("Evolver", claim.GetString("achievementId"));
			Assert.Equal(1, claim.GetInt("tierStage"));
			Assert.Equal("WoodenChest", Achievements.UserAchievements["Evolver"].tiers[0].claimedReward);
			// The panel goes on to the next tier, three evolutions, not reached yet.
			Assert.False(evolver.claimButton.interactable);
			Assert.Equal("1/3", evolver.progressLabel.text);
		}

		[Fact]
		public void ARefusedClaimLeavesTheRewardWaitingAndClaimingAllKeepsEarlierClaims()
		{
			// The server keeps the player's achievements: the evolver's two tiers reached, the first one's reward claimed.
			session = new JobSession(user =>
			{
				GSServerStandIn.SetAnswer("GetUserAchievements", "{\"scriptData\": {\"achievements\": {\"Evolver\": {\"achievementId\": \"Evolver\", \"tierStage\": 2, "
					+ "\"tiers\": [{\"claimedReward\": \"WoodenChest\", \"claimDate\": \"2020-01-01T00:00:00.000Z\"}, {\"claimedReward\": \"\", \"claimDate\": \"\"}]}}}}");
				return user;
			});
			GUIBuild.instance.MainMenu.OnAchievementsButtonClick();
			session.Frames();
			// The panel tracks the second tier, reached, whose reward waits.
			GUIBuildAchievementPanel evolver = Panel("Evolver");
			Assert.Equal(2, evolver.AchiDataModel.CurrentTrackedTierNo);
			Assert.True(evolver.claimButton.interactable);
			Assert.Equal("3/3", evolver.progressLabel.text);

			GSServerStandIn.SetAnswer("ClaimAchievementReward", "{\"error\": \"refused\"}");
			evolver.OnClaimClick();
			session.Frames();
			Assert.NotNull(session.Sent("ClaimAchievementReward"));
			Assert.True(string.IsNullOrEmpty(Achievements.UserAchievements["Evolver"].tiers[1].claimedReward));
			Assert.True(evolver.claimButton.interactable);

			bool claimed = false;
			Achievements.ClaimAllAchievementAvailableRewards("Evolver", () => claimed = true, () => Assert.Fail("refused"));
			session.Frames();
			Assert.True(claimed);
			Assert.Equal("Evolver", session.Sent("ClaimAchievementAllRewards").Attributes.GetString("achievementId"));
			List<AchievementTierUserData> tiers = Achievements.UserAchievements["Evolver"].tiers;
			Assert.Equal("2020-01-01T00:00:00.000Z", tiers[0].claimDate);
			Assert.Equal("WoodenChest", tiers[1].claimedReward);
			Assert.True(Achievements.UserAchievements["Evolver"].AllRewardsClaimed);
		}
	}
}
