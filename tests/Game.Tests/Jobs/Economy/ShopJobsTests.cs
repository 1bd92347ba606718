// Shop at the player's base, as the host's scenes hold it: the main menu's shop button opens the shop on the
// server's items, an item's tile opens the confirmation window whose button buys it, the cards tab rerolls its cards,
// and a price in gold the player lacks opens the missing gold window, which buys the gold for gems and then the item;
// the server takes each price and gives what the item holds.
using System;
using Core.Enums;
using Core.InitData;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class ShopJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		static GUIBuildShopMenu Shop
		{
			get { return GUIBuild.instance.Shop; }
		}

		static GUIBuildPaymentPopups Popups
		{
			get { return GUIBuild.instance.paymentPopups; }
		}

		void OpenShop()
		{
			GUIBuild.instance.MainMenu.ShopButtonOnClick();
			Assert.True(session.Start.RunUntil(() => Shop.IsVisible && Shop.IsInitialized && ShopManager.instance.shopItemsList != null, 30), "the shop is not shown");
			Assert.Equal((int)GUIBuildViewModelType.ShopMenu, GUIBuild.instance.MainMenuController.CurrentType);
		}

		GUIBuildShopItem Tile(string itemId)
		{
			return Shop.shopCategoriesContainer.FindGuiBuildShopItem(itemId);
		}

		[Fact]
		public void AShopItemIsBoughtThroughItsTileAndTheConfirmationForItsPrice()
		{
			OpenShop();
			Assert.NotNull(session.Sent("GetShopItemsList"));
			GUIBuildShopItem pack = Tile("GoldPack1");
			int gold = User.LocalUser.Gold, gems = User.LocalUser.Gems;

			pack.OnClick();
			session.Frames();
			Assert.True(Popups.shopConfirmationWindow.IsVisible);
			Popups.shopConfirmationWindow.OnConfirmationClicked();
			session.Frames();

			// The shop list's price in gems, for the init data's gold of the pack.
			Assert.Equal("GoldPack1", session.Sent("BuyShopItem").Attributes.GetString("itemId"));
			Assert.Equal(CurrencyType.Gems, pack.ShopItemData.priceData.priceCurrency);
			Assert.Equal(gems - (int)pack.ShopItemData.priceData.price, User.LocalUser.Gems);
			Assert.Equal(gold + InitDataManager.instance.ShopItems.Find(i => i.itemId == "GoldPack1").resourceValue, User.LocalUser.Gold);
		}

		[Fact]
		public void TheCardsTabRerollsItsCardsForGems()
		{
			OpenShop();
			Shop.ShowCategoryTab(ShopCategoryType.Cards);
			Assert.True(Shop.IsReloadButtonVisible);
			GameSparks.Core.GSServerStandIn.Requests.Clear();
			int gems = User.LocalUser.Gems;

			Shop.OnReloadButtonClicked();
			session.Frames(6);

			Assert.NotNull(session.Sent("RerollCards"));
			Assert.NotNull(session.Sent("GetShopItemsList"));
			Assert.Equal(gems - (int)InitDataManager.instance.GameSettings.cardsRerollCostInGems, User.LocalUser.Gems);
		}

		[Fact]
		public void TooLittleGoldOpensTheMissingGoldWindowWhichBuysItThenTheChestWithItsCards()
		{
			OpenShop();
			// 500 gold asked, 200 held: the 300 missing cost 30 gems.
			int gold = User.LocalUser.Gold, gems = User.LocalUser.Gems;
			GUIBuildShopItem tile = Tile("WoodenChestItem");
			int price = (int)tile.ShopItemData.priceData.price;
			ChestInitData wooden = InitDataManager.instance.Chests.Find(c => c.chestCodeName == "WoodenChest");
			string card = Card.CardToBaseCodeName(wooden.cardWeights[0].cardCodeName);
			int cardExp = (int)User.LocalUser.Cards[card].Experience;
			tile.OnClick();
			session.Frames();
			Popups.shopConfirmationWindow.OnConfirmationClicked();
			session.Frames();
			Assert.True(Popups.missingGoldWindow.IsVisible);
			Assert.StartsWith("30<", Popups.missingGoldWindow.PriceText);
			Assert.Null(session.Sent("BuyShopItem"));

			Popups.missingGoldWindow.OnAcceptClicked();
			session.Frames(6);
			GameSparks.Core.GSData bought = session.Sent("BuyGold").Attributes;
			Assert.Equal(30, bought.GetInt("gemsToSpent"));
			Assert.Equal(price - gold, bought.GetInt("expectedGold"));
			Assert.Equal("WoodenChestItem", session.Sent("BuyShopItem").Attributes.GetString("itemId"));

			// The chest opens in the chest hall with the init data's wooden chest's least gold and its cards.
			ChestJobsTests.TapThroughTheChestHall(session);
			Assert.Equal(gems - 30, User.LocalUser.Gems);
			Assert.Equal(wooden.goldMin, User.LocalUser.Gold);
			Assert.Equal(cardExp + wooden.raritiesCounts[0].countMin, User.LocalUser.Cards[card].Experience);
		}

		[Fact]
		public void TooFewGemsOpenTheMissingResourcesWindowAndBuyNothing()
		{
			OpenShop();
			User.LocalUser.Gems = 10;

			Tile("GoldPack1").OnClick();
			session.Frames();
			Popups.shopConfirmationWindow.OnConfirmationClicked();
			session.Frames();

			Assert.Equal("NOT ENOUGH GEMS!", Popups.missingResourcesWindow.TitleText);
			Assert.Null(session.Sent("BuyShopItem"));
			Assert.Equal(200, User.LocalUser.Gold);
		}
	}
}
