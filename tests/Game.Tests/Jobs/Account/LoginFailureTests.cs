// The rules the login rests on: BackendServices.OnLoginFailed shows each refusal reason of GetUser its own screen and
// tries again after 30 s; a refused registration of a missing user is tried again with a new name.
using System;
using GameSparks.Core;
using Host;
using Xunit;

namespace Game.Tests.Jobs.Account
{
	[Collection("Unity stand-in")]
	public class LoginFailureTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		[Theory]
		[InlineData("Banned")]
		[InlineData("Attacked")]
		[InlineData("MaintenanceSever")]
		[InlineData("Unknown")]
		public void EachRefusalShowsItsScreenAndTheLoginIsTriedAgainLater(string reason)
		{
			GSServerStandIn.SetAnswer("GetUser", "{\"error\": {\"error\": \"" + reason + "\", \"battleStartTime\": \""
				+ DateTime.UtcNow.ToISOString() + "\", \"currentUserLevel\": 4}}");
			game.Launch();
			Assert.True(game.RunUntil(() => BaseViewGame.Sent("GetUser").Count == 1, 600), "no login");
			game.Frames(5);

			PopupCase? popup = PopupWindow.instance.CurrentPopupMessage?.popupCase;
			switch (reason)
			{
				case "Banned":
					Assert.True(PopupManager.instance.IsInQueue(typeof(GUICommonBannedPopup)));
					break;
				case "Attacked":
					Assert.True(PopupManager.instance.IsInQueue(typeof(GUICommonUnderAttackPopup)));
					Assert.Equal(4, GUICommon.instance.underAttackPopup.UserLevel);
					break;
				case "MaintenanceSever":
					Assert.Equal(PopupCase.UnderMaintenance, popup);
					break;
				default:
					Assert.Equal(PopupCase.GeneralNetProblem, popup);
					break;
			}
			Assert.False(BackendServices.instance.IsLoggedIn);
			Assert.Empty(BaseViewGame.Sent("AddUser"));

			game.Seconds(31);
			Assert.Equal(2, BaseViewGame.Sent("GetUser").Count);
		}

		[Fact]
		public void TheMaintenanceScreensOkFetchesTheUserAgain()
		{
			GSServerStandIn.SetAnswer("GetUser", "{\"error\": {\"error\": \"MaintenanceSever\"}}");
			game.Launch();
			Assert.True(game.RunUntil(() => BaseViewGame.Sent("GetUser").Count == 1, 600), "no login");
			game.Frames(5);
			Assert.Equal(PopupCase.UnderMaintenance, PopupWindow.instance.CurrentPopupMessage.popupCase);
			// Pressed more than the 7 s kept between fetches into the run, before the login's own retry after 30 s.
			game.Seconds(8);

			PopupWindow.instance.genericPopup.OnOKClick();
			game.Frames(2);
			Assert.Equal(2, BaseViewGame.Sent("GetUser").Count);
		}

		[Fact]
		public void ARefusedRegistrationIsTriedAgainWithANewName()
		{
			GSServerStandIn.SetAnswer("AddUser", "{\"error\": {\"error\": \"busy\"}}");
			game.Launch();
			Assert.True(game.RunUntil(() => BaseViewGame.Sent("AddUser").Count == 2, 600), "registration not tried again");

			Assert.StartsWith("Player", BaseViewGame.Sent("ChangeUserDetails")[1].GetString("displayName"));
			Assert.False(BackendServices.instance.IsLoggedIn);
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
