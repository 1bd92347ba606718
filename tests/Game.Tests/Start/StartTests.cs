// The program's start as the host joins it: from the first scene to the base of a player the server registers past the
// tutorial (a new player's tutorial is in Jobs/Meta/TutorialTests.cs), and a campaign battle played
// to its end and back to the base. Each test runs on a fresh Unity stand-in with its own data folder.
using System;
using System.IO;
using Core;
using GameSparks.Core;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Start
{
	[Collection("Unity stand-in")]
	public class StartTests : IDisposable
	{
		const int FrameLimit = 30 * 60 * 15;

		readonly string dataFolder = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));

		public StartTests()
		{
			StandIn.Quiet = true;
		}

		public void Dispose()
		{
			StandIn.Reset();
			StandIn.Quiet = false;
			if (Directory.Exists(dataFolder))
			{
				Directory.Delete(dataFolder, true);
			}
		}

		GameStart StartToBaseView()
		{
			GameStart start = new GameStart(dataFolder);
			GSServerStandIn.SetAnswer("AddUser", Jobs.Account.BaseViewGame.PlayerPastTheTutorial);
			start.Launch();
			Assert.True(start.RunUntil(() => GameStart.IsAtBaseView, FrameLimit), "base view not reached, state " + GameStart.CurrentState);
			return start;
		}

		[Fact]
		public void FirstRunRegistersTheUserAndReachesTheBaseView()
		{
			StartToBaseView();

			Assert.Contains(GSServerStandIn.Requests, r => r.EventKey == "GetUser");
			Assert.Contains(GSServerStandIn.Requests, r => r.EventKey == "AddUser");
			Assert.NotNull(User.LocalUser);
			Assert.True(GameManager.instance.GameSetup.isBuildMode);
			Assert.Equal(GameStateType.PlayingGameplay, GameStart.CurrentState);
		}

		[Fact]
		public void AStoredServerTheConfigHasNoKeyForGivesWayToTheGeographicChoice()
		{
			StartToBaseView();
			string chosen = GeographyChecker.instance.Data.preferedDBServer;
			// The load test server, picked in the settings while the config offered it; the config has dropped it since.
			PlayerPrefsManager.instance.SetForcedServerCode("LOADTEST");

			GameStart again = new GameStart(dataFolder);
			again.Launch();
			Assert.True(again.RunUntil(() => GameStart.IsAtBaseView, FrameLimit), "base view not reached again, state " + GameStart.CurrentState);
			Assert.Equal(chosen, GameWebConfig.instance.Data.serverCode);
		}

		[Fact]
		public void CampaignBattlePlaysToItsEndAndReturnsToTheBase()
		{
			GameStart start = StartToBaseView();

			GameStart.StartCampaignMission(GameStart.FirstCampaignMission);
			Assert.True(start.RunUntil(() => GameStart.IsBattleFinished, FrameLimit), "battle did not end, state " + GameStart.CurrentState);

			float destruction = GameplayManager.instance.FinalDestructionProgress;
			Assert.InRange(destruction, 0f, 1f);
			Assert.InRange(GameplayManager.CalcStarsForDestructionProgress(destruction), 0, 3);
			Assert.Contains(GSServerStandIn.Requests, r => r.EventKey == "InitBattle");
			Assert.Contains(GSServerStandIn.Requests, r => r.EventKey == "EndBattle");
			Assert.True(start.Player.CardsPlayed > 0, "no card was played");

			Assert.True(start.RunUntil(() => GameStart.IsAtBaseView, FrameLimit), "base not reached after the battle, state " + GameStart.CurrentState);
		}
	}
}
