// J22 shop at the player's base, as the host's scenes hold it: the main menu's shop button opens the shop on the
// server's items, an item's tile opens the confirmation window whose button buys it, the cards tab rerolls its cards,
// and a price in gold the player lacks opens the missing gold window, which buys the gold for gems and then the item.
using System;
using Core.Enums;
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
		public void AShopItemIsBoughtThroughItsTileAndTheConfirmation()
		{
			OpenShop();
			Assert.NotNull(session.Sent("GetShopItemsList"));
			GUIBuildShopItem pack = Tile("GoldPack1");

			pack.OnClick();
			session.Frames();
			Assert.True(Popups.shopConfirmationWindow.IsVisible);
			Popups.shopConfirmationWindow.OnConfirmationClicked();
			session.Frames();

			Assert.Equal("GoldPack1", session.Sent("BuyShopItem").Attributes.GetString("itemId"));
			Assert.Equal(30, User.LocalUser.Gems);
			Assert.Equal(300, User.LocalUser.Gold);
		}

		[Fact]
		public void TheCardsTabRerollsItsCardsForGems()
		{
			OpenShop();
			Shop.ShowCategoryTab(ShopCategoryType.Cards);
			Assert.True(Shop.IsReloadButtonVisible);
			GameSparks.Core.GSServerStandIn.Requests.Clear();

			Shop.OnReloadButtonClicked();
			session.Frames(6);

			Assert.NotNull(session.Sent("RerollCards"));
			Assert.NotNull(session.Sent("GetShopItemsList"));
			Assert.Equal(40, User.LocalUser.Gems);
		}

		[Fact]
		public void TooLittleGoldOpensTheMissingGoldWindowWhichBuysItThenTheItem()
		{
			OpenShop();
			// 500 gold asked, 200 held: the 300 missing cost 30 gems.
			Tile("WoodenChestItem").OnClick();
			session.Frames();
			Popups.shopConfirmationWindow.OnConfirmationClicked();
			session.Frames();
			Assert.True(Popups.missingGoldWindow.IsVisible);
			Assert.StartsWith("30<", Popups.missingGoldWindow.PriceText);
			Assert.Null(session.Sent("BuyShopItem"));

			Popups.missingGoldWindow.OnAcceptClicked();
			session.Frames(6);
			GameSparks.Core.GSData gold = session.Sent("BuyGold").Attributes;
			Assert.Equal(30, gold.GetInt("gemsToSpent"));
			Assert.Equal(300, gold.GetInt("expectedGold"));
			Assert.Equal("WoodenChestItem", session.Sent("BuyShopItem").Attributes.GetString("itemId"));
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
