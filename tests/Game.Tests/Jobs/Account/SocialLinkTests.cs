// J3 Link a platform account: on Android, GUIBuildSocialMenu.OnConnectButtonClick -> SocialManager.Login ->
// GPGSSocialPlatform signs in to Google Play Games, which the sign-in stand-in refuses: the user stays unlinked,
// nothing is linked on the server, and SocialManager falls back to the plain backend login.
using System;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Account
{
	[Collection("Unity stand-in")]
	public class SocialLinkTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		[Fact]
		public void LinkingWithoutAPlatformSignInLeavesTheUserUnlinked()
		{
			StandIn.Platform = RuntimePlatform.Android;
			game.ToBase();
			GUIBuildSocialMenu menu = BaseViewGame.AddSceneObject<GUIBuildSocialMenu>();
			Assert.IsType<GPGSSocialPlatform>(SocialManager.instance.currentPlatform);
			GSServerStandIn.Requests.Clear();

			menu.OnConnectButtonClick();
			game.Frames(5);

			Assert.False(SocialManager.instance.IsLoggedIn);
			Assert.False(SocialManager.instance.IsLoggedInToGSUsingSocial);
			Assert.True(string.IsNullOrEmpty(User.LocalUser.GooglePlayId));
			Assert.Empty(BaseViewGame.Sent("GooglePlayConnect"));
			Assert.Empty(BaseViewGame.Sent("AddGooglePlayIdToUser"));
			// With no player of a battle loaded, the refusal is not shown: the game logs in to the backend as before.
			Assert.Equal("Logging in...", FloatingText.instance.FloatingTextContent);
			Assert.False(SocialManager.instance.IsLoginInProgress);
			Assert.True(BackendServices.instance.IsLoggedIn);
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
