/*
 * Measures how long the app stays paused and acts on the pause and resume callbacks. Pausing or
 * quitting schedules the ChestNotOpened local notification, and resuming cancels it. When a resume
 * follows a pause longer than the backend's forced-reconnect time, or restartAfterPause is set, a
 * coroutine restarts the application in three backend steps.
 */
using UnityEngine;
using System.Collections;

public class PauseManager : PersistentSingleton<PauseManager> {
    public bool restartAfterPause = false;

    private System.DateTime pauseStartDateTime = System.DateTime.Now;
    private System.DateTime pauseEndDateTime = System.DateTime.Now;

    /// <summary>
    /// Absolute seconds between the last pause start and end, so the order in which the two were
    /// last set does not matter; it is 0 right after ResetPauseTime or Awake.
    /// </summary>
    public double LastPauseTime {
        get { 
            return System.Math.Abs((pauseEndDateTime-pauseStartDateTime).TotalSeconds);
        }
    }
    public void ResetPauseTime(){
        pauseStartDateTime = System.DateTime.Now;
        pauseEndDateTime = System.DateTime.Now;
    }

    protected override void Awake(){
        base.Awake();
        pauseStartDateTime = System.DateTime.Now;
        pauseEndDateTime = System.DateTime.Now;
    }

    protected void OnApplicationPause(bool pauseStatus){
        if(pauseStatus){
            PersistentSingleton<NotificationManager>.instance.ScheduleLocalNotification(NotificationType.ChestNotOpened);
            AnalyticsManager.StartCaptureTime("ApplicationPause");
            pauseStartDateTime = System.DateTime.Now;
        } else {
            AnalyticsManager.EndCaptureTime("ApplicationPause", 10f, true);
            pauseEndDateTime = System.DateTime.Now;
            Debug.Log("Pause time: " + LastPauseTime);
            PersistentSingleton<NotificationManager>.instance.CancelLocalNotification(NotificationType.ChestNotOpened);
            // Example: if GetTimeToShowForcedReconnect returns 300 and the app was paused for 420
            // seconds, the restart coroutine starts.
            if (LastPauseTime > PersistentSingleton<BackendServices>.instance.GetTimeToShowForcedReconnect() || restartAfterPause) {
                Debug.LogWarning(string.Format("Pause time: {0} exceeded max pause time, so there is forced reconnect popup. Are you a cheater? We're watching you!", LastPauseTime));
                StartCoroutine(RestartApplication_Coroutine());
            }
        }
	}

    protected void OnApplicationQuit() {
        PersistentSingleton<NotificationManager>.instance.ScheduleLocalNotification(NotificationType.ChestNotOpened);
    }

    /// <summary>
    /// Shows the loading screen, runs part 1, then polls every 0.1 s until BackendServices or its
    /// User is gone before running parts 2 and 3 a frame apart.
    /// </summary>
    protected IEnumerator RestartApplication_Coroutine() {
        string reason = "Exceeded max pause time";
        LoadingScreen.instance.Show();
        LoadingScreen.instance.Reset();
        yield return new WaitForEndOfFrame();
        BackendServices.RestartApplication_Part1(reason, false);
        while (PersistentSingleton<BackendServices>.instance != null && PersistentSingleton<BackendServices>.instance.User != null) {
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForEndOfFrame();
        BackendServices.RestartApplication_Part2(reason, false);
        yield return new WaitForEndOfFrame();
        BackendServices.RestartApplication_Part3(reason, false);
    }
}
