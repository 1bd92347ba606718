using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

#if UNITY_ANDROID
using Prime31;
#elif UNITY_IPHONE
using Prime31;
using LANBEVIANotifications;
#endif

public class BaseNotificationPlatform : MonoBehaviour
{
    protected List<NotificationType> processedNotifications = new List<NotificationType>();

    public virtual bool IsAvailable { get { return false; } }
    public Action onRegistered;

    bool isRegistered = false;
    public bool IsRegistered { get { return isRegistered; } private set { isRegistered = value; } }

    public virtual void Initialize()
    {
        GetAllRemoteNotifications();
        CheckForLocalNotifications();
        ClearLocalNotifications();
        ClearRemoteNotifications();
    }

    public virtual void RegisterForPushNotifications() { }
    public virtual void ScheduleLocalNotification(Notification notification) { }
    public virtual void CancelLocalNotification(NotificationType type) { }
    public virtual void GetAllLocalNotifications() { }
    public virtual void GetAllRemoteNotifications() { }
    public virtual void CancelAllLocalNotifications() { }
    public virtual void ClearLocalNotifications() { }
    public virtual void ClearRemoteNotifications() { }
    public virtual void CheckForLocalNotifications() { }
    public virtual string PrintScheduledLocalNotifications() { return string.Empty; }

    protected void RegisterForGameSparksPushNotifications(string token)
    {
        Debug.Log("Registering for notifications in GameSparks...");
        BackendServices.instance.RegisterForPushNotifications(token, () => {
            Debug.Log("Registration for notifications in GameSparks succeeded: " + token);
            isRegistered = true;
            if (onRegistered != null) {
                onRegistered();
            }
        });
    }

    void OnApplicationPause(bool paused)
    {
        // Clear list of logged notifications when game comes into foreground.
        if (!paused) {
            processedNotifications.Clear();
        }
    }
}

#if UNITY_ANDROID

public class GCMNotificationPlatform : BaseNotificationPlatform
{
    const string PrefsKey = "GCMNotifications";

    public string projectId;
    Dictionary<int, AndroidNotificationConfiguration> scheduledNotifications = new Dictionary<int, AndroidNotificationConfiguration>();

    public override bool IsAvailable { get { return true; } }

    public override void Initialize()
    {
        GoogleCloudMessagingManager.registrationSucceededEvent += OnRegistrationSucceeded;
        GoogleCloudMessagingManager.registrationFailedEvent += OnRegistrationFailed;
        EtceteraAndroidManager.notificationReceivedEvent += OnNotificationReceivedEvent;

        if (PlayerPrefs.HasKey(PrefsKey))
        {
            var json = PlayerPrefs.GetString(PrefsKey, null);
            try {
                if (json != null) {
                    scheduledNotifications = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<int, AndroidNotificationConfiguration>>(json);
                }
            }
            catch (Exception e) {
                Debug.LogError(e);
            }
        }

        base.Initialize();
    }

    void OnDestroy()
    {
        GoogleCloudMessagingManager.registrationSucceededEvent -= OnRegistrationSucceeded;
        GoogleCloudMessagingManager.registrationFailedEvent -= OnRegistrationFailed;
        EtceteraAndroidManager.notificationReceivedEvent -= OnNotificationReceivedEvent;
    }

    public override void RegisterForPushNotifications()
    {
        GoogleCloudMessaging.register(projectId);
    }

    void OnRegistrationSucceeded(string token)
    {
        Debug.Log("Registration for notifications succeeded: " + token);
        StartCoroutine(WaitForLogin_Coroutine(token));
    }

    void OnRegistrationFailed(string error)
    {
        Debug.Log("Registration for notifications failed: " + error);
    }

    IEnumerator WaitForLogin_Coroutine(string token)
    {
        yield return null;
        while (!BackendServices.instance.IsLoggedIn || BackendServices.instance.IsDisconnected) {
            yield return null;
        }
        RegisterForGameSparksPushNotifications(token);
    }


    void OnNotificationReceivedEvent(string s)
    {
        var data = s.dictionaryFromJson();
        if (data == null) {
            Debug.LogError("[GCMNotificationPlatform] OnNotificationReceivedEvent: userInfo is null");
            return;
        }

        object typeObject;
        data.TryGetValue("type", out typeObject);
        if (typeObject == null) {
            Debug.LogError("[GCMNotificationPlatform] OnNotificationReceivedEvent: type in userInfo is null");
            return;
        }

        var intValue = int.Parse(typeObject.ToString());
        if (!processedNotifications.Contains((NotificationType)intValue)) {
            var name = Enum.GetName(typeof(NotificationType), intValue);
            Debug.Log("Received notification of type: " + name);
            AnalyticsManager.SendNotificationReceived(name);
            AnalyticsManager.SendCheckpoint(Core.Enums.AnalyticsCheckpointType.NotificationReceived);
            processedNotifications.Add((NotificationType)intValue);
        }
    }

    public override void ScheduleLocalNotification(Notification notification)
    {
        var config = new AndroidNotificationConfiguration((long)(notification.FireTime - DateTime.Now).TotalSeconds, notification.Title, notification.Subtitle, "1");
        var data = new Dictionary<string, object> { { "type", (int)notification.Type } };
        config.extraData = data.toJson();
        config.largeIcon = "large_icon";
        config.smallIcon = "small_icon";

        scheduledNotifications.Add(EtceteraAndroid.scheduleNotification(config), config);
        PlayerPrefs.SetString(PrefsKey, Newtonsoft.Json.JsonConvert.SerializeObject(scheduledNotifications));
        PlayerPrefs.Save();

        string typeString = Enum.GetName(typeof(NotificationType), notification.Type);
        Debug.Log("Notification of type " + typeString + " scheduled on " + notification.FireTime);
    }

    public override void CancelLocalNotification(NotificationType type)
    {
        var toRemove = new List<int>();
        foreach (var entry in scheduledNotifications) {
            var userInfo = entry.Value.extraData.dictionaryFromJson();
            if (userInfo == null) {
                Debug.LogError("[GCMNotificationPlatform] CancelLocalNotification: userInfo is null for notification: " + entry.Value.subtitle);
                continue;
            }
            
            var typeObject = userInfo["type"];
            if (typeObject == null) {
                Debug.LogError("[GCMNotificationPlatform] CancelLocalNotification: type in userInfo is null for notification: " + entry.Value.subtitle);
                continue;
            }

            var intValue = int.Parse(typeObject.ToString());
            if (intValue == (int)type) {
                EtceteraAndroid.cancelNotification(entry.Key);
                toRemove.Add(entry.Key);
                PlayerPrefs.SetString(PrefsKey, Newtonsoft.Json.JsonConvert.SerializeObject(scheduledNotifications));
                PlayerPrefs.Save();
                string typeString = Enum.GetName(typeof(NotificationType), intValue);
                Debug.Log("Notification of type " + typeString + " cancelled!");
            }
        }
        foreach (var id in toRemove) {
            scheduledNotifications.Remove(id);
        }

        PlayerPrefs.SetString(PrefsKey, Newtonsoft.Json.JsonConvert.SerializeObject(scheduledNotifications));
        PlayerPrefs.Save();
    }

    public override void CancelAllLocalNotifications()
    {
        foreach (var entry in scheduledNotifications) {
            var userInfo = entry.Value.extraData.dictionaryFromJson();
            if (userInfo == null) {
                Debug.LogError("[GCMNotificationPlatform] CancelAllLocalNotifications: userInfo is null for notification: " + entry.Value.subtitle);
                continue;
            }
            
            var typeObject = userInfo["type"];
            if (typeObject == null) {
                Debug.LogError("[GCMNotificationPlatform] CancelAllLocalNotifications: type in userInfo is null for notification: " + entry.Value.subtitle);
                continue;
            }

            EtceteraAndroid.cancelNotification(entry.Key);
            PlayerPrefs.SetString(PrefsKey, Newtonsoft.Json.JsonConvert.SerializeObject(scheduledNotifications));
            PlayerPrefs.Save();
            var intValue = int.Parse(typeObject.ToString());
            string typeString = Enum.GetName(typeof(NotificationType), intValue);
            Debug.Log("Notification of type " + typeString + " cancelled!");
        }

        scheduledNotifications.Clear();
        PlayerPrefs.SetString(PrefsKey, Newtonsoft.Json.JsonConvert.SerializeObject(scheduledNotifications));
        PlayerPrefs.Save();
        EtceteraAndroid.cancelAllNotifications();
    }

    public override void ClearRemoteNotifications()
    {
        GoogleCloudMessaging.cancelAll();
    }

    public override void CheckForLocalNotifications()
    {
        EtceteraAndroid.checkForNotifications();
    }

    public override string PrintScheduledLocalNotifications()
    {
        var sb = new StringBuilder();
        foreach (var entry in scheduledNotifications) {
            var userInfo = entry.Value.extraData.dictionaryFromJson();
            if (userInfo == null) {
                Debug.LogError("[GCMNotificationPlatform] OnNotificationReceivedEvent: userInfo is null for notification: " + entry.Value.subtitle);
                continue;
            }
            
            var typeObject = userInfo["type"];
            if (typeObject == null) {
                Debug.LogError("[GCMNotificationPlatform] OnNotificationReceivedEvent: type in userInfo is null for notification: " + entry.Value.subtitle);
                continue;
            }

            var intValue = int.Parse(typeObject.ToString());
            var typeString = Enum.GetName(typeof(NotificationType), intValue);
            sb.AppendLine("Notification of type: " + typeString);
        }

        return sb.ToString();
    }
}

#endif

public class iOSNotificationPlatform : BaseNotificationPlatform
{
}
