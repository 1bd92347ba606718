// The server side of a PvP attack for the battle tests: the matchmaking answers and the victim "v1" (a player with the
// new player's document), and the attack as the base's exit to PvP starts it once a player is locked.
using System.IO;
using GameSparks.Core;
using Host;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	static class PvpBattle
	{
		public static void ServeVictim()
		{
			string victim = File.ReadAllText(Path.Combine(GSServerStandIn.AnswersFolder, "AddUser.json"))
				.Replace("\"userData\"", "\"user\"").Replace("\"$userId\"", "\"v1\"").Replace("\"$displayName\"", "\"Vic\"")
				.Replace("\"$now\"", "\"2026-01-01T00:00:00.000Z\"");
			GSServerStandIn.SetAnswer("FindUserMatchmakingList", "{\"scriptData\":{\"matchmakingList\":[{\"UserId\":\"v1\"},{\"UserId\":\"v2\"}]}}");
			GSServerStandIn.SetAnswer("LockUserForMatchmaking", "{\"scriptData\":{\"matchmakingData\":{\"UserId\":\"v1\",\"Name\":\"Vic\",\"ChestCount\":2}}}");
			GSServerStandIn.SetAnswer("FindPVPUserById", victim);
		}

		/// <summary>
		/// Attacks the victim and runs until the battle has started.
		/// </summary>
		public static void Attack(JobSession session)
		{
			ServeVictim();
			GUIBuild.ExitScene.exitType = GUIBuild.ExitScene.ExitType.PvP;
			GUIBuild.ExitScene.mmData = new MatchmakingData { UserId = "v1", Name = "Vic", ChestCount = 2 };
			GUIBuild.ExitScene.Exit();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, 30 * 60), "no battle, state " + GameStart.CurrentState);
		}
	}
}
