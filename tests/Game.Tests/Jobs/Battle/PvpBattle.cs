// A PvP attack for the battle tests, on the server stand-in's first opponent (the first of FindPVPUserById.json's players): as the
// player goes there from the base (HostPlayer: War, Multiplayer, Attack, then the player's cards and the chest or
// Return), or started straight from the base's exit to PvP for the tests that drive the battle themselves.
using Host;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	static class PvpBattle
	{
		public const string Opponent = "b07000000000000000000001";
		public const int BattleFrames = 30 * 60 * 3;

		/// <summary>
		/// The player has won the campaign's missions that open Multiplayer, then goes to an opponent from the base and
		/// fights; runs until the battle has started.
		/// </summary>
		public static void GoAndFight(JobSession session)
		{
			User.LocalUser.CampaignStage = Core.InitData.InitDataManager.instance.GameSettings.campaignIdFinishedForPVP + 1;
			HostPlayer.Pvp = true;
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, BattleFrames), "no battle, state " + GameStart.CurrentState);
		}

		/// <summary>
		/// Attacks the opponent from the base's exit to PvP, with nobody playing; runs until the battle has started.
		/// </summary>
		public static void Attack(JobSession session)
		{
			GUIBuild.ExitScene.exitType = GUIBuild.ExitScene.ExitType.PvP;
			GUIBuild.ExitScene.mmData = new MatchmakingData { UserId = Opponent, Name = "Bot", ChestCount = 1 };
			GUIBuild.ExitScene.Exit();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, BattleFrames), "no battle, state " + GameStart.CurrentState);
		}
	}
}
