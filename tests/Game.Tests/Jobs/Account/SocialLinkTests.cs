// Link / unlink a platform account: on Android, GUIBuildSocialMenu.OnConnectButtonClick (or the settings panel's
// social toggle) -> SocialManager.Login -> GPGSSocialPlatform signs in to Google Play Games -> FindSocialAccountId
// (not linked yet) -> GooglePlayConnect with the server auth code -> AddGooglePlayIdToUser; pressed again, the account
// is unlinked (ChangeUserDetails, SocialDisconnect) and the game restarts. Without a platform sign-in nothing is linked
// and the game logs in to the backend as before. On iOS, Game Center's refused sign-in goes on to the backend login.
using System;
using GameSparks.Core;
using GooglePlayGames;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Account
{
	/// <summary>
	/// The shared collection keeps these tests from running alongside others that change the same
	/// static platform and user state.
	/// </summary>
	[Collection("Unity stand-in")]
	public class SocialLinkTests : IDisposable
	{
		const string PlayerId = "g-player-1";

		readonly BaseViewGame game = new BaseViewGame();

		/// <summary>
		/// Goes to the social menu, then finds its component, inactive ones included (the true
		/// argument).
		/// </summary>
		static GUIBuildSocialMenu OpenSocialMenu()
		{
			GUIBuild.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.SocialMenu);
			return GUIBuild.instance.MainMenuController.GetComponentInChildren<GUIBuildSocialMenu>(true);
		}

		[Fact]
		public void GooglePlayIsLinkedFromTheSocialMenuAndUnlinkedAgain()
		{
			// The platform is set before the start so the game picks the Google Play Games
			// platform.
			StandIn.Platform = RuntimePlatform.Android;
			PlayGamesPlatform.StandInSignIn(PlayerId, "Player One", "token");
			game.ToBase();
			GUIBuildSocialMenu menu = OpenSocialMenu();
			// Clearing the recorded requests leaves only those sent by the link for Sent to find.
			GSServerStandIn.Requests.Clear();

			menu.OnConnectButtonClick();
			Assert.True(game.RunUntil(() => SocialManager.instance.IsLoggedInToGSUsingSocial, 100), "not linked");
			// A few more frames let AddGooglePlayIdToUser be sent and applied after the login flag
			// turns true.
			game.Frames(5);

			Assert.Equal(PlayerId, BaseViewGame.Sent("FindSocialAccountId")[0].GetString("value"));
			Assert.Equal(PlayerId, BaseViewGame.Sent("GooglePlayConnect")[0].GetString("code"));
			Assert.NotEmpty(BaseViewGame.Sent("AddGooglePlayIdToUser"));
			Assert.Equal(PlayerId, User.LocalUser.GooglePlayId);

			// The current BackendServices is kept so the restart can be told by a new instance.
			BackendServices before = BackendServices.instance;
			// Pressed again on a linked account, the same button unlinks it.
			menu.OnConnectButtonClick();
			Assert.True(game.RunUntil(() => BackendServices.instance != before && GameStart.IsAtBaseView), "no restart to the base");

			// "GY" is the systemId the unlink request carries for Google Play.
			Assert.Equal("GY", BaseViewGame.Sent("SocialDisconnect")[0].GetString("systemId"));
			Assert.True(string.IsNullOrEmpty(User.LocalUser.GooglePlayId));
			Assert.False(SocialManager.instance.IsLoggedInToGSUsingSocial);
		}

		[Fact]
		public void TheSettingsToggleLinksGooglePlay()
		{
			StandIn.Platform = RuntimePlatform.Android;
			PlayGamesPlatform.StandInSignIn(PlayerId, "Player One", "token");
			game.ToBase();
			GUIBuild.instance.MainMenuController.GetComponentInChildren<GUIBuildMainMenu>(true).OnSettingsButtonClick();
			MobileSettingsPanel panel = GUIBuild.instance.MainMenuController.GetComponentInChildren<MobileSettingsPanel>(true);
			// Before any link the panel reads UNLINKED.
			Assert.Equal("UNLINKED", panel.SocialPlatformText);

			panel.OnSocialPlatformToggleChanged();
			// The toggle's value turning true marks the link as done.
			Assert.True(game.RunUntil(() => panel.SocialPlatformValue, 100), "not linked");

			Assert.Equal("LINKED", panel.SocialPlatformText);
			Assert.Equal(PlayerId, User.LocalUser.GooglePlayId);
		}

		[Fact]
		public void LinkingWithoutAPlatformSignInLeavesTheUserUnlinked()
		{
			// No StandInSignIn here, so the platform sign-in gets no player and fails.
			StandIn.Platform = RuntimePlatform.Android;
			game.ToBase();
			GUIBuildSocialMenu menu = OpenSocialMenu();
			// The platform is still Google Play Games; only its sign-in is missing.
			Assert.IsType<GPGSSocialPlatform>(SocialManager.instance.currentPlatform);
			GSServerStandIn.Requests.Clear();

			menu.OnConnectButtonClick();
			game.Frames(5);

			Assert.False(SocialManager.instance.IsLoggedIn);
			Assert.False(SocialManager.instance.IsLoggedInToGSUsingSocial);
			Assert.True(string.IsNullOrEmpty(User.LocalUser.GooglePlayId));
			Assert.Empty(BaseViewGame.Sent("GooglePlayConnect"));
			Assert.Empty(BaseViewGame.Sent("AddGooglePlayIdToUser"));
			// The failed sign-in must not leave a login marked as in progress.
			Assert.False(SocialManager.instance.IsLoginInProgress);
			// The backend login from the start stays in place.
			Assert.True(BackendServices.instance.IsLoggedIn);
		}

		[Fact]
		public void AnIOSStartWhoseGameCenterSignInIsRefusedLogsInToTheBackend()
		{
			StandIn.Platform = RuntimePlatform.IPhonePlayer;
			game.ToBase();

			Assert.IsType<PrimeGCSocialPlatform>(SocialManager.instance.currentPlatform);
			// Single: the backend's user is fetched once, with no second attempt after the
			// refusal.
			Assert.Single(BaseViewGame.Sent("GetUser"));
			// The refusal is stored in PlayerPrefs under userFailedToLoginToGameCenter, as 1.
			Assert.Equal(1, PlayerPrefsManager.GetInt(SocialManager.userFailedToLoginToGameCenter));
			Assert.Empty(BaseViewGame.Sent("GameCenterConnect"));
		}

		public void Dispose()
		{
			game.Dispose();
			PlayGamesPlatform.StandInReset();
		}
	}
}
