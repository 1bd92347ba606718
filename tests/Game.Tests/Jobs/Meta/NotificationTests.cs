// Push and local notifications, on the Android build's platform under the notification manager
// (GCMNotificationPlatform on the device's push and notification service, Prime31's plugins): a new player plays the
// tutorial through (the campaign's win that opens versus mode hatches his guardian, which leaves the guardian's hatch
// hint done); at his next start, idle at the base, NotificationManager.TryTriggerRegister registers the device -> the
// token goes to the server ("PushRegistration") -> the daily reminder is scheduled on the device. A reminder the
// player opened the game from is handed to the game when it checks at its start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Tests.Jobs.Account;
using GameSparks.Core;
using Host;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	[Collection("Unity stand-in")]
	public class NotificationTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();
		readonly List<string> log = new List<string>();
		readonly Action<string, string, LogType> onLog;

		public NotificationTests()
		{
			GoogleCloudMessaging.StandInReset();
			EtceteraAndroid.StandInReset();
			onLog = (message, stack, type) => log.Add(message);
			StandIn.LogMessage += onLog;
		}

		static EtceteraAndroid.ScheduledNotification DailyReminder
		{
			get { return EtceteraAndroid.StandInScheduled.Single(n => n.Configuration.extraData == "{\"type\":" + (int)NotificationType.ClaimDaily + "}"); }
		}

		[Fact]
		public void APlayerWhoseGuardianHatchedInTheTutorialIsRegisteredOnceAtHisNextStartAndTheDailyReminderScheduled()
		{
			// A new player, as the server registers him.
			GSServerStandIn.SetAnswer("AddUser", File.ReadAllText(Path.Combine(GSServerStandIn.AnswersFolder, "AddUser.json")));
			game.Launch();
			Assert.True(game.RunUntil(() => User.LocalUser != null && User.LocalUser.TutorialFinished && GameStart.IsAtBaseView, BaseViewGame.FrameLimit * 4), "the tutorial did not finish");
			Assert.True(User.LocalUser.GetCurrentDragon().stage > 1, "the guardian did not hatch");
			Assert.Empty(BaseViewGame.Sent("PushRegistration"));

			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			Assert.True(again.RunUntil(() => GameStart.IsAtBaseView && NotificationManager.instance.IsRegistered, BaseViewGame.FrameLimit), "not registered");

			NotificationManager.instance.TryTriggerRegister();
			NotificationManager.instance.Register();
			game.Frames(3);

			Assert.False(string.IsNullOrEmpty(Assert.Single(BaseViewGame.Sent("PushRegistration")).GetString("pushId")));
			DateTime fireTime = DateTime.Now.Date.AddDays(1).AddHours(8);
			Assert.InRange(DailyReminder.FireTime, fireTime.AddSeconds(-2), fireTime.AddSeconds(2));
		}

		[Fact]
		public void AReminderThePlayerOpenedTheGameFromIsHandedToTheGameOnceAndScheduledAgain()
		{
			// The reminder of the game's last run, which the player opens the game from.
			AndroidNotificationConfiguration reminder = new AndroidNotificationConfiguration(3600, "Winions", "Claim", "1");
			reminder.extraData = "{\"type\":" + (int)NotificationType.ClaimDaily + "}";
			int opened = EtceteraAndroid.scheduleNotification(reminder);
			EtceteraAndroid.StandInReceive(opened);

			game.ToBase();

			Assert.Single(log, line => line == "Received notification of type: ClaimDaily");
			Assert.NotEqual(opened, DailyReminder.RequestCode);
		}

		public void Dispose()
		{
			StandIn.LogMessage -= onLog;
			game.Dispose();
		}
	}
}
