// Achievements at the player's base, as the host's scenes hold them: a card evolved in the album reaches the
// evolver achievement's first tier, which the server is told of and keeps; the main menu's achievements button opens
// the menu on it with its reward waiting, and its panel's claim button claims it: the server gives the tier's chest
// that the init data names into a free chest slot, and the next start has the stage, the claim and the chest. With no
// free chest slot the claim, and claiming all of the achievement's rewards at once, are refused.
using System;
using System.Linq;
using Core.InitData;
using GameSparks.Core;
using Game.Tests.Jobs.Base;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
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
		/// A player past the tutorial whose undead tower's card holds the experience for its evolve, and what else he has.
		/// </summary>
		static Func<string, string> PlayerWhoCanEvolve(Action<JToken> more = null)
		{
			return user =>
			{
				JObject document = JObject.Parse(user);
				JToken userData = document["scriptData"]["userData"];
				userData["Cards"]["UndeadTower"]["Experience"] = 20;
				more?.Invoke(userData);
				return document.ToString();
			};
		}

		/// <summary>
		/// The album's evolve of the card, then its window closed.
		/// </summary>
		void EvolveACard()
		{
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
			Assert.Equal("Evolver", session.Sent("SetAchievementStage").Attributes.GetString("achievementId"));
			Assert.Equal(1, session.Sent("SetAchievementStage").Attributes.GetInt("tierStage"));
			Assert.Equal(1, Achievements.UserAchievements["Evolver"].tierStage);
		}

		/// <summary>
		/// The main menu's achievements button, and the evolver's panel with its reward waiting.
		/// </summary>
		GUIBuildAchievementPanel EvolverWithItsRewardWaiting()
		{
			GUIBuild.instance.MainMenu.OnAchievementsButtonClick();
			session.Frames();
			Assert.Equal((int)GUIBuildViewModelType.AchievementMenu, GUIBuild.instance.MainMenuController.CurrentType);
			GUIBuildAchievementPanel evolver = Panel("Evolver");
			Assert.True(evolver.claimButton.interactable);
			Assert.Equal("1/1", evolver.progressLabel.text);
			return evolver;
		}

		[Fact]
		public void AnEvolvedCardReachesTheEvolverAchievementWhoseChestIsClaimedInTheMenuAndKept()
		{
			session = new JobSession(PlayerWhoCanEvolve());
			BaseView.Reach(session);
			Assert.True(Achievements.DownloadedUserAchievements);
			Assert.Empty(Achievements.UserAchievements);

			EvolveACard();
			GUIBuildAchievementPanel evolver = EvolverWithItsRewardWaiting();
			Assert.False(Panel("Loyal").claimButton.interactable);
			Assert.Equal(1, GUIBuild.instance.achiPlateController.IndicatorValue);
			string reward = InitDataManager.instance.GetAchievementData("Evolver").tiers[0].chestReward;
			int slot = User.LocalUser.Chests.IndexOf(null);

			evolver.OnClaimClick();
			session.Frames();

			GSData claim = session.Sent("ClaimAchievementReward").Attributes;
			Assert.Equal("Evolver", claim.GetString("achievementId"));
			Assert.Equal(1, claim.GetInt("tierStage"));
			Assert.Equal(reward, Achievements.UserAchievements["Evolver"].tiers[0].claimedReward);
			Assert.Equal(reward, User.LocalUser.Chests[slot].chestCodeName);
			// The panel goes on to the next tier, three evolutions, not reached yet.
			Assert.False(evolver.claimButton.interactable);
			Assert.Equal("1/3", evolver.progressLabel.text);

			// The next start has the stage, the claim and the chest.
			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			BaseView.Reach(again);
			Assert.Equal(1, Achievements.UserAchievements["Evolver"].tierStage);
			Assert.Equal(reward, Achievements.UserAchievements["Evolver"].tiers[0].claimedReward);
			Assert.Equal(reward, User.LocalUser.Chests[slot].chestCodeName);
		}

		[Fact]
		public void AClaimWithNoFreeChestSlotIsRefusedAndTheRewardWaits()
		{
			// Every chest slot of the player holds a chest.
			session = new JobSession(PlayerWhoCanEvolve(user =>
			{
				JObject chest = JObject.Parse("{\"chestCodeName\": \"WoodenChest\", \"chestRarity\": 0, \"gold\": 20, \"exp\": 5, \"openTime\": 10, \"createDate\": \"2020-01-01T00:00:00.000Z\", \"startUnlockDate\": null}");
				user["Chests"] = new JArray(chest, chest, chest);
			}));
			BaseView.Reach(session);
			EvolveACard();
			GUIBuildAchievementPanel evolver = EvolverWithItsRewardWaiting();

			evolver.OnClaimClick();
			session.Frames();
			Assert.NotNull(session.Sent("ClaimAchievementReward"));
			Assert.True(string.IsNullOrEmpty(Achievements.UserAchievements["Evolver"].tiers[0].claimedReward));
			Assert.True(evolver.claimButton.interactable);

			bool refused = false;
			Achievements.ClaimAllAchievementAvailableRewards("Evolver", () => Assert.Fail("claimed"), () => refused = true);
			session.Frames();
			Assert.True(refused);
			Assert.True(Achievements.UserAchievements["Evolver"].HasUnclaimedRewards);
		}
	}
}
