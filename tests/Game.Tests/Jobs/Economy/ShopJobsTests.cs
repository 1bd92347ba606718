// J22 shop and J24 promotions, through ShopManager and its requests, and the shop's affordability checks, at the
// player's base.
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;
using GameSparks.Core;
using Game.Tests.Jobs.Base;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class ShopJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public ShopJobsTests()
		{
			BaseView.Reach(session);
			InitDataManager.instance.initData.shopItems.Add(new ShopItemInitData { itemId = "GoldPack2", itemType = ShopItemType.Resource, resourceCurrency = CurrencyType.Gold, resourceValue = 1000 });
			GSServerStandIn.SetAnswer("GetShopItemsList", "{\"scriptData\": {\"shopItems\": ["
				+ "{\"itemId\": \"GoldPack1\", \"priceCurrency\": \"Gems\", \"price\": 20, \"basePrice\": 20, \"isVisible\": true},"
				+ "{\"itemId\": \"GoldPack2\", \"priceCurrency\": \"Gold\", \"price\": 500, \"basePrice\": 500, \"isVisible\": true}]}}");
		}

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		bool listed;

		ShopItem Item(string itemId)
		{
			if (!listed)
			{
				ShopManager.instance.GetShopItemsList();
				session.Frames();
				listed = true;
			}
			return ShopManager.instance.shopItemsList.shopItemsById[itemId];
		}

		[Fact]
		public void BuyingForGemsSendsTheItemAndAppliesTheServersAnswer()
		{
			ShopItem pack = Item("GoldPack1");
			GSServerStandIn.SetAnswer("BuyShopItem", "{\"scriptData\": {\"UserGems\": 30, \"UserGold\": 300}}");
			bool bought = false;

			ShopManager.instance.BuyItem(pack, () => bought = true, () => Assert.Fail("failed"));
			session.Frames();

			Assert.True(bought);
			Assert.Equal("GoldPack1", session.Sent("BuyShopItem").Attributes.GetString("itemId"));
			Assert.Equal(30, User.LocalUser.Gems);
			Assert.Equal(300, User.LocalUser.Gold);
		}

		[Fact]
		public void StartingAPromotionSendsItAndDiscountsItsItem()
		{
			ShopItem pack = Item("GoldPack1");
			GSServerStandIn.SetAnswer("GetPromotionsList", "{\"scriptData\": {\"promotions\": [{\"promotionId\": \"Half\", \"promotionType\": \"OneTime\", "
				+ "\"targetType\": \"Item\", \"targets\": [\"GoldPack1\"], \"discount\": 0.5, \"contextType\": \"AfterItemBought\", \"priority\": 1}]}}");
			ShopManager.instance.GetPromotionsList();
			session.Frames();

			ShopManager.instance.StartPromotion("Half");
			session.Frames();

			Assert.Equal("Half", session.Sent("StartPromotion").Attributes.GetString("promotionId"));
			Assert.True(ShopManager.instance.promotionsList.FindPromotionById("Half").IsPromotionActive);
			Assert.Equal(10f, pack.priceData.price);
		}

		[Fact]
		public void TheShopBuysOnlyWhatThePlayerCanAfford()
		{
			ShopItem goldPriced = Item("GoldPack2");
			ShopItem gemPriced = Item("GoldPack1");
			GUIBuildPaymentPopups popups = GUIBuild.instance.paymentPopups;

			// 500 gold asked, 200 held: the missing gold window offers the 300 missing for 30 gems, nothing is bought.
			ShopManager.instance.OnShopItemConfirmationClicked(new GUIBuildResourceShopItem((ShopItemResource)goldPriced, null), popups.shopConfirmationWindow, null);
			Assert.StartsWith("30<", popups.missingGoldWindow.PriceText);
			Assert.Null(session.Sent("BuyShopItem"));

			// 20 gems asked, 50 held: bought.
			ShopManager.instance.OnShopItemConfirmationClicked(new GUIBuildResourceShopItem((ShopItemResource)gemPriced, null), popups.shopConfirmationWindow, null);
			session.Frames();
			Assert.Equal("GoldPack1", session.Sent("BuyShopItem").Attributes.GetString("itemId"));

			// With 10 gems left, 20 are too many: the missing resources window, no second purchase.
			User.LocalUser.Gems = 10;
			GSServerStandIn.Requests.Clear();
			ShopManager.instance.OnShopItemConfirmationClicked(new GUIBuildResourceShopItem((ShopItemResource)gemPriced, null), popups.shopConfirmationWindow, null);
			Assert.Equal("NOT ENOUGH GEMS!", popups.missingResourcesWindow.TitleText);
			Assert.Null(session.Sent("BuyShopItem"));
		}
	}
}
