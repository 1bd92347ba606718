// The choose-player menu's Next: the server locks the next opponent of the matchmaking list for the lock's price in
// gold, and Attack goes to the opponent locked. On a logged-in game at the base, past the campaign's missions that
// open Multiplayer.
using System;
using Core;
using GameSparks.Core;
using Host;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	[Collection("Unity stand-in")]
	public class PvpMatchmakingTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Dispose();
		}

		[Fact]
		public void NextLocksAnotherOpponentForItsPriceAndAttackGoesToHim()
		{
			User.LocalUser.CampaignStage = Core.InitData.InitDataManager.instance.GameSettings.campaignIdFinishedForPVP + 1;
			GUIBuild.instance.MainMenu.WarButtonOnClick();
			GUIBuildBattleMenu menu = (GUIBuildBattleMenu)GUIBuild.instance.MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.BattleMenu];
			menu.multiplayerInfo.OnFightIndCampaignButtonClick();
			session.Frames(10);
			GUIBuildChoosePlayerMenu choose = GUIBuild.instance.ChoosePlayer;
			Assert.Equal("Bot", choose.playerInfo.Name);
			int gold = User.LocalUser.Gold;

			choose.OnNextButtonClick();
			session.Frames();

			GSData sent = session.Sent("LockUserForMatchmaking").Attributes;
			Assert.False(sent.GetBoolean("isFree").Value);
			Assert.DoesNotContain(PvpBattle.Opponent, sent.GetStringList("uidsToCheck"));
			Assert.Equal("Grim", choose.playerInfo.Name);
			Assert.Equal(gold - User.LocalUser.GetMatchmakingLockPrice(), User.LocalUser.Gold);

			choose.OnAttackClicked();
			Assert.True(session.Start.RunUntil(() => GameStart.IsBattleRunning, PvpBattle.BattleFrames), "no battle, state " + GameStart.CurrentState);
			Assert.Equal("Grim", GameplayManager.instance.DefendSettings.GetUser().Name);
		}
	}
}
