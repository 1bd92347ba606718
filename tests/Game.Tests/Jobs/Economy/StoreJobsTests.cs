// J23 in-app purchase: ShopManager.BuyItem -> PurchaseManager -> the store platform, whose billing answers unpaid.
using System;
using Core.Enums;
using Core.InitData;
using GameSparks.Core;
using Game.Tests.Jobs.Base;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class StoreJobsTests : IDisposable
	{
		readonly StoreSession session = new StoreSession();

		public void Dispose()
		{
			session.Dispose();
		}

		[Fact]
		public void AnUnpaidStorePurchaseFailsAndGrantsNothing()
		{
			BaseView.Reach(session.Start);
			InitDataManager.instance.initData.shopItems.Add(new ShopItemInitData { itemId = "GemsPack1", itemType = ShopItemType.Resource, googlePlayId = "gems.pack1", resourceCurrency = CurrencyType.Gems, resourceValue = 100 });
			GSServerStandIn.SetAnswer("GetShopItemsList", "{\"scriptData\": {\"shopItems\": [{\"itemId\": \"GemsPack1\", \"googlePlayId\": \"gems.pack1\", \"priceCurrency\": \"RealMoney\", \"price\": 1.99, \"basePrice\": 1.99, \"isVisible\": true}]}}");
			ShopManager.instance.GetShopItemsList();
			session.Frames();
			Assert.True(session.Purchases.IsAvailable);
			int gems = User.LocalUser.Gems;
			bool failed = false;

			ShopManager.instance.BuyItem(ShopManager.instance.shopItemsList.shopItemsById["GemsPack1"], () => Assert.Fail("bought"), () => failed = true);
			session.Frames();

			Assert.True(failed);
			Assert.False(session.Purchases.CurrentPlatform.InTransaction);
			Assert.DoesNotContain(GSServerStandIn.Requests, r => r.EventKey == "ValidateGooglePlayPurchase");
			Assert.Equal(gems, User.LocalUser.Gems);
		}
	}
}
