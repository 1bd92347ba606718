// J20 the balance test runner: BalanceTestSettingsController.Play sets each fight up as a test attack
// (GameManager.SetupAttackTestGame) and logs it; the logs export as CSV. On a logged-in game at the base.
using System;
using System.Linq;
using Core;
using Core.Enums;
using Core.Settings;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	[Collection("Unity stand-in")]
	public class BalanceTests : IDisposable
	{
		readonly JobSession session = new JobSession();
		readonly BalanceTestSettingsController runner;

		public BalanceTests()
		{
			runner = session.Add<BalanceTestSettingsController>();
		}

		public void Dispose()
		{
			session.Dispose();
		}

		/// <summary>
		/// One fight: the user's first attack deck, as a PvP attack takes it, against the dummy defender.
		/// </summary>
		static BalanceTestSettings OneFight()
		{
			User user = User.LocalUser;
			PlayerAttackSettings attack;
			Assert.True(user.AttackSettings[0].ToPlayerAttackSettingsSecured(user, 0, out attack));
			PlayerAttackSettingsContainer attackPack = ScriptableObject.CreateInstance<PlayerAttackSettingsContainer>();
			attackPack.name = "deck0";
			attackPack.attackSettings = attack;
			PlayerDefendSettingsContainer defendPack = ScriptableObject.CreateInstance<PlayerDefendSettingsContainer>();
			defendPack.name = "dummy";
			defendPack.defendSettings = DummyDataManager.LoadDefenderEnemyPlayerSettings();
			BalanceTestSettings settings = ScriptableObject.CreateInstance<BalanceTestSettings>();
			settings.name = "pack";
			settings.fights.Add(new BalanceFightSettings { name = "fight", attackSettings = attackPack, defendSettings = defendPack, playCount = 1 });
			return settings;
		}

		[Fact]
		public void PlaySetsTheFightUpAsATestAttackAndStartsItsLog()
		{
			runner.Init(OneFight());
			runner.Play();
			session.Frames(2);

			Assert.Equal(GameStateType.LoadingGameplay, GameStart.CurrentState);
			GameManager game = GameManager.instance;
			Assert.Equal(GameMode.Attack, game.GameSetup.gameMode);
			Assert.Equal(EnemyMode.TestPvE, game.GameSetup.enemyMode);
			Assert.Equal("AttackerTest", game.PlayerAttackSettings.playerName);
			Assert.Equal(Team.East, game.PlayerDefendSettings.team);
			BalanceBattleLog log = Assert.Single(runner.battleLogs);
			Assert.Equal("pack", log.testPackId);
			Assert.Equal("deck0", log.attackPackId);
			Assert.Equal(1, log.fightNr);
			Assert.Equal(1, runner.MaxFightsCount);
		}

		[Fact]
		public void TheFightRunsToItsEndAndItsLogGetsTheWinner()
		{
			// Against the player's own base as GameManager sets it up (with its user): the dummy defender has no
			// guardian dragon, and no user or campaign for its growables' level, which a battle needs.
			BalanceTestSettings settings = OneFight();
			PlayerDefendSettings own = User.LocalUser.DefendSettings.ToPlayerDefendSettings(User.LocalUser);
			own.SetUser(User.LocalUser);
			settings.fights[0].defendSettings.defendSettings = own;
			runner.Init(settings);
			runner.Play();
			Assert.True(session.Start.RunUntil(() => runner.Progress == 1f, 30 * 60 * 10), "fight not over, state " + GameStart.CurrentState);

			BalanceBattleLog log = Assert.Single(runner.battleLogs);
			// Nobody plays the attacker's cards: the defender holds its base.
			Assert.Equal(Team.East, log.winnerTeam);
			Assert.True(log.playTime > 0f);
		}

		[Fact]
		public void TheCsvGivesEveryFightTheColumnsOfAllFights()
		{
			BalanceBattleLog first = new BalanceBattleLog { testPackId = "pack", fightNr = 1 };
			first.eastTeamData.countPerEntity["Goblin(lv1)A"] = 3;
			first.eastTeamData.skillUses["SpawnGoblin(lv1)"] = 2;
			BalanceBattleLog second = new BalanceBattleLog { testPackId = "pack", fightNr = 2 };
			second.westTeamData.countPerEntity["Tower(lv2)D"] = 1;
			second.westTeamData.dmgRcvPerEntity["Tower(lv2)D"] = 40f;
			runner.battleLogs.Add(first);
			runner.battleLogs.Add(second);

			string[] lines = runner.BattleLogsToCSVFormat.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

			Assert.Equal(3, lines.Length);
			Assert.Contains("SpawnGoblin(lv1)[uses];Goblin(lv1)A[count];", lines[0]);
			Assert.Contains("Tower(lv2)D[dmgRcv];", lines[0]);
			Assert.All(lines, l => Assert.Equal(lines[0].Count(c => c == ';'), l.Count(c => c == ';')));
			Assert.EndsWith("2;3;0;0;0;0;0;0;0;0;0;", lines[1]);
			Assert.EndsWith("0;0;0;0;0;0;1;0;40;0;0;", lines[2]);
		}
	}
}
