// The backend requests as the managers send them through BackendServices: the event key and attributes the
// server stand-in receives, an answer read back into the client's classes, a refusal, and the tutorial's steps, each
// stage's SetTutorialStage going out in the order of the flow.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Utilities.Tutorial2;
using Core.Enums;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using TutorialStage = Assets.Scripts.Utilities.Tutorial2.TutorialStage;

namespace Game.Tests.Logic
{
	[Collection("Unity stand-in")]
	public class BackendRequestTests : IDisposable
	{
		/// <summary>
		/// A fresh temporary folder for each test, so no saved data from other tests or runs is
		/// read.
		/// </summary>
		readonly string dataFolder = Path.Combine(Path.GetTempPath(), "requests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Kept so Dispose can restore it, since the constructor points StandIn.DataFolder at the
		/// temporary folder.
		/// </summary>
		readonly string savedDataFolder = StandIn.DataFolder;
		/// <summary>
		/// UserId "me" and Clan "c1" are the ids that the clan test's GetClan answer names.
		/// </summary>
		readonly User user = new User { UserId = "me", Clan = "c1" };
		readonly BackendServices backend;

		public BackendRequestTests()
		{
			// Both are reset before setup, so no answers or requests left by an earlier test
			// remain.
			StandIn.Reset();
			GSServerStandIn.Reset();
			Directory.CreateDirectory(dataFolder);
			StandIn.DataFolder = dataFolder;
			// Signed in on the server, as BackendServices' start leaves it; its own start (the whole login) is kept off.
			backend = new GameObject("backend").AddComponent<BackendServices>();
			backend.enabled = false;
			backend.User = user;
			GameSparksUnity.instance.Initialize();
			// A device authentication is sent and delivered so the session is signed in; the log
			// is then cleared, so each test sees only its own requests.
			new DeviceAuthenticationRequest().Send(answer => { });
			GSServerStandIn.Deliver();
			GSServerStandIn.Requests.Clear();
		}

		public void Dispose()
		{
			StandIn.Reset();
			GSServerStandIn.Reset();
			StandIn.DataFolder = savedDataFolder;
			Directory.Delete(dataFolder, true);
		}

		static GSServerStandIn.ReceivedRequest Last(string eventKey)
		{
			return GSServerStandIn.Requests.Last(r => r.EventKey == eventKey);
		}

		[Fact]
		public void TheUsersClanIsReadIntoTheClientAndARoleChangeGoesOutWithTheMemberAndTheRolesName()
		{
			new GameObject("throbber").AddComponent<LoadingThrobber>();
			ClanManager clans = new GameObject("clans").AddComponent<ClanManager>();
			// The answer spells Ann's role "member" in lower case, and it is expected to be read
			// as ClanRoleType.Member.
			GSServerStandIn.SetAnswer("GetClan", "{\"scriptData\": {\"clan\": {\"clanId\": \"c1\", \"name\": \"Knights\", \"clanMembers\": {"
				+ "\"me\": {\"name\": \"Me\", \"role\": \"Leader\"}, \"ann\": {\"name\": \"Ann\", \"role\": \"member\"}}}}}");
			ClanData loaded = null;
			bool changed = false;

			clans.GetClan("c1", clan => loaded = clan, null, false);
			// Deliver hands back the queued answer, so the GetClan callback has run before the
			// role change is asked for.
			GSServerStandIn.Deliver();
			clans.ChangeClanRoleOfClanMember("ann", ClanRoleType.Elder, () => changed = true);
			GSServerStandIn.Deliver();

			Assert.Equal("c1", Last("GetClan").Attributes.GetString("clanId"));
			// The loaded clan becomes the manager's LocalUserClan, the very same object.
			Assert.Same(loaded, clans.LocalUserClan);
			Assert.Equal("Knights", loaded.name);
			Assert.Equal(ClanRoleType.Member, loaded.clanMembers["ann"].role);
			GSServerStandIn.ReceivedRequest change = Last("ChangeMemberClanRole");
			Assert.Equal("ann", change.Attributes.GetString("userId"));
			// The role goes out as its enum name.
			Assert.Equal("Elder", change.Attributes.GetString("role"));
			Assert.True(changed);
		}

		[Fact]
		public void ARefusedRequestReachesOnlyTheFailCallback()
		{
			// An answer that carries an error object counts as a refusal.
			GSServerStandIn.SetAnswer("StartChestUnlocking", "{\"error\": {\"error\": \"noFreeGoblin\"}}");
			int succeeded = 0, failed = 0;

			backend.StartChestUnlocking(2, () => succeeded++, () => failed++);
			GSServerStandIn.Deliver();

			// The chest id goes out as an int attribute.
			Assert.Equal(2, Last("StartChestUnlocking").Attributes.GetInt("chestId"));
			Assert.Equal(0, succeeded);
			Assert.Equal(1, failed);
		}

		[Fact]
		public void TheTutorialStoresEachNextStageOfTheFlowOnTheServerUntilItIsDone()
		{
			TutorialManager tutorial = new GameObject("tutorial").AddComponent<TutorialManager>();
			// Three stages; every stage except Finish gets an analytics task, and only Start is
			// built with true as its second argument.
			TutorialData data = new TutorialData { name = "test", flow = { TutorialStageType.Start, TutorialStageType.FirstBattle, TutorialStageType.Finish } };
			foreach (TutorialStageType type in data.flow)
			{
				TutorialStage stage = new TutorialStage(type, type == TutorialStageType.Start);
				if (type != TutorialStageType.Finish)
				{
					stage.AddTask(new SendStepInfoToAnalytics(type, TutorialStepType.Start));
				}
				data.stageData.Add(new TutorialStageData(stage));
			}
			tutorial.LoadFrom(data);
			bool done = false;
			tutorial.onTutorialDone += () => done = true;
			// The user is already at Start, so only the stages after it, FirstBattle and Finish,
			// are expected to be stored.
			user.TutorialStage = TutorialStageType.Start;

			tutorial.Run();
			// At most 10 frames with deliveries; the loop stops early once onTutorialDone has
			// fired.
			for (int i = 0; i < 10 && !done; i++)
			{
				StandIn.Frame();
				GSServerStandIn.Deliver();
			}

			Assert.True(done);
			Assert.Equal(new[] { (long)TutorialStageType.FirstBattle, (long)TutorialStageType.Finish },
				GSServerStandIn.Requests.Where(r => r.EventKey == "SetTutorialStage").Select(r => (long)r.Attributes.GetLong("stage")).ToArray());
			Assert.Equal(TutorialStageType.Finish, user.TutorialStage);
			Assert.True(user.TutorialFinished);
			Assert.True(tutorial.IsTutorialPassed());
		}

		static void SyncClock(DateTime serverTime)
		{
			// The server time is written as UTC text with milliseconds and a trailing Z.
			GSServerStandIn.SetAnswer("GetServerTime", "{\"scriptData\": {\"serverTime\": \"" + serverTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'") + "\"}}");
			// The login's call (BackendServices.OnLoginSuccess); it is internal to the game.
			typeof(TimeManager).GetMethod("CreateServerTimeDiff", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { false });
			GSServerStandIn.Deliver();
		}

		static void AssertClockNear(DateTime expectedUtc)
		{
			// Five seconds either way allow for the time spent between the sync and the check.
			Assert.InRange((TimeManager.CurrentUTCTime - expectedUtc).TotalSeconds, -5.0, 5.0);
		}

		[Fact]
		public void TheClockKeepsTheServersOffsetAndIgnoresDriftsUpToHalfAMinute()
		{
			try
			{
				// A two-hour offset is taken on the first sync; a sync 20 seconds further off
				// keeps it, while one 60 seconds off replaces it.
				SyncClock(DateTime.UtcNow.AddHours(2));
				AssertClockNear(DateTime.UtcNow.AddHours(2));
				Assert.True(TimeManager.IsTimeValid);
				SyncClock(DateTime.UtcNow.AddHours(2).AddSeconds(20));
				AssertClockNear(DateTime.UtcNow.AddHours(2));
				SyncClock(DateTime.UtcNow.AddHours(2).AddSeconds(60));
				AssertClockNear(DateTime.UtcNow.AddHours(2).AddSeconds(60));
			}
			finally
			{
				// finally sets the clock back to real time even if an assertion failed, so later
				// tests do not inherit the two-hour offset.
				SyncClock(DateTime.UtcNow);
			}
			AssertClockNear(DateTime.UtcNow);
		}
	}
}
