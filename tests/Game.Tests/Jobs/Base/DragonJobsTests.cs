// J14 dragon (guardian) care, through DragonManager as the dragon's windows call it, on a logged-in game.
using System;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class DragonJobsTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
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
