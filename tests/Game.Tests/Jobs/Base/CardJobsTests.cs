// Card album (the cards listed, info, compare, "new card" and "can evolve" badges) and evolve a card, from the
// base's main menu: the album's cards, the card window's buttons, BackendServices' request and the server's answer,
// down to the building's model on the base; and the experience and gold a card needs to evolve, which the server takes
// or refuses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core;
using Core.Enums;
using Core.InitData;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class CardJobsTests : IDisposable
	{
		JobSession session;

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		static GUIBuildCardInfoEvolveCompareCardPurchase Window
		{
			get { return GUIBuild.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase; }
		}

		static List<CollectionCard> Listed()
		{
			return GUIBuild.instance.cardList.GetComponentsInChildren<CollectionCard>().Where(c => c.linkedCard != null && !c.isEmpty).ToList();
		}

		static CollectionCard Listed(string cardCodeName)
		{
			return Listed().First(c => c.linkedCard.Card.codeName == cardCodeName);
		}

		/// <summary>
		/// Cards reach the player as the server's changes of card experience do.
		/// </summary>
		void Give(string cardCodeName, int exp)
		{
			GlobalResponse.OnUserCardExpChangeLocalHandle(new List<string> { cardCodeName }, new List<int> { exp });
		}

		/// <summary>
		/// The player's document, as the server keeps it, with the card's experience gathered before.
		/// </summary>
		static JobSession WithCardExp(string cardCodeName, int exp)
		{
			return new JobSession(user => Regex.Replace(user, "(\"" + cardCodeName + "\",\\s*\"Experience\": )0", "${1}" + exp));
		}

		/// <summary>
		/// The window shows once the start's splash is over.
		/// </summary>
		void AwaitWindow()
		{
			Assert.True(session.Start.RunUntil(() => Window.IsVisible, 30 * 10), "the card window was not shown");
		}

		/// <summary>
		/// The album on the defence tab (or the attack tab), the card selected and its evolve button pressed.
		/// </summary>
		void OpenEvolve(string cardCodeName, bool attack = false)
		{
			GUIBuild.instance.MainMenu.CardsButtonOnClick();
			if (attack) GUIBuild.instance.Cards.OnAttackTabClick();
			else GUIBuild.instance.Cards.OnDefenceTabClick();
			session.Frames();
			Listed(cardCodeName).CardOnClick();
			Listed(cardCodeName).LevelUpOnClick();
			AwaitWindow();
		}

		[Fact]
		public void TheAlbumListsTheCardsAndShowsOneCardsInfoAndTwoCompared()
		{
			session = new JobSession();
			BaseView.PastTheHatchHint(session);
			GUIBuild.instance.MainMenu.CardsButtonOnClick();
			session.Frames();
			// The player's own attack cards first, then the others of the game.
			Assert.Equal(new[] { "Goblin_cCard", "LightingStorm_cCard", "UndeadArcher_cCard" }, Listed().Take(3).Select(c => c.linkedCard.Card.codeName).OrderBy(n => n));
			Assert.All(Listed().Take(3), c => Assert.True(c.linkedCard.IsOwned));
			Assert.All(Listed().Skip(3), c => Assert.False(c.linkedCard.IsOwned));

			Listed("Goblin_cCard").CardOnClick();
			Listed("Goblin_cCard").InfoOnClick();
			AwaitWindow();
			Assert.Equal("Goblin", Window.CardName);
			Window.Hide();
			Assert.False(Window.IsVisible);

			Listed("Goblin_cCard").CardOnClick();
			Listed("Goblin_cCard").CompareOnClick();
			session.Frames();
			Assert.True(GUIBuild.instance.Cards.IsComparingCards);
			Listed("UndeadArcher_cCard").CardOnClick();
			AwaitWindow();
			Assert.Equal("Goblin", Window.CardName);
			Assert.Equal("Undead Archer", Window.NewCardName);
		}

		[Fact]
		public void ACardWithTheExperienceAndTheGoldEvolvesAndItsBuildingsTakeTheNextForm()
		{
			session = WithCardExp("UndeadTower_cCard", 20);
			BaseView.PastTheHatchHint(session);
			int gold = User.LocalUser.Gold;
			OpenEvolve("UndeadTower_cCard");
			Assert.True(Window.IsEvolveButtonEnabled);

			Window.OnUpgradeClick();
			Assert.True(session.Start.RunUntil(() => User.LocalUser.Cards["UndeadTower"].CodeName == "UndeadTower_nCard", 30), "not evolved");
			Assert.Equal("UndeadTower_cCard", session.Sent("EvolveUserGameCard").Attributes.GetString("cardCodeName"));
			Assert.Equal(Rarity.Normal, BackendServices.instance.LinkedCards["UndeadTower"].Card.rarity);
			Assert.Equal("UndeadTower_n", BuildManager.instance.BuildViewList.Single(v => v.Entity.PackageName == "UndeadTower").Entity.CodeName);
			Assert.Equal(gold - InitDataManager.instance.XpCardCosts[(int)Rarity.Normal].evolveGoldCost, User.LocalUser.Gold);

			// The effect plays out, then the window closes.
			Assert.True(Window.IsEvolving);
			Assert.True(session.Start.RunUntil(() => !Window.IsEvolving, 30 * 5), "the evolve effect did not end");
			Window.Hide();
			Assert.False(Window.IsVisible);

			// The next start gives the evolved card and the base's tower in its new form back.
			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			BaseView.Reach(again);
			Assert.Equal("UndeadTower_nCard", User.LocalUser.Cards["UndeadTower"].CodeName);
			Assert.Equal("UndeadTower_n", BuildManager.instance.BuildViewList.Single(v => v.Entity.PackageName == "UndeadTower").Entity.CodeName);
			Assert.Equal(gold - InitDataManager.instance.XpCardCosts[(int)Rarity.Normal].evolveGoldCost, User.LocalUser.Gold);
		}

		[Fact]
		public void ACardShortOfExperienceOrGoldIsNotEvolved()
		{
			session = new JobSession();
			BaseView.PastTheHatchHint(session);
			Give("UndeadTower_cCard", 19);
			OpenEvolve("UndeadTower_cCard");
			Assert.False(Window.IsEvolveButtonEnabled);
			Window.Hide();

			// With the experience but 30 gold of the 100 it costs, the player is offered the 70 missing for 7 gems.
			Give("UndeadTower_cCard", 20);
			User.LocalUser.Gold = 30;
			OpenEvolve("UndeadTower_cCard");
			Assert.True(Window.IsEvolveButtonEnabled);
			Window.OnUpgradeClick();
			session.Frames();
			Assert.StartsWith("7<", GUIBuild.instance.paymentPopups.missingGoldWindow.PriceText);
			Assert.Null(session.Sent("EvolveUserGameCard"));
			Assert.Equal("UndeadTower_cCard", User.LocalUser.Cards["UndeadTower"].CodeName);
		}

		[Fact]
		public void TheServerRefusesToEvolveACardWhoseNextRarityTheDataLacks()
		{
			// The goblin has the experience, but the init data holds no goblin card above the common one.
			session = WithCardExp("Goblin_cCard", 20);
			BaseView.PastTheHatchHint(session);
			Assert.Null(InitDataManager.instance.FindGameCard("Goblin_nCard", false));
			int gold = User.LocalUser.Gold;
			OpenEvolve("Goblin_cCard", true);
			Assert.True(Window.IsEvolveButtonEnabled);

			Window.OnUpgradeClick();
			Assert.True(session.Start.RunUntil(() => !Window.IsVisible, 30 * 5), "the window stays");

			Assert.NotNull(session.Sent("EvolveUserGameCard"));
			Assert.Equal("Goblin_cCard", User.LocalUser.Cards["Goblin"].CodeName);
			Assert.Equal(gold, User.LocalUser.Gold);
		}

		[Fact]
		public void TheCardsBadgeCountsCardsNotYetSeenOrReadyToEvolve()
		{
			session = new JobSession();
			BaseView.PastTheHatchHint(session);
			GUIBuildMainMenu menu = GUIBuild.instance.MainMenu;
			CardsStatusesList statuses = CardsManager.instance.CardsStatuses;

			// A returning player on a new device has seen none of the six cards besides the main base.
			menu.UpdateCardsLevelUpIndicator();
			Assert.True(menu.IsCardsLevelUpIndicatorVisible);
			Assert.Equal(6, menu.CardsLevelUpIndicatorValue);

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
			session = new JobSession();
			// From Common to Normal a card needs the Normal row's 20 experience.
			Give("Goblin_cCard", 19);
			LinkedCard goblin = BackendServices.instance.LinkedCards["Goblin"];
			Assert.False(goblin.CanUpgrade());
			Give("Goblin_cCard", 1);
			Assert.True(goblin.CanUpgrade());

			// A card of the init data the player does not own cannot evolve.
			LinkedCard ogre = BackendServices.instance.LinkedCards["Ogre"];
			Assert.False(ogre.IsOwned);
			Assert.False(ogre.CanUpgrade());
		}
	}
}
