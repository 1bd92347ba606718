// J9 attack and defence decks and J12 hero items, through the user's settings and BackendServices' settings batch,
// on a logged-in game.
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;
using Core.Settings;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class DeckJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void ChangedDecksGoToTheServerInOneSettingsBatch()
		{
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
		public void EquippingAnItemSendsTheChangeOfTheHerosSlot()
		{
			InitDataManager.instance.initData.inventoryItems.Add(new InventoryItemInitData { itemCodeName = "FireRing_r", packageName = "FireRing", slotType = InventoryItemSlotType.Ring, rarity = Rarity.Rare });
			InitDataManager.instance.initData.gameCards.Add(new GameCard { codeName = "FireRing_rCard", rarity = Rarity.Rare, requiredDropRarity = Rarity.Rare, category = CardCategory.InventoryItem, targetCodeName = "FireRing_r", packageName = "FireRing" });
			GlobalResponse.OnUserCardExpChangeLocalHandle(new List<string> { "FireRing_rCard" }, new List<int> { 1 });
			BackendServices.instance.UpdateLinkedCardsCollection();
			LinkedCard ring = BackendServices.instance.LinkedCards["FireRing"];

			// What the hero's item menu does when a card goes into the ring slot, then the deck builder's save.
			User.LocalUser.LocalUpdateHeroesInventory("HeroLich", InventoryItemSlotType.Ring, new User.InventoryItemAction
			{
				actionType = User.InventoryItemAction.InventoryItemActionType.Add,
				linkedCard = ring,
				itemCodeNameLocalInventory = "FireRing_r",
			});
			User.LocalUser.BackendUpdateHeroesInventory();
			session.Frames();

			Assert.Equal("FireRing_r", User.LocalUser.Inventory.heroPackageNameToInventory["HeroLich"].slotTypeToItemCodeName[InventoryItemSlotType.Ring]);
			Assert.Equal("HeroLich", User.LocalUser.Cards["FireRing"].AttchedToHeroPackageName);
			GSData change = session.Sent("UpdateInventory").Attributes.GetGSData("changelog").GetGSData("json").GetGSData("HeroLich").GetGSData("Ring");
			Assert.Equal("FireRing_r", change.GetString("itemCodeName"));
			Assert.Equal("Add", change.GetString("actionType"));
		}
	}
}
