// PvP matchmaking and attack: the battle menu's Multiplayer button (open once the campaign's missions for it are
// won) opens the choose-player menu, whose opponent the server finds and locks; Attack checks the opponent, loads it
// and attacks its base. A PvP battle is recorded and its replay registered at its end. The menu's crown chest shows
// the arena's star chest. On a logged-in game at the
// base.
using System;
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
		/// <summary>
		/// xUnit builds a new class instance for each test, so each test gets its own JobSession.
		/// </summary>
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Dispose();
		}

		[Fact]
		public void FromTheBattleMenuAnOpponentIsFoundLockedAndAttackedOnHisBase()
		{
			// GoAndFight unlocks Multiplayer through the campaign stage and runs until HostPlayer
			// has the battle running, so every request below has already gone out.
			PvpBattle.GoAndFight(session);

			Assert.Equal(PvpBattle.Opponent, session.Sent("LockUserForMatchmaking").Attributes.GetStringList("uidsToCheck")[0]);
			Assert.Equal(PvpBattle.Opponent, session.Sent("CheckIfCanBeAttacked").Attributes.GetString("userId"));
			GSData found = session.Sent("FindPVPUserById").Attributes;
			Assert.Equal(PvpBattle.Opponent, found.GetString("userId"));
			// The opponent's id is sent twice, as the userId and inside the matchmaking data's
			// json.
			Assert.Equal(PvpBattle.Opponent, found.GetGSData("matchmakingData").GetGSData("json").GetString("UserId"));
			GSData init = session.Sent("InitBattle").Attributes;
			Assert.Equal("PvP", init.GetString("enemyMode"));
			Assert.Equal(PvpBattle.Opponent, init.GetString("enemyOrCampaignId"));
			Assert.False(init.GetBoolean("isRevenge").Value);

			// The battle's defending side is the opponent and its attacking side the local player.
			GameplayManager battle = GameplayManager.instance;
			Assert.Equal(EnemyMode.PvP, battle.GameSetup.enemyMode);
			Assert.Equal(PvpBattle.Opponent, battle.DefendSettings.GetUser().UserId);
			Assert.Equal(User.LocalUser.UserId, battle.AttackSettings.GetUser().UserId);
		}

		[Fact]
		public void MultiplayerCannotBePressedBeforeTheCampaignOpensIt()
		{
			GUIBuild.instance.MainMenu.WarButtonOnClick();
			// The menu is looked up by the int value of its view model type.
			GUIBuildBattleMenu menu = (GUIBuildBattleMenu)GUIBuild.instance.MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.BattleMenu];

			Assert.True(menu.IsVisible);
			// At the session's starting campaign stage the button stays off; Show is called again
			// after the stage is raised, so the button then turns on.
			Assert.False(menu.multiplayerInfo.multiplayerButton.interactable);
			User.LocalUser.CampaignStage = Core.InitData.InitDataManager.instance.GameSettings.campaignIdFinishedForPVP + 1;
			menu.Show();
			Assert.True(menu.multiplayerInfo.multiplayerButton.interactable);
		}

		[Fact]
		public void TheBattleMenusCrownChestPreviewsTheArenasStarChest()
		{
			GUIBuild.instance.MainMenu.WarButtonOnClick();
			GUIBuildBattleMenu menu = (GUIBuildBattleMenu)GUIBuild.instance.MainMenuController.MenuViewModels[(int)GUIBuildViewModelType.BattleMenu];
			menu.multiplayerInfo.OnCrownChestClick();

			// It shows once the start's splash is over.
			GUIBuildChestPreviewPopup preview = GUIBuild.instance.chestPreviewPopup;
			Assert.True(session.Start.RunUntil(() => preview.IsVisible, 30 * 10), "no chest preview");
			// The preview's gold range is checked against the current arena's star points chest.
			Assert.Equal("Arena1_Star", User.LocalUser.GetCurrentArena().starPointsChestCodeName);
			Assert.Equal("40-80", preview.GoldRange);
		}

		[Fact]
		public void APlayerWhoCannotBeAttackedIsRefusedAndTheBaseStays()
		{
			GSServerStandIn.SetAnswer("CheckIfCanBeAttacked", "{\"scriptData\":{\"canBeAttacked\":false}}");
			User.LocalUser.CampaignStage = Core.InitData.InitDataManager.instance.GameSettings.campaignIdFinishedForPVP + 1;
			HostPlayer.Pvp = true;
			Assert.True(session.Start.RunUntil(() => session.Sent("CheckIfCanBeAttacked") != null, PvpBattle.BattleFrames), "no attack");
			// Thirty more frames after the check give any later request time to show before the
			// asserts below.
			session.Frames(30);

			Assert.Null(session.Sent("FindPVPUserById"));
			Assert.Null(session.Sent("InitBattle"));
			Assert.True(GameStart.IsAtBaseView);
		}

		[Fact]
		public void APvPBattleIsRecordedAndItsReplayRegisteredWhenItsEndIsAccepted()
		{
			// Attack reaches a running battle with nobody playing; the recorder already exists
			// then.
			PvpBattle.Attack(session);
			Assert.NotNull(GameplayManager.instance.Recorder);

			GameplayManager.instance.FinishGame();
			// Ten frames let EndBattle's answer come back and SaveReplay go out.
			session.Frames(10);

			string battleId = session.Sent("EndBattle").Attributes.GetString("battleId");
			GSData saved = session.Sent("SaveReplay").Attributes;
			Assert.Equal(battleId, saved.GetString("battleId"));
			// The replay is named after the battle id with a .rep ending, and its size must be
			// above zero.
			Assert.Equal(battleId + ".rep", saved.GetString("replayFileName"));
			Assert.True(saved.GetInt("replaySizeInBytes") > 0);
		}

		[Fact]
		public void AReplayIsNotRegisteredWhenTheServerRefusesTheBattlesEnd()
		{
			// EndBattle gets an error answer, so the battle's end is refused.
			GSServerStandIn.SetAnswer("EndBattle", "{\"error\":{\"error\":\"WrongBattle\"}}");
			PvpBattle.Attack(session);

			GameplayManager.instance.FinishGame();
			session.Frames(10);

			Assert.NotNull(session.Sent("EndBattle"));
			// After the refused end the recorder is null and no SaveReplay is sent.
			Assert.Null(GameplayManager.instance.Recorder);
			Assert.Null(session.Sent("SaveReplay"));
		}
	}
}
