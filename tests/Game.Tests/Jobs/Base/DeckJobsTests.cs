// Attack and defence decks, from the campaign mission window's deck button: the deck builder's cards, the album
// a card is chosen in, back to the deck builder, down to BackendServices' settings batch; and hero items, through
// the user's settings down to UpdateInventory and back on the next start, on a logged-in game.
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Core.InitData;
using Core.Settings;
using GameSparks.Core;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class DeckJobsTests : IDisposable
	{
		JobSession session;

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		static GUIBuildDeckBuilderMenu DeckBuilder
		{
			get { return GUIBuild.instance.MainMenuController.GetComponentInChildren<GUIBuildDeckBuilderMenu>(true); }
		}

		static List<string> Slots()
		{
			return DeckBuilder.cards.Select(c => c.LinkedCard.Card.codeName).ToList();
		}

		static List<CollectionCard> Listed()
		{
			return GUIBuild.instance.cardList.GetComponentsInChildren<CollectionCard>().Where(c => c.linkedCard != null && !c.isEmpty).ToList();
		}

		/// <summary>
		/// The deck button of the campaign's mission window, then the menus' change of screen.
		/// </summary>
		void OpenDeckBuilder()
		{
			BaseView.PastTheHatchHint(session);
			GUIBuild.instance.Campaign.missionWindow.OnDeckClick();
			session.Wait(1.5f);
			Assert.True(DeckBuilder.IsVisible);
		}

		[Fact]
		public void ABuildingChosenForTheDefenceDeckIsSavedOnLeavingTheDeckBuilder()
		{
			session = new JobSession();
			OpenDeckBuilder();
			DeckBuilder.SelectDeck(GUIBuildDeckBuilderMenu.LAST_ATTACK_DECK_INDEX + 1);
			Assert.True(DeckBuilder.DefenceModeEnabled);
			Assert.All(Slots(), slot => Assert.Equal("empty", slot));

			DeckBuilder.cards[0].ChangeOnClick();
			session.Wait(1.5f);
			Assert.True(GUIBuild.instance.Cards.IsChoosingCardToDeck);
			Assert.Equal(new[] { "SniperTower_cCard", "UndeadTower_cCard" }, Listed().Where(c => c.linkedCard.IsOwned).Select(c => c.linkedCard.Card.codeName).OrderBy(n => n));
			Listed().First(c => c.linkedCard.Card.codeName == "UndeadTower_cCard").CardOnClick();
			session.Wait(1.5f);
			Assert.True(DeckBuilder.IsVisible);
			Assert.Equal("UndeadTower_cCard", Slots()[0]);

			DeckBuilder.GoBack();
			Assert.Equal(new List<string> { "UndeadTower" }, User.LocalUser.DefendSettings.GetDeck(0));
			Assert.True(session.Start.RunUntil(() => session.Sent("UpdateSettingsBatch") != null, 30 * 70), "no batch within 70 s");
			GSData batch = session.Sent("UpdateSettingsBatch").Attributes.GetGSData("settingsBatch").GetGSData("json");
			Assert.Equal(new List<string> { "UndeadTower" }, batch.GetGSData("deckPackageNames").GetStringList("Deck0"));
		}

		[Fact]
		public void ACardInTheDeckIsNotChosenAgainAndAnIncompleteDeckDoesNotGoOn()
		{
			session = new JobSession();
			OpenDeckBuilder();
			// The player has one attack deck: the second attack deck's tab can't be pressed.
			Assert.False(DeckBuilder.tabsGroup.buttons[1].GetComponent<UIPro.ProButton>().interactable);
			Assert.Equal(new[] { "Goblin_cCard", "UndeadArcher_cCard", "LightingStorm_cCard", "empty", "empty", "empty", "empty", "empty" }, Slots());

			// All of the player's units and spells are in the deck already: in the album none can be taken for a fourth slot.
			DeckBuilder.cards[3].ChangeOnClick();
			session.Wait(1.5f);
			Assert.All(Listed(), c => Assert.False(c.CardEnabled));
			Listed()[0].CardOnClick();
			session.Wait(1.5f);
			Assert.True(GUIBuild.instance.Cards.IsVisible);
			GUIBuild.instance.Cards.GoBack();
			session.Wait(1.5f);
			Assert.Equal("empty", Slots()[3]);

			// Going on to the fight needs all eight slots.
			DeckBuilder.NextButtonOnClick();
			Assert.False(DeckBuilder.IsReadyToContinue);
			Assert.True(DeckBuilder.IsVisible);
		}

		[Fact]
		public void ChangedDecksGoToTheServerInOneSettingsBatch()
		{
			session = new JobSession();
			// What the deck builder does on Next: the slots become the attack deck, saved when it changed.
			UserAttackSettings attack = User.LocalUser.AttackSettings[0];
			attack.TryChangeDeck(new List<string> { "UndeadArcher_cCard", "Goblin_cCard" });
			Assert.True(attack.IsDirty);
			PlayerAttackSettings settings;
			Assert.True(attack.ToPlayerAttackSettingsSecured(User.LocalUser, 0, out settings));
			BackendServices.instance.UpdateSettings(0, settings, () => { });
			BackendServices.instance.UpdateDefendDeck(new List<string> { "UndeadTower", "SniperTower" }, 0, () => { });
			// A defence deck of card code names is refused and leaves the deck as it was.
			BackendServices.instance.UpdateDefendDeck(new List<string> { "Goblin_cCard" }, 0, () => Assert.Fail("accepted"));

			Assert.True(session.Start.RunUntil(() => session.Sent("UpdateSettingsBatch") != null, 30 * 70), "no batch within 70 s");
			GSData batch = session.Sent("UpdateSettingsBatch").Attributes.GetGSData("settingsBatch").GetGSData("json");
			Assert.Equal(new List<string> { "UndeadArcher_cCard", "Goblin_cCard" }, batch.GetGSData("attackSettings").GetGSData("Deck0").GetStringList("Deck"));
			Assert.Equal(new List<string> { "UndeadTower", "SniperTower" }, batch.GetGSData("deckPackageNames").GetStringList("Deck0"));
			Assert.Equal(new List<string> { "UndeadTower", "SniperTower" }, User.LocalUser.DefendSettings.GetDeck(0));
			session.Frames();
		}

		[Fact]
		public void AnEquippedItemGoesToTheServerAndIsStillEquippedOnTheNextStart()
		{
			// The player owns the magic ring's card, as his document keeps it.
			session = new JobSession(user => user.Replace("\"Cards\": {", "\"Cards\": { \"RingMagic\": { \"CodeName\": \"RingMagic_nCard\", \"Experience\": 0 },"));
			LinkedCard ring = BackendServices.instance.LinkedCards["RingMagic"];
			Assert.True(ring.IsOwned);

			// What the hero's item menu does when a card goes into the ring slot, then the deck builder's save.
			User.LocalUser.LocalUpdateHeroesInventory("HeroLich", InventoryItemSlotType.Ring, new User.InventoryItemAction
			{
				actionType = User.InventoryItemAction.InventoryItemActionType.Add,
				linkedCard = ring,
				itemCodeNameLocalInventory = "RingMagic_n",
			});
			User.LocalUser.BackendUpdateHeroesInventory();
			session.Frames();

			Assert.Equal("RingMagic_n", User.LocalUser.Inventory.heroPackageNameToInventory["HeroLich"].slotTypeToItemCodeName[InventoryItemSlotType.Ring]);
			GSData change = session.Sent("UpdateInventory").Attributes.GetGSData("changelog").GetGSData("json").GetGSData("HeroLich").GetGSData("Ring");
			Assert.Equal("RingMagic_n", change.GetString("itemCodeName"));
			Assert.Equal("Add", change.GetString("actionType"));

			// The next start gives the equipped ring back.
			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			BaseView.Reach(again);
			Assert.Equal("RingMagic_n", User.LocalUser.Inventory.heroPackageNameToInventory["HeroLich"].slotTypeToItemCodeName[InventoryItemSlotType.Ring]);
			Assert.Equal("HeroLich", BackendServices.instance.LinkedCards["RingMagic"].AttachedToHero);
		}
	}
}
