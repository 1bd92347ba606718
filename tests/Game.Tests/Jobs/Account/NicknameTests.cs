// Choose / change nickname: the name popup (GUICommonChooseYourNamePopup, shown as the tutorial's nickname step
// shows it, once the start's splash is over) -> OnGenerateClicked fills in a name from the name lists, or the player
// types one -> OnAcceptClicked -> ProfanityFilter.ContainsBannedWord -> BackendServices.ChangeUserName
// (ChangeUserDetails, then "UpdateUserName"); the base's rename menu (GUIBuildRegisterMenu.OK) sends the same.
using System;
using GameSparks.Core;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Account
{
	[Collection("Unity stand-in")]
	public class NicknameTests : IDisposable
	{
		/// <summary>
		/// A new game for each test, with its own data folder and a server answering AddUser with a
		/// player past the tutorial; disposed in Dispose.
		/// </summary>
		readonly BaseViewGame game = new BaseViewGame();
		GUICommonChooseYourNamePopup popup;
		TMP_InputField input;

		void OpenPopup()
		{
			game.ToBase();
			popup = GUICommon.instance.chooseYourNamePopup;
			input = popup.GetComponentInChildren<TMP_InputField>(true);
			// Shown by hand from the base, as the tutorial's nickname step would show it.
			popup.Show();
			game.Frames(2);
			// The splash of the start still covers the common GUI: the popup waits for its end.
			Assert.True(GUICommon.instance.splashesController.IsAnySplashVisible);
			Assert.False(popup.IsVisible);
			Assert.True(game.RunUntil(() => popup.IsVisible), "the name popup was not shown");
			// Requests made up to here are dropped, so index 0 in Sent is the test's own first
			// request.
			GSServerStandIn.Requests.Clear();
		}

		void Accept(string name)
		{
			input.text = name;
			popup.OnAcceptClicked();
			game.Frames(5);
		}

		[Fact]
		public void AGeneratedNameIsSentToTheServerAndSet()
		{
			OpenPopup();

			popup.OnGenerateClicked();
			string name = input.text;
			// A generated name is one adjective and one noun from the name lists, joined by a
			// space.
			Assert.Matches("^(Brave|Swift|Mighty|Clever|Iron) (Knight|Archer|Dragon|Wizard|Hunter)$", name);
			popup.OnAcceptClicked();

			Assert.True(game.RunUntil(() => User.LocalUser.IsUserNameSet, 100), "the name was not set");
			Assert.Equal(name, BaseViewGame.Sent("UpdateUserName")[0].GetString("username"));
			Assert.Equal(name, User.LocalUser.Name);
			Assert.True(game.RunUntil(() => !popup.IsVisible, 100), "the name popup stayed open");
		}

		[Fact]
		public void BannedNameIsRefusedAndACleanOneIsSentToTheServer()
		{
			OpenPopup();

			// A name with a banned word is stopped on the client: no ChangeUserDetails goes out
			// and a floating text says why.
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

			// Bob, three letters, is refused as too short before any request.
			Accept("Bob");
			Assert.Equal("Chosen name is too short!", FloatingText.instance.FloatingTextContent);
			Assert.Empty(BaseViewGame.Sent("ChangeUserDetails"));

			// From here ChangeUserDetails is answered with an error, so it is sent once but
			// UpdateUserName does not follow and the popup stays open.
			GSServerStandIn.SetAnswer("ChangeUserDetails", "{\"error\": {\"DETAILS\": \"TAKEN\"}}");
			Accept("Brave Knight");
			Assert.Single(BaseViewGame.Sent("ChangeUserDetails"));
			Assert.Empty(BaseViewGame.Sent("UpdateUserName"));
			Assert.StartsWith("Failed to change nickname!", FloatingText.instance.FloatingTextContent);
			Assert.False(User.LocalUser.IsUserNameSet);
			Assert.True(popup.IsVisible);
		}

		[Fact]
		public void TheRenameMenuSendsTheNewNameAndGoesBack()
		{
			game.ToBase();
			GUIBuildMainMenuController menus = GUIBuild.instance.MainMenuController;
			// The register menu is reached through the settings menu, which it returns to after
			// OK.
			menus.GoToMenu(GUIBuildViewModelType.SettingsMenu);
			game.Seconds(1);
			menus.GoToMenu(GUIBuildViewModelType.RegisterMenu);
			GUIBuildRegisterMenu register = menus.GetComponentInChildren<GUIBuildRegisterMenu>(true);
			// The menu starts filled in with the player's current name.
			Assert.Equal(User.LocalUser.Name, register.Username);

			register.Username = "Swift Archer";
			register.OK();

			Assert.True(game.RunUntil(() => User.LocalUser.IsUserNameSet, 100), "the name was not set");
			Assert.Equal("Swift Archer", BaseViewGame.Sent("UpdateUserName")[0].GetString("username"));
			Assert.Equal((int)GUIBuildViewModelType.SettingsMenu, menus.CurrentType);
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
