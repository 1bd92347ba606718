// J4 Choose / change nickname: GUICommonChooseYourNamePopup.OnAcceptClicked -> ProfanityFilter.ContainsBannedWord ->
// BackendServices.ChangeUserName (ChangeUserDetails, then "UpdateUserName").
using System;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Account
{
	[Collection("Unity stand-in")]
	public class NicknameTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();
		GUICommonChooseYourNamePopup popup;

		void OpenPopup()
		{
			game.ToBase();
			popup = GUICommon.instance.chooseYourNamePopup;
			GSServerStandIn.Requests.Clear();
		}

		void Accept(string name)
		{
			popup.OnInputNameChanged(name);
			popup.OnAcceptClicked();
			game.Frames(5);
		}

		[Fact]
		public void BannedNameIsRefusedAndACleanOneIsSentToTheServer()
		{
			OpenPopup();

			Accept("Stupid Knight");
			Assert.Empty(BaseViewGame.Sent("ChangeUserDetails"));
			Assert.Equal("Using offensive language is forbidden!", FloatingText.instance.FloatingTextContent);

			Accept("Brave Knight");
			Assert.True(game.RunUntil(() => User.LocalUser.IsUserNameSet, 100), "the name was not set");
			Assert.Equal("Brave Knight", BaseViewGame.Sent("ChangeUserDetails")[0].GetString("displayName"));
			Assert.Equal("Brave Knight", BaseViewGame.Sent("UpdateUserName")[0].GetString("username"));
			Assert.Equal("Brave Knight", User.LocalUser.Name);
		}

		[Fact]
		public void ShortNameOrRefusedDetailsDoNotUpdateTheName()
		{
			OpenPopup();

			Accept("Bob");
			Assert.Equal("Chosen name is too short!", FloatingText.instance.FloatingTextContent);
			Assert.Empty(BaseViewGame.Sent("ChangeUserDetails"));

			GSServerStandIn.SetAnswer("ChangeUserDetails", "{\"error\": {\"DETAILS\": \"TAKEN\"}}");
			Accept("Brave Knight");
			Assert.Single(BaseViewGame.Sent("ChangeUserDetails"));
			Assert.Empty(BaseViewGame.Sent("UpdateUserName"));
			Assert.StartsWith("Failed to change nickname!", FloatingText.instance.FloatingTextContent);
			Assert.False(User.LocalUser.IsUserNameSet);
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
