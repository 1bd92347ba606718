// In-app purchase and restore at the player's base: the shop's real-money item -> ShopManager.BuyItem ->
// PurchaseManager -> the store platform (Google Play's, the build's platform), whose billing answers unpaid; the
// settings menu's Restore -> PurchaseManager -> the same platform.
using System;
using System.Reflection;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class StoreJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		static BasePaymentPlatform Platform
		{
			get { return PurchaseManager.instance.CurrentPlatform; }
		}

		[Fact]
		public void AnUnpaidStorePurchaseFailsAndGrantsNothing()
		{
			// The shop's real-money item, pressed on its tile and confirmed.
			GUIBuild.instance.MainMenu.ShopButtonOnClick();
			Assert.True(session.Start.RunUntil(() => GUIBuild.instance.Shop.IsInitialized, 30), "the shop is not shown");
			GUIBuildShopItem pack = GUIBuild.instance.Shop.shopCategoriesContainer.FindGuiBuildShopItem("GemsPack1");
			Assert.Equal("gems_pack_1", pack.ShopItemData.googlePlayId);
			Assert.True(PurchaseManager.instance.IsAvailable);
			int gems = User.LocalUser.Gems;
			string billed = null;
			UnityEngine.Purchasing.UnityPurchasing.TestPurchaseReceipt = product => { billed = product.definition.id; return null; };

			pack.OnClick();
			session.Frames();
			GUIBuild.instance.paymentPopups.shopConfirmationWindow.OnConfirmationClicked();
			session.Frames();

			UnityEngine.Purchasing.UnityPurchasing.TestPurchaseReceipt = null;
			Assert.Equal("GemsPack1", billed);
			Assert.False(Platform.InTransaction);
			Assert.DoesNotContain(GSServerStandIn.Requests, r => r.EventKey == "ValidateGooglePlayPurchase" || r.EventKey == "BuyShopItem");
			Assert.Equal(gems, User.LocalUser.Gems);
		}

		[Fact]
		public void TheSettingsRestoreReachesTheStorePlatform()
		{
			GUIBuild.instance.MainMenu.OnSettingsButtonClick();
			MobileSettingsPanel panel = GUIBuild.instance.MainMenuController.GetComponentInChildren<MobileSettingsPanel>();
			Assert.IsType<GooglePlayPaymentPlatform>(Platform);
			Assert.True(Platform.CanMakePayments);

			panel.OnRestoreButtonClick();
			session.Frames();

			// The platform keeps the restore's callback for the store's answer.
			Assert.NotNull(typeof(BasePaymentPlatform).GetField("restoreCompleteCallback", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Platform));
			Assert.DoesNotContain(GSServerStandIn.Requests, r => r.EventKey == "ValidateGooglePlayPurchase");
		}
	}
}
