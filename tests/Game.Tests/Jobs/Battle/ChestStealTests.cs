// Steal a chest after a PvP win: the player who wins with three crowns taps a chest of the victim's base twice
// (chosen, then taken), the steal is posted to the server and its answer hands the chest to the player, in a slot
// past the free chest's; a battle won with fewer crowns offers no chest and returns to the base. On a logged-in game
// at the base.
using System;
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
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Dispose();
		}

		[Fact]
		public void TheWinnerTapsTheVictimsChestAndGetsIt()
		{
			PvpBattle.GoAndFight(session);
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleFinished, PvpBattle.BattleFrames), "battle not over");
			Assert.Equal(3, GameplayManager.CalcStarsForDestructionProgress(GameplayManager.instance.FinalDestructionProgress));
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, PvpBattle.BattleFrames), "base not reached, state " + GameStart.CurrentState);

			GSData steal = session.Sent("PostBattleStealChest").Attributes;
			Assert.Equal(0, steal.GetInt("chestId"));
			Assert.Equal("WoodenChest", steal.GetGSData("chest").GetGSData("json").GetString("chestCodeName"));
			// The player had no chest: it goes into the first slot past the free chest's, which stays free for it.
			Assert.Null(User.LocalUser.Chests[0]);
			Assert.Equal("WoodenChest", User.LocalUser.Chests[1].chestCodeName);
		}

		[Fact]
		public void ABattleLostOffersNoChestAndReturnsToTheBase()
		{
			PvpBattle.Attack(session);
			GameplayManager.instance.FinishGame();
			GUIGameplayVictoryPvp panel = GUIGameplay.instance.victoryPanel.pvpPanel;
			Assert.True(session.Start.RunUntil(() => panel.IsVisible, PvpBattle.BattleFrames), "no victory panel");

			Assert.True(panel.returnButton.activeSelf);
			Assert.False(UserChestGameplayManager.instance.EnabledChestClick);
			panel.OnReturnClick();
			Assert.True(session.Start.RunUntil(() => GameStart.IsAtBaseView, PvpBattle.BattleFrames), "base not reached, state " + GameStart.CurrentState);
			Assert.Null(session.Sent("PostBattleStealChest"));
			Assert.Null(User.LocalUser.Chests[0]);
		}
	}
}
