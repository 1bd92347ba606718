// Offline: a demo build (VersionInfo's stage DEMO) turns the backend off; InitializingState.CreateOfflineUser makes
// the local user with DummyDataManager's card book and decks (their skills and cards in the init data), and the start
// goes on to the base view with no server.
using System;
using System.Collections.Generic;
using Core.InitData;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Account
{
	[Collection("Unity stand-in")]
	public class OfflineStartTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();
		readonly Stage stage = VersionManager.VersionInfo.buildStage;

		public OfflineStartTests()
		{
			VersionManager.VersionInfo.buildStage = Stage.DEMO;
		}

		[Fact]
		public void ADemoStartReachesTheBaseWithTheOfflineUserAndNoServer()
		{
			List<string> errors = new List<string>();
			Application.LogCallback log = (message, stackTrace, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(message); };
			Application.logMessageReceived += log;
			game.ToBase();
			Application.logMessageReceived -= log;

			Assert.False(BackendServices.instance.IsEnabled);
			Assert.Equal("Player", User.LocalUser.Name);
			Assert.Empty(BaseViewGame.Sent("DeviceAuthentication"));
			Assert.Contains("HeroShaman", User.LocalUser.Cards.Keys);
			Assert.All(User.LocalUser.Cards.Values, card => Assert.NotNull(card.InitData));
			// The attack deck in the first slot, its hero set from the campaign stage as a loaded user's is; the linked
			// cards and the FTUE events set up as after a login.
			Assert.Equal(InitDataManager.instance.TutorialSettings.campaignHeroes[0], User.LocalUser.AttackSettings[0].HeroId);
			Assert.Contains("HeroLich", BackendServices.instance.LinkedCards.Keys);
			Assert.True(FTUEEventsManager.instance.IsInit);
			// Each skill of the offline user's deck is in the init data (a card in his deck for each), and so is its card.
			Assert.DoesNotContain(errors, error => error.StartsWith("Unable to find init data") || error.Contains("Exception"));
			Assert.Equal(Core.DummyDataManager.LoadAttackerPlayerSettings().skillSettings.Count, User.LocalUser.AttackSettings[0].Deck.Count);
			Assert.All(User.LocalUser.AttackSettings[0].Deck, card => Assert.Contains(card, InitDataManager.instance.GameCardDict.Keys));

			// With no server there is no connection to lose: no reconnect or network error popup comes.
			game.Seconds(70);
			Assert.Null(PopupWindow.instance.CurrentPopupMessage);
			Assert.True(GameStart.IsAtBaseView);
		}

		public void Dispose()
		{
			VersionManager.VersionInfo.buildStage = stage;
			game.Dispose();
		}
	}
}
