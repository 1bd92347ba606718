// The battle log and its replays: a PvP battle is recorded, uploaded (the file server serves it where the game
// downloads replays) and registered; once the player's base has been attacked, the battle menu's battle log button
// (pressable only then) opens the log, which lists the battles from the server, each naming the opponent, and a
// Replay downloads the recorded battle and plays it back to its end; a defence listed there is avenged by its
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
		/// The opponent's attack on the player's base, as the server lists it in the player's battle log.
		/// </summary>
		const string Defence = "{\"battleId\":\"b1\",\"attackerId\":\"" + PvpBattle.Opponent
			+ "\",\"attackerName\":\"Bot\",\"defenderId\":\"$userId\",\"winProgress\":0.6,\"endDate\":\"$now\"}";

		/// <summary>
		/// The battle log opened by the battle menu's button as a player presses it, once the server's list has come
		/// with the base (the button counts the attacks on the player's base that it lists).
		/// </summary>
		GUIBuildBattleLogPanel[] OpenBattleLog()
		{
			GUIBuild.instance.MainMenu.WarButtonOnClick();
			GUIBuildBattleMenu menu = (GUIBuildBattleMenu)GUIBuild.instance.MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.BattleMenu];
			GUIBuildBattlelogMenu log = GUIBuild.instance.Battlelog;
			Assert.True(session.Start.RunUntil(() => log.ReplaysInitialized, 30 * 5), "no battle log list");
			session.Wait(1f);
			Assert.Equal(1, User.LocalUser.AttacksSinceLastLogin);
			Assert.True(menu.multiplayerInfo.battleLogButton.interactable);
			menu.multiplayerInfo.OnBattleLogButtonClick();
			session.Frames();
			Assert.True(log.IsVisible, "battle log not shown");
			Assert.Equal(0, User.LocalUser.AttacksSinceLastLogin);
			Assert.False(menu.multiplayerInfo.battleLogButton.interactable);
			return log.GetComponentsInChildren<GUIBuildBattleLogPanel>();
		}

		[Fact]
		public void TheRecordedBattleIsListedInTheBattleLogWithItsOpponentAndItsReplayPlaysItToItsEnd()
		{
			// The opponent attacks the player meanwhile: the server lists that defence beside the player's battles.
			GSServerStandIn.SetAnswer("GetReplaysList", "{\"scriptData\":{\"replays\":[" + Defence + "]}}");
			// The units the attacker's cards bring, in the battle and in its replay.
			int spawned = 0;
			Core.Delegates.OnEntityEvent count = e => spawned += e.Team == Team.West && !e.IsHero ? 1 : 0;
			Entity.onAnyEntityPostInitialized += count;
			PvpBattle.GoAndFight(session);
			string opponent = BackendServices.instance.TryGetPvpLockCacheForUid(PvpBattle.Opponent).Name;
			Assert.True(session.Start.RunUntil(() => session.Sent("SaveReplay") != null, PvpBattle.BattleFrames), "no replay saved");
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, PvpBattle.BattleFrames), "base not reached, state " + GameStart.CurrentState);
			int recorded = spawned;

			GUIBuildBattleLogPanel panel = Assert.Single(OpenBattleLog(), p => !p.IsDefence);
			Assert.False(string.IsNullOrEmpty(opponent));
			Assert.Equal(opponent, panel.opponentNameLabel.text);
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
			GSServerStandIn.SetAnswer("GetReplaysList", "{\"scriptData\":{\"replays\":[" + Defence + "]}}");
			PvpBattle.Attack(session);
			GameplayManager.instance.FinishGame();
			GUIGameplayVictoryPvp victory = GUIGameplay.instance.victoryPanel.pvpPanel;
			Assert.True(session.Start.RunUntil(() => victory.IsVisible, PvpBattle.BattleFrames), "no victory panel");
			victory.OnReturnClick();
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, PvpBattle.BattleFrames), "base not reached, state " + GameStart.CurrentState);

			GUIBuildBattleLogPanel panel = Assert.Single(OpenBattleLog(), p => p.IsDefence);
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
