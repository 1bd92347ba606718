// J14 dragon (guardian) care at the player's base: taps on the guardian go through the pointer, DragonManager and the
// guardian's marks over the base (GUIBuildDragon3D) to BackendServices' requests; renaming through DragonManager as
// the dragon's windows call it.
using System;
using Core.Enums;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class DragonJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			StandIn.MouseButton = false;
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void TheReadyEggIsFedByATapAsTheHatchHintShows()
		{
			BaseView.Reach(session);
			Assert.True(session.Start.RunUntil(() => FTUEEventsManager.instance.GetEventStage(FTUEEventType.GuardianHatch) == FTUEEventStageType.Started, 30 * 10), "no hatch hint");
			session.Wait(3f);
			Assert.Null(session.Sent("FeedDragon"));

			BaseView.Tap(session.Start, BaseView.GuardianTop);
			session.Frames();
			Assert.NotNull(session.Sent("FeedDragon"));
			Assert.Equal(FTUEEventStageType.MilestoneAchieved, FTUEEventsManager.instance.GetEventStage(FTUEEventType.GuardianHatch));
			// The hearts come up over the guardian.
			session.Wait(2f);
			Assert.True(GUIBuildDragon3D.instance.hearths.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Show"));
		}

		[Fact]
		public void RenamingTheGuardianSendsTheNameAndGivesItToTheDragon()
		{
			string heard = null;
			bool done = false;
			DragonManager.instance.onDragonNameChange += name => heard = name;

			DragonManager.instance.ChangeGuardianName("Smaug", () => done = true, () => Assert.Fail("failed"));
			session.Frames();

			Assert.True(done);
			Assert.Equal("Smaug", session.Sent("RenameDragon").Attributes.GetString("nickName"));
			Assert.Equal("Smaug", heard);
			Assert.Equal("Smaug", User.LocalUser.GetCurrentDragon().nickName);
		}
	}
}
