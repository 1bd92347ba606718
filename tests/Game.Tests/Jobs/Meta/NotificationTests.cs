// J38 Push and local notifications: NotificationManager.Register -> the device's notification platform ->
// BaseNotificationPlatform.RegisterForGameSparksPushNotifications -> BackendServices ("PushRegistration"); once
// registered, the daily reminder is scheduled on the platform. The game's own platforms exist only for Android
// (GCMNotificationPlatform, under UNITY_ANDROID, on Prime31's plugins) and iOS (an empty class), so the device's
// push service is stood in for by DevicePushPlatform below: it is available and answers a registration with a token.
using System;
using System.Collections.Generic;
using Game.Tests.Jobs.Account;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	public class DevicePushPlatform : BaseNotificationPlatform
	{
		public readonly List<Notification> Scheduled = new List<Notification>();

		public override bool IsAvailable { get { return true; } }

		public override void RegisterForPushNotifications()
		{
			RegisterForGameSparksPushNotifications("device-token");
		}

		public override void ScheduleLocalNotification(Notification notification)
		{
			Scheduled.Add(notification);
		}

		public override void CancelLocalNotification(NotificationType type)
		{
			Scheduled.RemoveAll(n => n.Type == type);
		}
	}

	[Collection("Unity stand-in")]
	public class NotificationTests : IDisposable
	{
		readonly BaseViewGame game = new BaseViewGame();

		[Fact]
		public void RegisteringSendsThePushTokenOnceAndSchedulesTheDailyReminder()
		{
			game.Launch();
			// The platform is a child of the manager in the scene, there before the manager starts.
			DevicePushPlatform platform = SceneObjects.ChildWith<DevicePushPlatform>(NotificationManager.instance.gameObject, "DevicePushPlatform");
			Assert.True(game.RunUntil(() => GameStart.IsAtBaseView), "base view not reached");
			platform.Scheduled.Clear();

			NotificationManager.instance.Register();
			game.Frames(2);
			NotificationManager.instance.Register();
			game.Frames(2);

			Assert.Equal("device-token", Assert.Single(BaseViewGame.Sent("PushRegistration")).GetString("pushId"));
			Assert.True(NotificationManager.instance.IsRegistered);
			Notification daily = Assert.Single(platform.Scheduled);
			Assert.Equal(NotificationType.ClaimDaily, daily.Type);
			Assert.Equal(DateTime.Now.Date.AddDays(1).AddHours(8), daily.FireTime);
		}

		public void Dispose()
		{
			game.Dispose();
		}
	}
}
