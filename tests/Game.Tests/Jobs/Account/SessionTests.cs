// Session resilience: the server's maintenance push handled by ServerMaintenanceManager (a warning with a
// countdown, or a restart once maintenance has begun), and BackendServices.Update reconnecting a lost session or,
// after a forced disconnect, giving up with the network error popup; NetworkStats measuring the round trip (Ping).
using System;
using GameSparks.Core;
using Host;
using Xunit;

namespace Game.Tests.Jobs.Account
{
	/// <summary>
	/// The shared collection keeps these tests from running alongside others that use the same
	/// static game state.
	/// </summary>
	[Collection("Unity stand-in")]
	public class SessionTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		/// <summary>
		/// The warning window opened an hour ago and maintenance ends two hours from now; only its
		/// start moves, by fromNowToStart.
		/// </summary>
		static void PushMaintenance(TimeSpan fromNowToStart)
		{
			DateTime now = DateTime.UtcNow;
			GSServerStandIn.Push("ServerMaintenance", "{\"ServerMaintenance\": {\"maintenanceData\": {"
				+ "\"messageStartTime\": \"" + now.AddHours(-1).ToISOString() + "\", "
				+ "\"maintenanceStartTime\": \"" + now.Add(fromNowToStart).ToISOString() + "\", "
				+ "\"maintenanceEndTime\": \"" + now.AddHours(2).ToISOString() + "\"}}}");
		}

		[Fact]
		public void TheServerIsPingedOnceAfterLoginAndTheRoundTripKept()
		{
			game.ToBase();
			// The round trip is kept in DBPing once a ping is answered; above zero means one came
			// back.
			Assert.True(game.RunUntil(() => NetworkStats.instance.DBPing > 0, 60), "no ping answered");

			// Two more seconds show that no second ping follows the first.
			game.Seconds(2);
			Assert.Single(BaseViewGame.Sent("Ping"));
		}

		[Fact]
		public void ComingMaintenanceIsAnnouncedWithACountdown()
		{
			game.ToBase();

			PushMaintenance(TimeSpan.FromHours(1));
			game.Frames(3);

			Assert.NotNull(BackendServices.instance.LastServerMaintenanceData);
			// Same: the user's maintenance state is the very object BackendServices keeps.
			Assert.Same(BackendServices.instance.LastServerMaintenanceData, User.LocalUser.CurrentServerMaintenanceState);
			Assert.Equal(PopupCase.ApproachingMaintenance, PopupWindow.instance.CurrentPopupMessage.popupCase);
			Assert.True(GUICommon.instance.maintenanceInfo.IsVisible);
			// An hour away, less the minute users are kicked early.
			Assert.InRange(GUICommon.instance.maintenanceInfo.SecondsLeft, 3500, 3540);
		}

		[Fact]
		public void MaintenanceThatHasBegunRestartsTheGame()
		{
			game.ToBase();
			BackendServices before = BackendServices.instance;

			// Thirty seconds ahead lies inside the minute users are kicked early, so maintenance
			// counts as begun.
			PushMaintenance(TimeSpan.FromSeconds(30));
			Assert.True(game.RunUntil(() => BackendServices.instance != before && GameStart.IsAtBaseView), "the game did not restart to the base");
			// Two authentications: the first start and the one after the restart.
			Assert.Equal(2, BaseViewGame.Sent("DeviceAuthentication").Count);
		}

		[Fact]
		public void ALostSessionIsAuthenticatedAgain()
		{
			game.ToBase();

			// Resetting the client drops the session, so that BackendServices.Update has to
			// authenticate again.
			GS.Instance.Reset();
			Assert.True(game.RunUntil(() => GS.Authenticated, 30 * 10), "not authenticated again");

			Assert.Equal(2, BaseViewGame.Sent("DeviceAuthentication").Count);
			Assert.True(BackendServices.instance.IsLoggedIn);
			// ?. because there may be no popup at all, and null differs from GeneralNetProblem
			// too.
			Assert.NotEqual(PopupCase.GeneralNetProblem, PopupWindow.instance.CurrentPopupMessage?.popupCase);
		}

		[Fact]
		public void AfterAForcedDisconnectNoReconnectIsTriedAndTheNetworkErrorPopupShows()
		{
			game.ToBase();

			BackendServices.instance.ForceDisconnect("test");
			// 31 seconds leave time for a reconnect to be tried, if one were.
			game.Seconds(31);

			Assert.False(GS.Available);
			// Single: only the first start's authentication, with no reconnect after the forced
			// disconnect.
			Assert.Single(BaseViewGame.Sent("DeviceAuthentication"));
			Assert.Equal(PopupCase.GeneralNetProblem, PopupWindow.instance.CurrentPopupMessage.popupCase);
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
