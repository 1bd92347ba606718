/*
 * Reacts to server maintenance notices. OnServerMaintenance restarts the application at once when
 * maintenance is about to begin. Otherwise it shows an approaching-maintenance popup once the
 * message start time is reached and the GUIBuild singleton exists, then counts down to the
 * maintenance start and restarts. OnLoginMaintenance instead shows an under-maintenance popup
 * whose callback requests the current user again.
 */
using Core.InitData;
using System;
using System.Collections;
using UnityEngine;

public class ServerMaintenanceManager : PersistentSingleton<ServerMaintenanceManager>
{
    ServerMaintenanceData data;

    public void OnServerMaintenance(ServerMaintenanceData maintenanceData)
    {
        // Null or already finished notices are ignored; the stored data is read later by the
        // coroutines.
        if (maintenanceData == null || maintenanceData.TimeLeftToEnd <= 0)
        {
            return;
        }
        data = maintenanceData;

        // Less than one unit left before the start is treated as maintenance having begun.
        if (maintenanceData.TimeLeftToStart < 1)
        {
            BackendServices.RestartApplication("Maintenance started, time left to start: " + maintenanceData.TimeLeftToStart, true);
        }
        else if (TimeManager.CurrentUTCTime > data.MessageStartDate)
        {
            HandleShowApproachingMaintenanceWindow();
        }
        else
        {
            StartCoroutine(WaitToShowApproachingMaintenanceWindow());

        }
    }

    public void OnLoginMaintenance()
    {
        ShowUnderMaintenanceWindow();
    }

    void HandleShowApproachingMaintenanceWindow()
    {
        if(Singleton<GUIBuild>.instance != null)
        {
            ShowApproachingMaintenanceWindow();
        }
        else
        {
            // The popup needs GUIBuild, so showing it waits until that singleton appears.
            StartCoroutine(WaitForGUIBuildToShowMainentnaceInfo());
        }
    }

    IEnumerator WaitToShowApproachingMaintenanceWindow()
    {
        yield return new WaitUntil(() => TimeManager.CurrentUTCTime > data.MessageStartDate);
        HandleShowApproachingMaintenanceWindow();
    }

    IEnumerator WaitForGUIBuildToShowMainentnaceInfo()
    {
        yield return new WaitUntil(() => Singleton<GUIBuild>.instance != null);
        ShowApproachingMaintenanceWindow();
    }

    void ShowUnderMaintenanceWindow()
    {
        PopupWindow.instance.ShowPopup(PopupCase.UnderMaintenance, () => { PersistentSingleton<BackendServices>.instance.ReGetCurrentUser(); }, null, null, true);
    }

    void ShowApproachingMaintenanceWindow()
    {
        var msg = PopupWindow.instance.Get(PopupCase.ApproachingMaintenance);
        msg.textContent = "Maintanance starts in\n" + TimeFormatter.GetPrettyTimeFormat(data.TimeLeftToStart, 3);
        PopupWindow.instance.ShowPopup(msg, true);
        PersistentSingleton<GUICommon>.instance.maintenanceInfo.ShowTimer();
        StartCoroutine(CheckMaintenanceTime());
    }

    IEnumerator CheckMaintenanceTime()
    {
        var wait = new WaitForSeconds(0.01f);
        // Each pass recomputes the seconds left, truncated to int (90.7 becomes 90), updates the
        // timer, and rewrites the popup text only while the approaching-maintenance popup is
        // shown.
        while (TimeManager.CurrentUTCTime < data.MaintenanceStartDate)
        {
            PersistentSingleton<GUICommon>.instance.maintenanceInfo.UpdateTimer((int)data.MaintenanceStartDate.Subtract(TimeManager.CurrentUTCTime).TotalSeconds);
            if (PopupWindow.instance.CurrentPopupMessage != null && PopupWindow.instance.CurrentPopupMessage.popupCase == PopupCase.ApproachingMaintenance)
            {
                PopupWindow.instance.CurrentPopupMessage.textContent = String.Format("Maintenance starts in: {0}", TimeFormatter.GetPrettyTimeFormat((int)data.MaintenanceStartDate.Subtract(TimeManager.CurrentUTCTime).TotalSeconds, 3));
            }
            yield return wait;
        }
        // The timer is hidden before restarting, and the restart itself waits for GUIBuild if it
        // is absent.
        PersistentSingleton<GUICommon>.instance.maintenanceInfo.HideTimer();
        StartCoroutine(OnMaintenanceStarted());
    }


    IEnumerator OnMaintenanceStarted()
    {
        if (Singleton<GUIBuild>.instance == null)
        {
            yield return new WaitUntil(() => Singleton<GUIBuild>.instance != null);
        }

        BackendServices.RestartApplication("Maintenance started", true);
    }
}
