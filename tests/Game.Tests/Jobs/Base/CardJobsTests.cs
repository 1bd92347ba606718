// J10 card album ("new card" and "can evolve" badges) and J11 evolve a card, through BackendServices' linked cards
// and requests and the base's main menu, on a logged-in game; and the experience a card needs to evolve.
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class CardJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		/// <summary>
		/// Cards reach the player as the server's changes of card experience do.
		/// </summary>
		void Give(string cardCodeName, int exp)
		{
			GlobalResponse.OnUserCardExpChangeLocalHandle(new List<string> { cardCodeName }, new List<int> { exp });
		}

		[Fact]
		public void TheCardsBadgeCountsCardsNotYetSeenOrReadyToEvolve()
		{
			BaseView.Reach(session);
			GUIBuildMainMenu menu = GUIBuild.instance.MainMenu;
			CardsStatusesList statuses = CardsManager.instance.CardsStatuses;

			// A returning player on a new device has seen none of the five cards besides the main base.
			menu.UpdateCardsLevelUpIndicator();
			Assert.True(menu.IsCardsLevelUpIndicatorVisible);
			Assert.Equal(5, menu.CardsLevelUpIndicatorValue);

			// Looked at in the album, as selecting a card there marks it.
			foreach (KeyValuePair<string, LinkedCard> card in BackendServices.instance.GetOwnedLinkedCards())
			{
				statuses.SetCardOld(card.Value.Card.BaseCodeName);
			}
			menu.UpdateCardsLevelUpIndicator();
			Assert.False(menu.IsCardsLevelUpIndicatorVisible);

			Give("Goblin_cCard", 20);
			menu.UpdateCardsLevelUpIndicator();
			Assert.Equal(1, menu.CardsLevelUpIndicatorValue);
		}

		[Fact]
		public void EvolvingNeedsTheExperienceOfTheNextRarity()
		{
			// From Common to Normal a card needs the Normal row's 20 experience.
			Give("Goblin_cCard", 19);
			LinkedCard goblin = BackendServices.instance.LinkedCards["Goblin"];
			Assert.False(goblin.CanUpgrade());
			Give("Goblin_cCard", 1);
			Assert.True(goblin.CanUpgrade());

			// A card not owned cannot evolve, nor one at the highest rarity.
			InitDataManager.instance.initData.gameCards.Add(new GameCard { codeName = "Orc_cCard", rarity = Rarity.Common, requiredDropRarity = Rarity.Common, category = CardCategory.Unit, targetCodeName = "Orc_c", packageName = "Orc" });
			InitDataManager.instance.initData.gameCards.Add(new GameCard { codeName = "Ogre_aCard", rarity = Rarity.Ancient, requiredDropRarity = Rarity.Ancient, category = CardCategory.Unit, targetCodeName = "Ogre_a", packageName = "Ogre" });
			Give("Ogre_aCard", 1000);
			BackendServices.instance.UpdateLinkedCardsCollection();
			Assert.False(BackendServices.instance.LinkedCards["Orc"].CanUpgrade());
			Assert.False(BackendServices.instance.LinkedCards["Ogre"].CanUpgrade());
		}

		[Fact]
		public void EvolveSendsTheCardAndAppliesTheServersAnswer()
		{
			Give("Goblin_cCard", 25);
			Assert.True(BackendServices.instance.LinkedCards["Goblin"].CanUpgrade());

			GSServerStandIn.SetAnswer("EvolveUserGameCard", "{\"scriptData\": {\"UserGold\": 150, \"UserCardRarityChange\": [{\"oldCardCodeName\": \"Goblin_cCard\", \"newRarity\": 1}]}}");
			bool done = false;
			BackendServices.instance.EvolveUserGameCard("Goblin_cCard", () => done = true);
			session.Frames();

			Assert.True(done);
			Assert.Equal("Goblin_cCard", session.Sent("EvolveUserGameCard").Attributes.GetString("cardCodeName"));
			Assert.Equal(150, User.LocalUser.Gold);
			Assert.Equal("Goblin_nCard", User.LocalUser.Cards["Goblin"].CodeName);
		}
	}
}
