// Tutorial flow: a player registered at the tutorial's first stage downloads the tutorial's data (its flow and
// stages as TutorialScriptDefault declares them) and runs it from the start: Start is required, so the server gets the
// next stage ("SetTutorialStage") before it runs; the first battle sets itself up on the campaign's first mission, the
// tutor's welcome waits for the player's tap, and the player fights the battle as the tutor shows it, wins, claims the
// chest and opens it. A player back at the nickname stage (the server keeps the stage saved
// last) names himself, taps the guardian's egg and goes on to the second battle's setup; one back at that setup wins
// the second battle, gets and opens the free chest and levels up; one back at the evolve card stage evolves the card,
// swaps it into the deck in the deck builder, wins the third battle (fought again when lost) and opens its chest. A
// player back at the guardian's hatch (past the third battle) names the hatched guardian, carries a sheep to it,
// claims the gifted tower's card; one back at the tower's placing places it from the storage where the tutor shows,
// chooses a hero, has the main menu again, attacks the tutorial's bot from the multiplayer menu, wins and opens the
// achievements. A stage the flow does not hold ends the tutorial, and the next run
// of a player whose tutorial ended goes straight to the base.
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using Core.Enums;
using Core.InitData;
using Game.Tests.Jobs.Account;
using GameSparks.Core;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	[Collection("Unity stand-in")]
	public class TutorialTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		/// <summary>
		/// The player the server registers, at the tutorial's stage and not past it, with what else he has by then.
		/// </summary>
		static void NewPlayerAt(TutorialStageType stage, Action<JToken> user = null)
		{
			JObject answer = JObject.Parse(File.ReadAllText(Path.Combine(GSServerStandIn.AnswersFolder, "AddUser.json")));
			JToken userData = answer["scriptData"]["userData"];
			userData["TutorialFinished"] = false;
			userData["TutorialStage"] = (int)stage;
			user?.Invoke(userData);
			GSServerStandIn.SetAnswer("AddUser", answer.ToString());
		}

		/// <summary>
		/// A player past the third battle: level 2, named, the campaign's third mission won (versus mode open), the
		/// guardian hatched by that battle (stage 2).
		/// </summary>
		static void PastTheThirdBattle(JToken user)
		{
			user["IsUserNameSet"] = true;
			user["Level"] = 2;
			user["CampaignStage"] = 3;
			user["Dragons"]["Red"]["codeName"] = "DragonRed_2";
			user["Dragons"]["Red"]["level"] = 3;
			user["Dragons"]["Red"]["stage"] = 2;
		}

		[Fact]
		public void ANewPlayersTutorialStartsWithTheFirstBattleAndThePlayerTapsThroughTheWelcome()
		{
			NewPlayerAt(TutorialStageType.Start);
			game.Launch();
			Assert.True(game.RunUntil(() => TutorialDecorator.IsReady && TutorialDecorator.instance.Tutor3D != null && TutorialDecorator.instance.Tutor3D.IsDialogVisible), "the tutor did not speak");

			TutorialManager tutorial = TutorialManager.instance;
			Assert.Equal(35, tutorial.TutorialStagesCount);
			Assert.Equal(TutorialStageType.FirstBattle, tutorial.CurrentTutorialStage.stageType);
			Assert.Equal((int)TutorialStageType.FirstBattle, Assert.Single(BaseViewGame.Sent("SetTutorialStage")).GetInt("stage"));
			Assert.Equal(InitDataManager.instance.CampaignSettings[0].levelCodeName, GameplayManager.instance.PlayerDefender.PlayerName);
			Assert.True(tutorial.IsInFirstTutorialBattle);
			Assert.Equal("TUTORIAL_V3_INTRO", TutorialDecorator.instance.Tutor3D.dialogProText.text);

			Assert.True(game.RunUntil(() => !TutorialDecorator.instance.Tutor3D.IsDialogVisible, 300), "the welcome was not tapped through");
			Assert.True(game.Start.Player.Tutorial.Taps > 0);
			Assert.False(GameManager.isGameplayPaused);
			Assert.False(User.LocalUser.TutorialFinished);

			// The player targets the goblin, uses the hero's skill, summons goblins and strikes the barracks with
			// lightning as the tutor asks, wins, claims the chest and opens it.
			Assert.True(game.RunUntil(() => User.LocalUser.TutorialStage == TutorialStageType.NicknameSetup, BaseViewGame.FrameLimit * 2), "the first battle's stages did not end");
			Assert.Equal(new[] { (int)TutorialStageType.FirstBattle, (int)TutorialStageType.FirstVictoryScreen, (int)TutorialStageType.FirstChestOpening, (int)TutorialStageType.NicknameSetup },
				BaseViewGame.Sent("SetTutorialStage").ConvertAll(r => (int)r.GetInt("stage")));
			Assert.Single(BaseViewGame.Sent("EndBattle"));
			Assert.True(User.LocalUser.Cards["Goblin"].Experience > 0, "the chest's goblin card was not given");
		}

		[Fact]
		public void WhenTheFirstBattlesBaseFailsToDownloadTheSpinnerDoesNotBlockThePlayer()
		{
			// The server names a campaign version whose file is not there.
			GSServerStandIn.SetAnswer("GetAllVersionsOfDataFromDB", "{\"scriptData\": {\"initDataVersion\": 1, \"campaignDefendSettingsVersion\": 99, \"tutorialDataVersion\": \"1.0\"}}");
			NewPlayerAt(TutorialStageType.Start);
			game.Launch();
			Assert.True(game.RunUntil(() => LoadingThrobber.instance != null && LoadingThrobber.instance.IsInteractionBlocked), "the first battle's setup did not wait");

			Assert.True(game.RunUntil(() => !LoadingThrobber.instance.IsInteractionBlocked, 30 * 10), "the spinner blocks the player");
		}

		[Fact]
		public void APlayerBackAtTheNicknameStageNamesHimselfAndPetsTheGuardianUpToTheSecondBattle()
		{
			NewPlayerAt(TutorialStageType.NicknameSetup);
			game.Launch();

			Assert.True(game.RunUntil(() => User.LocalUser != null && User.LocalUser.TutorialStage == TutorialStageType.SetupSecondBattle), "the tutorial did not reach the second battle's setup");

			Assert.True(User.LocalUser.IsUserNameSet);
			Assert.Equal(User.LocalUser.Name, BaseViewGame.Sent("UpdateUserName")[0].GetString("username"));
			Assert.NotEmpty(BaseViewGame.Sent("FeedDragon"));
			Assert.Equal(new[] { (int)TutorialStageType.GuardianPet, (int)TutorialStageType.GuardianPetExplain, (int)TutorialStageType.SetupSecondBattle },
				BaseViewGame.Sent("SetTutorialStage").ConvertAll(r => (int)r.GetInt("stage")));
			Assert.True(GameStart.IsAtBaseView);
		}

		[Fact]
		public void APlayerBackAtTheSecondBattlesSetupWinsItOpensTheFreeChestAndLevelsUp()
		{
			NewPlayerAt(TutorialStageType.SetupSecondBattle);
			game.Launch();

			// War, the campaign and the second mission's Attack as the tutor points at them; the battle won, its chest
			// claimed and opened; the free chest the server gives unlocked and sped up with gems; the level-up shown.
			Assert.True(game.RunUntil(() => User.LocalUser != null && User.LocalUser.TutorialStage == TutorialStageType.EvolveCard, BaseViewGame.FrameLimit * 3), "the tutorial did not reach the evolve card stage");
			Assert.Equal(InitDataManager.instance.CampaignSettings[1].levelCodeName, Assert.Single(BaseViewGame.Sent("InitBattle")).GetString("enemyOrCampaignId"));
			Assert.Single(BaseViewGame.Sent("StartChestUnlocking"));
			Assert.True(Assert.Single(BaseViewGame.Sent("OpenChest")).GetBoolean("forceOpenByGems"));
			Assert.Equal(2, User.LocalUser.Level);
			Assert.Equal(Enumerable.Range((int)TutorialStageType.SecondBattle, (int)TutorialStageType.EvolveCard - (int)TutorialStageType.SecondBattle + 1),
				BaseViewGame.Sent("SetTutorialStage").ConvertAll(r => (int)r.GetInt("stage")));
		}

		[Fact]
		public void APlayerBackAtTheEvolveCardStageEvolvesTheCardSwapsItIntoTheDeckAndWinsTheThirdBattle()
		{
			// The player has reached the second level and got the elf archer's card with the experience to evolve it.
			NewPlayerAt(TutorialStageType.EvolveCard, user =>
			{
				user["Level"] = 2;
				user["Cards"]["ElfArcher"] = new JObject { ["CodeName"] = "ElfArcher_cCard", ["Experience"] = 20 };
			});
			game.Launch();

			// The album's card, its evolve button and the window's; the deck's first card changed for it; back to the
			// main menu, then war, the campaign and the third mission, won and its chest opened.
			Assert.True(game.RunUntil(() => User.LocalUser != null && User.LocalUser.TutorialStage == TutorialStageType.GuardianHatch, BaseViewGame.FrameLimit * 3), "the tutorial did not reach the guardian's hatching");
			Assert.Equal(Enumerable.Range((int)TutorialStageType.EvolveCardExplain, (int)TutorialStageType.GuardianHatch - (int)TutorialStageType.EvolveCardExplain + 1),
				BaseViewGame.Sent("SetTutorialStage").ConvertAll(r => (int)r.GetInt("stage")));
			Assert.Equal("ElfArcher_cCard", Assert.Single(BaseViewGame.Sent("EvolveUserGameCard")).GetString("cardCodeName"));
			Assert.Equal("ElfArcher_nCard", User.LocalUser.Cards["ElfArcher"].CodeName);
			Assert.Equal("ElfArcher_nCard", User.LocalUser.AttackSettings[0].Deck[0]);
			Assert.Contains("ElfArcher_nCard", Assert.Single(BaseViewGame.Sent("UpdateSettingsBatch")).JSON);
			// A battle lost is set up and fought again until it is won.
			Assert.All(BaseViewGame.Sent("InitBattle"), r => Assert.Equal(InitDataManager.instance.CampaignSettings[2].levelCodeName, r.GetString("enemyOrCampaignId")));
			Assert.True(BaseViewGame.Sent("EndBattle").Last().GetGSData("endBattleData").GetGSData("json").GetFloat("winProgress") >= 0.5f, "the third battle was not won");
		}

		[Fact]
		public void APlayerBackAtTheGuardiansHatchNamesItFeedsItAndClaimsTheGiftedTower()
		{
			// A player past the third battle, his guardian unnamed and hungry.
			NewPlayerAt(TutorialStageType.GuardianHatch, PastTheThirdBattle);
			game.Launch();

			// The egg standing in for the guardian hatches and the player names it; the sheep the tutor shows is carried
			// to the hungry guardian; the gifted tower's card is claimed.
			Assert.True(game.RunUntil(() => User.LocalUser != null && User.LocalUser.TutorialStage == TutorialStageType.PlaceTower, BaseViewGame.FrameLimit * 2), "the tutorial did not reach the tower's placing");

			Assert.Equal(Enumerable.Range((int)TutorialStageType.GuardianFeed, (int)TutorialStageType.PlaceTower - (int)TutorialStageType.GuardianFeed + 1),
				BaseViewGame.Sent("SetTutorialStage").ConvertAll(r => (int)r.GetInt("stage")));
			Assert.False(string.IsNullOrEmpty(User.LocalUser.GetCurrentDragon().nickName));
			Assert.Single(BaseViewGame.Sent("RenameDragon"));
			Assert.Single(BaseViewGame.Sent("FeedDragon"));
		}

		[Fact]
		public void APlayerBackAtTheTowersPlacingPlacesItChoosesAHeroWinsAVersusBattleAndFinishesTheTutorialAtTheAchievements()
		{
			// A player past the third battle at the tower's placing, his guardian named, the gifted tower's card in the
			// storage.
			NewPlayerAt(TutorialStageType.PlaceTower, user =>
			{
				PastTheThirdBattle(user);
				user["Dragons"]["Red"]["nickName"] = "Ember";
			});
			game.Launch();

			// The tower placed from the storage where the tutor shows, which leaves the menus hidden; the hero in front
			// chosen; the main menu shown again, and war, multiplayer and the tutorial's bot attacked as the tutor points at them; the
			// battle won and an enemy's chest taken; back at the base, the achievements button.
			Assert.True(game.RunUntil(() => User.LocalUser != null && User.LocalUser.TutorialFinished, BaseViewGame.FrameLimit * 3), "the tutorial did not finish");
			Assert.True(game.RunUntil(() => GameStart.IsAtBaseView), "base view not reached");
			// The tower stands on the field the tutor chose, and the server gets it with the base's next settings.
			Vector3 field = MapGrid.instance.FieldCoordinatesToPos(new Vector2(3, 3));
			Assert.Contains(User.LocalUser.DefendSettings.Entities, e => e.CodeName == "UndeadTower_c" && e.Position2D == new Vector2(field.x, field.z));
			Assert.True(game.RunUntil(() => BaseViewGame.Sent("UpdateSettingsBatch").Count > 0), "the base's settings were not sent");
			Assert.Equal(User.LocalUser.DefendSettings.Entities.Select(e => e.CodeName),
				BaseViewGame.Sent("UpdateSettingsBatch")[0].GetGSData("settingsBatch").GetGSData("json").GetGSDataList("defendSettingsEntities").Select(e => e.GetString("CodeName")));
			Assert.Equal("HeroDruid_lCard", Assert.Single(BaseViewGame.Sent("AddUserStartHero")).GetString("heroCardCodeName"));
			Assert.True(User.LocalUser.Cards.ContainsKey("HeroDruid"), "the chosen hero's card was not given");
			Assert.NotEmpty(BaseViewGame.Sent("LockPvpBotForTutorial"));
			GSData battle = Assert.Single(BaseViewGame.Sent("InitBattle"));
			Assert.Equal("PvP", battle.GetString("enemyMode"));
			Assert.Equal("b07000000000000000000001", battle.GetString("enemyOrCampaignId"));
			Assert.Single(BaseViewGame.Sent("EndBattle"));
			Assert.Equal((int)GUIBuildViewModelType.AchievementMenu, GUIBuild.instance.MainMenuController.CurrentType);
			Assert.Equal(Enumerable.Range((int)TutorialStageType.HeroSelection, (int)TutorialStageType.Finish - (int)TutorialStageType.HeroSelection + 1),
				BaseViewGame.Sent("SetTutorialStage").ConvertAll(r => (int)r.GetInt("stage")));
		}

		[Fact]
		public void AStageOutsideTheFlowFinishesTheTutorialAndTheNextRunGoesStraightToTheBase()
		{
			NewPlayerAt(TutorialStageType.FreeChest);
			bool done = false;
			game.Launch();
			Assert.True(game.RunUntil(() => TutorialManager.instance != null));
			TutorialManager.instance.onTutorialDone += () => done = true;

			Assert.True(game.RunUntil(() => GameStart.IsAtBaseView), "base view not reached");
			game.Frames(5);

			Assert.Equal((int)TutorialStageType.Finish, Assert.Single(BaseViewGame.Sent("SetTutorialStage")).GetInt("stage"));
			Assert.True(User.LocalUser.TutorialFinished);
			Assert.True(done);

			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			Assert.True(again.RunUntil(() => GameStart.IsAtBaseView, BaseViewGame.FrameLimit), "base view not reached on the next run");
			Assert.True(User.LocalUser.TutorialFinished);
			Assert.Null(TutorialManager.instance.CurrentTutorialStage);
			Assert.Empty(BaseViewGame.Sent("SetTutorialStage"));
		}

		public void Dispose()
		{
			game.Dispose();
			// A tutorial left part-way keeps the battle's input it blocked blocked (BaseViewGame frees the GUI's); the next
			// start is a new program.
			GUIGameplayHUDSkill.isDraggingBlocked = false;
			GUIGameplayHUDSkills.isUsingSkillsBlocked = false;
		}
	}
}
