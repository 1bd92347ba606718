// J18 steal a chest after a PvP win: the won battle's victory panel offers the victim's chests and the steal posts the
// chest to the server, whose answer hands it to the player.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Core;
using DranoVia.Framework.MenuUI;
using GameSparks.Core;
using Host;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	[Collection("Unity stand-in")]
	public class ChestStealTests : IDisposable
	{
		const string Chest = "{\"chestCodeName\":\"WoodenChest\",\"gold\":20,\"exp\":5,\"gems\":0,\"chestRarity\":0,\"openTime\":60,\"createDate\":\"2026-01-01T00:00:00.000Z\"}";

		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Dispose();
		}

		[Fact]
		public void TheWinnerStealsTheVictimsChestAndGetsIt()
		{
			PvpBattle.ServeVictim();
			// The victim of PvpBattle with a chest in its first slot.
			string victim = File.ReadAllText(Path.Combine(GSServerStandIn.AnswersFolder, "AddUser.json"))
				.Replace("\"userData\"", "\"user\"").Replace("\"$userId\"", "\"v1\"").Replace("\"$displayName\"", "\"Vic\"")
				.Replace("\"$now\"", "\"2026-01-01T00:00:00.000Z\"");
			victim = Regex.Replace(victim, "\"Chests\": \\[\\s*null,", "\"Chests\": [" + Chest + ",");
			GSServerStandIn.SetAnswer("FindPVPUserById", victim);
			GSServerStandIn.SetAnswer("EndBattle", "{\"scriptData\":{\"PvpBattleScore\":{\"stars\":3,\"trophies\":10,\"finalTrophies\":10,\"finalStarsForChest\":1}}}");
			GSServerStandIn.SetAnswer("PostBattleStealChest", "{\"scriptData\":{\"UserAddChest\":{\"chests\":[" + Chest + "],\"chestsIds\":[0]}}}");
			GUIBuild.ExitScene.exitType = GUIBuild.ExitScene.ExitType.PvP;
			GUIBuild.ExitScene.mmData = new MatchmakingData { UserId = "v1", Name = "Vic", ChestCount = 1 };
			GUIBuild.ExitScene.Exit();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, 30 * 60), "no battle, state " + GameStart.CurrentState);
			UserChestGameplayManager chests = UserChestGameplayManager.instance;
			Assert.True(session.Start.RunUntil(() => chests.CurrentBaseView != null, 30 * 5), "no chest base");
			Assert.Single(chests.CurrentBaseView.Chests);

			// GUIGameplay.Start registers the victory panel for the battle's score, but on the host it stops before (no
			// PortalController yet when it runs); registered here as it does.
			GUIGameplay.instance.victoryPanel.ManagerEvent(true);
			GameplayManager.instance.FinishGame();
			GUIGameplayVictoryPvp panel = GUIGameplay.instance.victoryPanel.pvpPanel;
			Assert.True(session.Start.RunUntil(() => panel.TimeLeftText != null, 30 * 10), "no chest to steal offered");
			chests.StealSelectedChest();
			Assert.True(session.Start.RunUntil(() => session.Sent("PostBattleStealChest") != null, 30 * 5), "no steal sent");
			session.Frames();

			GSData steal = session.Sent("PostBattleStealChest").Attributes;
			Assert.Equal(0, steal.GetInt("chestId"));
			Assert.Equal("WoodenChest", steal.GetGSData("chest").GetGSData("json").GetString("chestCodeName"));
			Assert.Equal("WoodenChest", User.LocalUser.Chests[0].chestCodeName);
		}
	}
}
