// J17 PvP matchmaking and attack (the choose-player menu of the base) and J19 the battle log: a PvP battle is recorded
// and its replay registered at the end; a revenge attacks the attacker back. On a logged-in game at the base.
using System;
using System.Linq;
using Core;
using Core.Enums;
using GameSparks.Core;
using Host;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	[Collection("Unity stand-in")]
	public class PvpTests : IDisposable
	{
		const int BattleFrames = 30 * 60;

		readonly JobSession session = new JobSession();

		public PvpTests()
		{
			PvpBattle.ServeVictim();
		}

		public void Dispose()
		{
			session.Dispose();
		}

		/// <summary>
		/// The battle menu's Multiplayer button opens the choose-player menu; its Attack button attacks the locked player.
		/// </summary>
		void ChooseAndAttack()
		{
			GUIBuildChoosePlayerMenu choose = Singleton<GUIBuild>.instance.ChoosePlayer;
			GUIBuild.ExitScene.exitType = GUIBuild.ExitScene.ExitType.PvP;
			choose.ResetLastRequestForMatchmakingList();
			choose.PreShow();
			session.Frames();
			choose.OnAttackClicked();
		}

		[Fact]
		public void TheChosenPlayerIsLockedCheckedAndAttackedOnHisOwnBase()
		{
			ChooseAndAttack();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, BattleFrames), "no battle, state " + GameStart.CurrentState);

			GSData locked = session.Sent("LockUserForMatchmaking").Attributes;
			Assert.Equal(new[] { "v1", "v2" }, locked.GetStringList("uidsToCheck"));
			Assert.True(locked.GetBoolean("isFree").Value);
			Assert.Equal("v1", session.Sent("CheckIfCanBeAttacked").Attributes.GetString("userId"));
			GSData found = session.Sent("FindPVPUserById").Attributes;
			Assert.Equal("v1", found.GetString("userId"));
			Assert.Equal("v1", found.GetGSData("matchmakingData").GetGSData("json").GetString("UserId"));
			GSData init = session.Sent("InitBattle").Attributes;
			Assert.Equal("PvP", init.GetString("enemyMode"));
			Assert.Equal("v1", init.GetString("enemyOrCampaignId"));
			Assert.False(init.GetBoolean("isRevenge").Value);

			GameplayManager battle = GameplayManager.instance;
			Assert.Equal(EnemyMode.PvP, battle.GameSetup.enemyMode);
			Assert.Equal("v1", battle.DefendSettings.GetUser().UserId);
			Assert.Equal(User.LocalUser.UserId, battle.AttackSettings.GetUser().UserId);
		}

		[Fact]
		public void APlayerWhoCannotBeAttackedIsRefusedAndTheBaseStays()
		{
			GSServerStandIn.SetAnswer("CheckIfCanBeAttacked", "{\"scriptData\":{\"canBeAttacked\":false}}");
			ChooseAndAttack();
			session.Frames(30);

			Assert.NotNull(session.Sent("CheckIfCanBeAttacked"));
			Assert.Null(session.Sent("FindPVPUserById"));
			Assert.Null(session.Sent("InitBattle"));
			Assert.True(GameStart.IsAtBaseView);
		}

		[Fact]
		public void APvPBattleIsRecordedAndItsReplayRegisteredWhenItsEndIsAccepted()
		{
			ChooseAndAttack();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, BattleFrames), "no battle, state " + GameStart.CurrentState);
			Assert.NotNull(GameplayManager.instance.Recorder);

			GameplayManager.instance.FinishGame();
			session.Frames(10);

			string battleId = session.Sent("EndBattle").Attributes.GetString("battleId");
			GSData saved = session.Sent("SaveReplay").Attributes;
			Assert.Equal(battleId, saved.GetString("battleId"));
			Assert.Equal(battleId + ".rep", saved.GetString("replayFileName"));
			Assert.True(saved.GetInt("replaySizeInBytes") > 0);
		}

		[Fact]
		public void AReplayIsNotRegisteredWhenTheServerRefusesTheBattlesEnd()
		{
			GSServerStandIn.SetAnswer("EndBattle", "{\"error\":{\"error\":\"WrongBattle\"}}");
			ChooseAndAttack();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, BattleFrames), "no battle, state " + GameStart.CurrentState);

			GameplayManager.instance.FinishGame();
			session.Frames(10);

			Assert.NotNull(session.Sent("EndBattle"));
			Assert.Null(GameplayManager.instance.Recorder);
			Assert.Null(session.Sent("SaveReplay"));
		}

		[Fact]
		public void ARevengeFromTheBattleLogAttacksTheAttackerBack()
		{
			GUIBuildBattleLogPanel panel = session.Add<GUIBuildBattleLogPanel>();
			panel.Initialize(new DBReplayData { battleId = "b1", attackerId = "v1", attackerName = "Vic", defenderId = User.LocalUser.UserId });
			panel.OnRevengeClick();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, BattleFrames), "no battle, state " + GameStart.CurrentState);

			GSData init = session.Sent("InitBattle").Attributes;
			Assert.Equal("v1", init.GetString("enemyOrCampaignId"));
			Assert.True(init.GetBoolean("isRevenge").Value);
			Assert.True(GameplayManager.instance.GameSetup.isRevenge);
		}
	}
}
