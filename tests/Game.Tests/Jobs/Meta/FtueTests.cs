// First-time hints: the init data turns the hints on (FTUEEventsManager takes them at login). A player who has
// finished the tutorial and is at campaign stage 3 gets the first level-up hint when the base's loading ends: its
// milestone and its end are saved on the server ("SetFTUEData"), once, and the next start has it done. A hint left at
// its milestone is finished at the next login; one whose conditions do not hold, or that is turned off, does not run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Enums;
using Game.Tests.Jobs.Account;
using GameSparks.Core;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	[Collection("Unity stand-in")]
	public class FtueTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		/// <summary>
		/// The new player the server registers, past the tutorial, at the campaign stage, with the hints' saved stages.
		/// </summary>
		static void PlayerAt(int campaignStage, string ftueEvents = "{}")
		{
			JObject answer = JObject.Parse(BaseViewGame.PlayerPastTheTutorial);
			JObject user = (JObject)answer["scriptData"]["userData"];
			user["CampaignStage"] = campaignStage;
			user["FTUEEvents"] = JObject.Parse(ftueEvents);
			GSServerStandIn.SetAnswer("AddUser", answer.ToString());
		}

		static List<FTUEEventStageType> SavedStages(FTUEEventType type)
		{
			return BaseViewGame.Sent("SetFTUEData").Where(r => r.GetString("type") == type.ToString())
				.Select(r => (FTUEEventStageType)Enum.Parse(typeof(FTUEEventStageType), r.GetGSData("data").GetGSData("json").GetString("eventStageType")))
				.ToList();
		}

		[Fact]
		public void TheFirstLevelUpHintRunsOnceAtTheBaseAndItsStagesAreSaved()
		{
			PlayerAt(3);
			game.ToBase();
			game.Frames(10);

			Assert.Equal(new[] { FTUEEventStageType.MilestoneAchieved, FTUEEventStageType.Finished }, SavedStages(FTUEEventType.FirstLevelUp));
			Assert.True(FTUEEventsManager.instance.GetDoneStatus(FTUEEventType.FirstLevelUp));

			FTUEEventFirstLevelUp.TryTrigger();
			game.Frames(5);
			Assert.Equal(2, SavedStages(FTUEEventType.FirstLevelUp).Count);

			// The next start has the hint done: it is neither shown nor saved again.
			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			Assert.True(again.RunUntil(() => GameStart.IsAtBaseView, BaseViewGame.FrameLimit), "base view not reached on the next start");
			game.Frames(10);
			Assert.Equal(FTUEEventStageType.Finished, User.LocalUser.FTUEEvents[FTUEEventType.FirstLevelUp].eventStageType);
			Assert.True(FTUEEventsManager.instance.GetDoneStatus(FTUEEventType.FirstLevelUp));
			Assert.Empty(SavedStages(FTUEEventType.FirstLevelUp));
		}

		[Fact]
		public void AHintLeftAtItsMilestoneIsFinishedAtTheNextLogin()
		{
			PlayerAt(3, "{\"FirstLevelUp\": {\"eventStageType\": \"MilestoneAchieved\"}}");
			game.ToBase();
			game.Frames(10);

			Assert.Equal(new[] { FTUEEventStageType.Finished }, SavedStages(FTUEEventType.FirstLevelUp));
			Assert.True(FTUEEventsManager.instance.GetDoneStatus(FTUEEventType.FirstLevelUp));
		}

		[Fact]
		public void AHintDoesNotRunBeforeItsConditionsHoldNorWhenTurnedOff()
		{
			PlayerAt(2, "{\"GuardianHatch\": {\"eventStageType\": \"Finished\"}}");
			game.ToBase();
			game.Frames(10);
			Assert.Empty(SavedStages(FTUEEventType.FirstLevelUp));
			Assert.Equal(FTUEEventStageType.NotStarted, FTUEEventsManager.instance.GetEventStage(FTUEEventType.FirstLevelUp));
			Assert.True(FTUEEventsManager.instance.CanTriggerEvents);

			User.LocalUser.CampaignStage = 3;
			FTUEEventsManager.instance.Events.First(e => e.Type == FTUEEventType.FirstLevelUp).InitData.isEnabled = false;
			FTUEEventFirstLevelUp.TryTrigger();
			game.Frames(5);
			Assert.Empty(SavedStages(FTUEEventType.FirstLevelUp));
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
