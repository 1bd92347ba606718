// J40 First-time hints: with the event turned on in its init data (as FTUEEventsManager holds it), FTUEEventFirstLevelUp
// .TryTrigger runs it once its conditions hold, and only once; its milestone and its end are saved on the server
// ("SetFTUEData").
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Game.Tests.Jobs.Account;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	[Collection("Unity stand-in")]
	public class FtueTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		void WithFirstLevelUpEvent(bool enabled = true)
		{
			game.ToBase();
			// The init data lists the event, turned off; its settings, as the manager took them at login, turn it on.
			FTUEEventsManager.instance.Events.First(e => e.Type == FTUEEventType.FirstLevelUp).InitData.isEnabled = enabled;
			GSServerStandIn.Requests.Clear();
		}

		static FTUEEventStageType SavedStage(GSData request)
		{
			return (FTUEEventStageType)Enum.Parse(typeof(FTUEEventStageType), request.GetGSData("data").GetGSData("json").GetString("eventStageType"));
		}

		[Fact]
		public void TheEventRunsOnceItsConditionsHoldAndItsStagesAreSaved()
		{
			WithFirstLevelUpEvent();
			User.LocalUser.CampaignStage = 3;

			FTUEEventFirstLevelUp.TryTrigger();
			game.Frames(5);

			List<GSData> saved = BaseViewGame.Sent("SetFTUEData");
			Assert.Equal(2, saved.Count);
			Assert.Equal("FirstLevelUp", saved[0].GetString("type"));
			Assert.Equal(FTUEEventStageType.MilestoneAchieved, SavedStage(saved[0]));
			Assert.Equal(FTUEEventStageType.Finished, SavedStage(saved[1]));
			Assert.True(FTUEEventsManager.instance.GetDoneStatus(FTUEEventType.FirstLevelUp));
			Assert.True(FTUEEventsManager.instance.CanTriggerEvents);
		}

		[Fact]
		public void TheEventDoesNotRunBeforeItsConditionsHoldNorTwice()
		{
			WithFirstLevelUpEvent();
			User.LocalUser.CampaignStage = 2;
			FTUEEventFirstLevelUp.TryTrigger();
			game.Frames(3);
			Assert.Empty(BaseViewGame.Sent("SetFTUEData"));

			User.LocalUser.CampaignStage = 3;
			FTUEEventFirstLevelUp.TryTrigger();
			game.Frames(5);
			FTUEEventFirstLevelUp.TryTrigger();
			game.Frames(5);
			Assert.Equal(2, BaseViewGame.Sent("SetFTUEData").Count);
		}

		[Fact]
		public void ADisabledEventDoesNotRun()
		{
			WithFirstLevelUpEvent(false);
			User.LocalUser.CampaignStage = 3;

			FTUEEventFirstLevelUp.TryTrigger();
			game.Frames(3);

			Assert.Empty(BaseViewGame.Sent("SetFTUEData"));
			Assert.Equal(FTUEEventStageType.NotStarted, FTUEEventsManager.instance.GetEventStage(FTUEEventType.FirstLevelUp));
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
