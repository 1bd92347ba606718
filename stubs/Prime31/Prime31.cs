// Stand-in for Prime31's Android plugins that GCMNotificationPlatform calls: Google Cloud Messaging
// (GoogleCloudMessaging, GoogleCloudMessagingManager) and Etcetera's local notifications (EtceteraAndroid,
// EtceteraAndroidManager, AndroidNotificationConfiguration), with the plugins' JSON helpers (toJson,
// dictionaryFromJson). A device's push and notification service, plainly: registering with a sender id answers a
// device token; local notifications are kept, can be listed and cancelled, and one that is due (or received) is
// handed to the game when it checks for notifications. No device, no network.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Prime31
{
	public static class GoogleCloudMessaging
	{
		static string token;

		/// <summary>
		/// Registers the device with the sender (a project id): the token comes through registrationSucceededEvent,
		/// the same token on every registration of this device; no sender is refused.
		/// </summary>
		public static void register(string gcmSenderId)
		{
			if (string.IsNullOrEmpty(gcmSenderId))
			{
				GoogleCloudMessagingManager.RegistrationFailed("INVALID_SENDER");
				return;
			}
			if (token == null)
			{
				token = Guid.NewGuid().ToString("N");
			}
			GoogleCloudMessagingManager.RegistrationSucceeded(token);
		}

		/// <summary>
		/// Clears the push notifications shown in the notification bar: none arrive here.
		/// </summary>
		public static void cancelAll()
		{
		}

		/// <summary>Stand-in control for tests: a new device, not registered.</summary>
		public static void StandInReset()
		{
			token = null;
		}
	}

	public static class GoogleCloudMessagingManager
	{
		public static event Action<string> registrationSucceededEvent;
		public static event Action<string> registrationFailedEvent;

		internal static void RegistrationSucceeded(string registrationId)
		{
			if (registrationSucceededEvent != null)
			{
				registrationSucceededEvent(registrationId);
			}
		}

		internal static void RegistrationFailed(string error)
		{
			if (registrationFailedEvent != null)
			{
				registrationFailedEvent(error);
			}
		}
	}

	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string extraData;
		public string largeIcon;
		public string smallIcon;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}

	public static class EtceteraAndroid
	{
		/// <summary>
		/// A notification the device keeps: its request code, when it fires, and whether the player received it.
		/// </summary>
		public class ScheduledNotification
		{
			public int RequestCode;
			public DateTime FireTime;
			public AndroidNotificationConfiguration Configuration;
			public bool Received;
		}

		static readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();
		static int lastRequestCode;

		/// <summary>The local notifications scheduled and not yet cancelled or handed to the game.</summary>
		public static IList<ScheduledNotification> StandInScheduled
		{
			get { return scheduled.AsReadOnly(); }
		}

		/// <summary>Keeps the notification; its request code cancels it.</summary>
		public static int scheduleNotification(AndroidNotificationConfiguration notificationConfig)
		{
			ScheduledNotification notification = new ScheduledNotification();
			notification.RequestCode = ++lastRequestCode;
			notification.FireTime = DateTime.Now.AddSeconds(notificationConfig.secondsFromNow);
			notification.Configuration = notificationConfig;
			scheduled.Add(notification);
			return notification.RequestCode;
		}

		public static void cancelNotification(int requestCode)
		{
			scheduled.RemoveAll(n => n.RequestCode == requestCode);
		}

		public static void cancelAllNotifications()
		{
			scheduled.Clear();
		}

		/// <summary>
		/// Hands each notification that is due or that the player received to the game (its extra data, through
		/// notificationReceivedEvent), once.
		/// </summary>
		public static void checkForNotifications()
		{
			List<ScheduledNotification> arrived = scheduled.Where(n => n.Received || n.FireTime <= DateTime.Now).ToList();
			foreach (ScheduledNotification notification in arrived)
			{
				scheduled.Remove(notification);
				EtceteraAndroidManager.NotificationReceived(notification.Configuration.extraData);
			}
		}

		/// <summary>Stand-in control for tests: the player opens the game from this notification.</summary>
		public static void StandInReceive(int requestCode)
		{
			foreach (ScheduledNotification notification in scheduled.Where(n => n.RequestCode == requestCode))
			{
				notification.Received = true;
			}
		}

		/// <summary>Stand-in control for tests: a device with no notification.</summary>
		public static void StandInReset()
		{
			scheduled.Clear();
			lastRequestCode = 0;
		}
	}

	public static class EtceteraAndroidManager
	{
		public static event Action<string> notificationReceivedEvent;

		internal static void NotificationReceived(string extraData)
		{
			if (notificationReceivedEvent != null)
			{
				notificationReceivedEvent(extraData);
			}
		}
	}

	/// <summary>
	/// The plugins' JSON helpers: a dictionary to JSON, JSON to a dictionary (null when it is not a JSON object).
	/// </summary>
	public static class JsonExtensions
	{
		public static string toJson(this Dictionary<string, object> dictionary)
		{
			return JsonConvert.SerializeObject(dictionary);
		}

		public static Dictionary<string, object> dictionaryFromJson(this string json)
		{
			try
			{
				JObject data = JObject.Parse(json);
				return data.Properties().ToDictionary(p => p.Name, p => p.Value is JValue ? ((JValue)p.Value).Value : p.Value.ToString(Formatting.None));
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
