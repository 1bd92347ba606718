// The balance test runner, as the host's "balance" argument starts it from the base: BalanceTestSettingsController
// with the settings file sets each fight up as a test attack (GameManager.SetupAttackTestGame), logs it to its end and
// exports the logs as CSV; the battle's AI decision analytics register its entities. On a logged-in game at the base.
using System;
using System.Linq;
using Core;
using Core.Enums;
using Host;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	/// <summary>
	/// Each test starts the balance run from the base through GameStart.StartBalanceTest and reads
	/// the runner it returns.
	/// </summary>
	[Collection("Unity stand-in")]
	public class BalanceTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Dispose();
		}

		[Fact]
		public void PlaySetsTheFileFightUpAsATestAttackAgainstThePlayersGuardian()
		{
			// The first fight is set up before the call returns, so the assertions read it at
			// once.
			BalanceTestSettingsController runner = GameStart.StartBalanceTest();

			Assert.Equal(GameStateType.LoadingGameplay, GameStart.CurrentState);
			GameManager game = GameManager.instance;
			Assert.Equal(GameMode.Attack, game.GameSetup.gameMode);
			Assert.Equal(EnemyMode.TestPvE, game.GameSetup.enemyMode);
			Assert.Equal("AttackerTest", game.PlayerAttackSettings.playerName);
			Assert.Equal("HeroLich_l", game.PlayerAttackSettings.heroId);
			// The defence is the player's own, on the east team, with three entities and the red
			// guardian.
			Assert.Equal(Team.East, game.PlayerDefendSettings.team);
			Assert.Equal(3, game.PlayerDefendSettings.entities.Count);
			Assert.Equal("DragonRed_1", game.PlayerDefendSettings.dragon.codeName);
			BalanceBattleLog log = Assert.Single(runner.battleLogs);
			// The ids are the test pack, fight pack, attack pack and defence pack; here the
			// defence pack carries the test pack's name.
			Assert.Equal(new[] { "Outpost", "LichAgainstTheOutpost", "LichGoblinsArchers", "Outpost" }, new[] { log.testPackId, log.fightPackId, log.attackPackId, log.defencePackId });
			// The file holds two fights, though only the first has a log yet.
			Assert.Equal(2, runner.MaxFightsCount);
		}

		[Fact]
		public void TheLogTakesTheAttackersAndDefendersLevelsFromTheFight()
		{
			BalanceTestSettingsController runner = GameStart.StartBalanceTest();

			BalanceBattleLog log = Assert.Single(runner.battleLogs);
			// The file's attacker level; the defence is the player's, at his level.
			Assert.Equal(new[] { 1, User.LocalUser.Level }, new[] { log.attackerLvl, log.defenderLvl });
		}

		[Fact]
		public void TheFightsRunToTheirEndAndTheirLogsGoToTheCsv()
		{
			BalanceTestSettingsController runner = GameStart.StartBalanceTest();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, 30 * 60), "no fight, state " + GameStart.CurrentState);
			Assert.Contains(Core.InGameModels.Player.LocalPlayer.Hero, AIAnalytic.instance.Heros);
			// Progress reaches 1 only when every fight is over; the wait allows up to 30 * 60 * 10
			// frames.
			Assert.True(session.Start.RunUntil(() => runner.Progress == 1f, 30 * 60 * 10), "fights not over, state " + GameStart.CurrentState);

			Assert.Equal(2, runner.battleLogs.Count);
			Assert.All(runner.battleLogs, log => Assert.True(log.playTime > 0f));
			// Split on new lines with empty lines dropped: one header and one line per fight, 3 in
			// all.
			string[] lines = runner.BattleLogsToCSVFormat.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal(3, lines.Length);
			// The second fight's line: test pack, fight pack, fight number 2, then attack pack.
			Assert.StartsWith("Outpost;LichAgainstTheOutpost;2;LichGoblinsArchers;", lines[2]);
		}

		[Fact]
		public void TheCsvGivesEveryFightTheColumnsOfAllFights()
		{
			BalanceTestSettingsController runner = GameStart.StartBalanceTest();
			// Two hand-made logs take the place of the runner's own, each with keys the other
			// lacks.
			BalanceBattleLog first = new BalanceBattleLog { testPackId = "pack", fightNr = 1 };
			first.eastTeamData.countPerEntity["Goblin(lv1)A"] = 3;
			first.eastTeamData.skillUses["SpawnGoblin(lv1)"] = 2;
			BalanceBattleLog second = new BalanceBattleLog { testPackId = "pack", fightNr = 2 };
			second.westTeamData.countPerEntity["Tower(lv2)D"] = 1;
			second.westTeamData.dmgRcvPerEntity["Tower(lv2)D"] = 40f;
			runner.battleLogs.Clear();
			runner.battleLogs.Add(first);
			runner.battleLogs.Add(second);

			string[] lines = runner.BattleLogsToCSVFormat.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

			Assert.Equal(3, lines.Length);
			// The header names each column by its key and its kind in brackets.
			Assert.Contains("SpawnGoblin(lv1)[uses];Goblin(lv1)A[count];", lines[0]);
			Assert.Contains("Tower(lv2)D[dmgRcv];", lines[0]);
			// Every line has as many separators as the header, so a fight without a key still
			// fills that column.
			Assert.All(lines, l => Assert.Equal(lines[0].Count(c => c == ';'), l.Count(c => c == ';')));
			// The first fight's 2 uses and 3 goblins come before nine zeros; the second fight's 1
			// tower and 40 damage received sit among zeros.
			Assert.EndsWith("2;3;0;0;0;0;0;0;0;0;0;", lines[1]);
			Assert.EndsWith("0;0;0;0;0;0;1;0;40;0;0;", lines[2]);
		}
	}
}
