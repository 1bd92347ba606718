// J23 in-app purchase: the shop's real-money item -> ShopManager.BuyItem -> PurchaseManager -> the store platform,
// whose billing answers unpaid.
using System;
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
			// The shop's real-money item, pressed on its tile and confirmed.
			GUIBuild.instance.MainMenu.ShopButtonOnClick();
			Assert.True(session.Start.RunUntil(() => GUIBuild.instance.Shop.IsInitialized, 30), "the shop is not shown");
			GUIBuildShopItem pack = GUIBuild.instance.Shop.shopCategoriesContainer.FindGuiBuildShopItem("GemsPack1");
			Assert.Equal("gems_pack_1", pack.ShopItemData.googlePlayId);
			Assert.True(session.Purchases.IsAvailable);
			int gems = User.LocalUser.Gems;
			string billed = null;
			UnityEngine.Purchasing.UnityPurchasing.TestPurchaseReceipt = product => { billed = product.definition.id; return null; };

			pack.OnClick();
			session.Frames();
			GUIBuild.instance.paymentPopups.shopConfirmationWindow.OnConfirmationClicked();
			session.Frames();

			UnityEngine.Purchasing.UnityPurchasing.TestPurchaseReceipt = null;
			Assert.Equal("GemsPack1", billed);
			Assert.False(session.Purchases.CurrentPlatform.InTransaction);
			Assert.DoesNotContain(GSServerStandIn.Requests, r => r.EventKey == "ValidateGooglePlayPurchase" || r.EventKey == "BuyShopItem");
			Assert.Equal(gems, User.LocalUser.Gems);
		}
	}
}
