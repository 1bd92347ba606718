// J19 the battle log and its replays: a PvP battle is recorded, uploaded (the file server serves it where the game
// downloads replays) and registered; the battle log, opened from the battle menu, lists it from the server, and its
// Replay downloads it and plays the recorded battle back to its end; a defence listed there is avenged by its
// Revenge. On a logged-in game at the base.
using System;
using System.Linq;
using Core;
using Core.Enums;
using Core.InGameModels;
using GameSparks.Core;
using Host;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	[Collection("Unity stand-in")]
	public class ReplayTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Dispose();
		}

		/// <summary>
		/// The battle log opened as the battle menu's button does, once the server's list has come.
		/// </summary>
		GUIBuildBattleLogPanel[] OpenBattleLog()
		{
			GUIBuild.instance.MainMenu.WarButtonOnClick();
			GUIBuildBattleMenu menu = (GUIBuildBattleMenu)GUIBuild.instance.MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.BattleMenu];
			session.Wait(1f);
			menu.multiplayerInfo.OnBattleLogButtonClick();
			GUIBuildBattlelogMenu log = GUIBuild.instance.Battlelog;
			Assert.True(session.Start.RunUntil(() => log.ReplaysInitialized, 30 * 5), "no battle log");
			return log.GetComponentsInChildren<GUIBuildBattleLogPanel>();
		}

		[Fact]
		public void TheRecordedBattleIsListedInTheBattleLogAndItsReplayPlaysItToItsEnd()
		{
			// The units the attacker's cards bring, in the battle and in its replay.
			int spawned = 0;
			Core.Delegates.OnEntityEvent count = e => spawned += e.Team == Team.West && !e.IsHero ? 1 : 0;
			Entity.onAnyEntityPostInitialized += count;
			PvpBattle.GoAndFight(session);
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, PvpBattle.BattleFrames), "base not reached, state " + GameStart.CurrentState);
			int recorded = spawned;

			GUIBuildBattleLogPanel panel = Assert.Single(OpenBattleLog());
			Assert.Equal(3, panel.crowns.Count(c => c.activeSelf));
			Assert.True(panel.replayButton.interactable);
			spawned = 0;
			panel.OnReplayClick();
			Assert.True(session.Start.RunUntil(() => GameplayManager.instance != null && GameplayManager.instance.Playbacker != null, PvpBattle.BattleFrames), "no playback");
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, PvpBattle.BattleFrames), "playback not over, state " + GameStart.CurrentState);

			Entity.onAnyEntityPostInitialized -= count;
			// The recorded units come again, up to the replay's end (the recording ends with the battle's end).
			Assert.InRange(spawned, 1, recorded);
		}

		[Fact]
		public void ARevengeFromTheBattleLogAttacksTheAttackerBack()
		{
			// The opponent attacked the player meanwhile; the base's battle log asks for it when the base is entered again
			// (here after a battle given up at once).
			GSServerStandIn.SetAnswer("GetReplaysList", "{\"scriptData\":{\"replays\":[{\"battleId\":\"b1\",\"attackerId\":\"" + PvpBattle.Opponent
				+ "\",\"attackerName\":\"Bot\",\"defenderId\":\"$userId\",\"winProgress\":0.6,\"endDate\":\"$now\"}]}}");
			PvpBattle.Attack(session);
			GameplayManager.instance.FinishGame();
			GUIGameplayVictoryPvp victory = GUIGameplay.instance.victoryPanel.pvpPanel;
			Assert.True(session.Start.RunUntil(() => victory.IsVisible, PvpBattle.BattleFrames), "no victory panel");
			victory.OnReturnClick();
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, PvpBattle.BattleFrames), "base not reached, state " + GameStart.CurrentState);

			GUIBuildBattleLogPanel panel = Assert.Single(OpenBattleLog());
			Assert.True(panel.IsDefence);
			Assert.False(panel.replayButton.interactable);
			Assert.Equal(1, panel.crowns.Count(c => c.activeSelf));

			panel.OnRevengeClick();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, PvpBattle.BattleFrames), "no battle, state " + GameStart.CurrentState);
			GSData init = session.Sent("InitBattle").Attributes;
			Assert.Equal(PvpBattle.Opponent, init.GetString("enemyOrCampaignId"));
			Assert.True(init.GetBoolean("isRevenge").Value);
			Assert.True(GameplayManager.instance.GameSetup.isRevenge);
		}
	}
}
