// J38 Push and local notifications, on the Android build's platform under the notification manager
// (GCMNotificationPlatform on the device's push and notification service, Prime31's plugins): once a returning
// player who has hatched the guardian is idle at the base, NotificationManager.TryTriggerRegister registers the
// device -> the token goes to the server ("PushRegistration") -> the daily reminder is scheduled on the device. A
// reminder the player opened the game from is handed to the game when it checks at its start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Tests.Jobs.Account;
using GameSparks.Core;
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
			// A returning player who has hatched the guardian.
			string user = BaseViewGame.PlayerPastTheTutorial
				.Replace("\"FTUEEvents\": {}", "\"FTUEEvents\": {\"GuardianHatch\": {\"eventStageType\": \"Finished\"}}");
			GSServerStandIn.SetAnswer("GetUser", user);
		}

		static EtceteraAndroid.ScheduledNotification DailyReminder
		{
			get { return EtceteraAndroid.StandInScheduled.Single(n => n.Configuration.extraData == "{\"type\":" + (int)NotificationType.ClaimDaily + "}"); }
		}

		[Fact]
		public void AnIdlePlayerAtTheBaseIsRegisteredOnceAndTheDailyReminderScheduled()
		{
			game.ToBase();
			Assert.True(game.RunUntil(() => NotificationManager.instance.IsRegistered, 100), "not registered");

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
