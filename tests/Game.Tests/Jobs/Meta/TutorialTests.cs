// J39 Tutorial flow: TutorialManager loads the default script's data (TutorialScriptDefault.BuildData, as the server
// keeps it; InitializingState loads it the same way once downloaded) and runs a new player's stages: for a stage
// marked required the server gets the next stage ("SetTutorialStage") before the stage runs, for the others after it;
// a stage the flow does not hold ends the tutorial. Skipping is refused on production builds.
using System;
using Assets.Scripts.Utilities.Tutorial2;
using Core.Enums;
using Game.Tests.Jobs.Account;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	[Collection("Unity stand-in")]
	public class TutorialTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		TutorialManager LoadDefaultTutorial(TutorialStageType userStage)
		{
			game.ToBase();
			TutorialManager tutorial = TutorialManager.instance;
			tutorial.LoadFrom(new TutorialScriptDefault().BuildData(VersionManager.VersionInfo.buildVersion));
			User.LocalUser.TutorialFinished = false;
			User.LocalUser.TutorialStage = userStage;
			return tutorial;
		}

		[Fact]
		public void ANewPlayersTutorialSavesTheFirstStagesAndGoesOnToTheFirstBattle()
		{
			TutorialManager tutorial = LoadDefaultTutorial(TutorialStageType.Start);
			Assert.Equal(35, tutorial.TutorialStagesCount);
			Assert.False(tutorial.SkipTutorial());

			tutorial.Run();
			Assert.True(game.RunUntil(() => User.LocalUser.TutorialStage == TutorialStageType.FirstBattle, 100), "the first battle's stage was not saved");
			game.Frames(5);

			// Start is required: the server had FirstBattle before Start's step ran; FirstBattle itself runs first.
			Assert.Equal((int)TutorialStageType.FirstBattle, Assert.Single(BaseViewGame.Sent("SetTutorialStage")).GetInt("stage"));
			Assert.False(User.LocalUser.TutorialFinished);
		}

		[Fact]
		public void AStageOutsideTheFlowFinishesTheTutorial()
		{
			TutorialManager tutorial = LoadDefaultTutorial(TutorialStageType.FreeChest);
			bool done = false;
			tutorial.onTutorialDone += () => done = true;

			tutorial.Run();
			game.Frames(5);

			Assert.Equal((int)TutorialStageType.Finish, Assert.Single(BaseViewGame.Sent("SetTutorialStage")).GetInt("stage"));
			Assert.True(User.LocalUser.TutorialFinished);
			Assert.True(done);
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
