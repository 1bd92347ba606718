/*
 * Shared base for the settings panels: it holds the server list and the pending server selection,
 * and turns a confirmed change into a stored server code plus an application restart. Subclasses
 * supply save, cancel and their own change check, which CheckChanges combines with the server
 * check.
 */
using System.Linq;
using UnityEngine;
using Foundation;

public abstract class SettingsPanel:MenuViewModel
{
    private string serverName;
    public string ServerName
    {
        get
        {
            return serverName;
        }
        set
        {
            serverName = value;
            NotifyProperty("ServerName", ServerName);
        }
    }



    protected string selectedServer;
    protected string[] servers = { "EU", "NA", "AS" };

    public virtual void Initialize()
    {
        if (GameWebConfig.instance.Data.isLoadTestAvailable || GameWebConfig.instance.Data.serverCode == "LOADTEST")
        {
            // The load-test server is listed only when the config allows it or already uses it.
            servers = servers.Concat(new[] { "LOADTEST" }).ToArray();
        }

        // If the stored code is not in the list, selectedServer stays unset and an error is
        // logged.
        if (servers.Contains(PlayerPrefsManager.instance.GetForcedServerCode()))
        {
            selectedServer = PlayerPrefsManager.instance.GetForcedServerCode();
            SetServerName();
        }
        else
        {
            Debug.LogError("There is no server " + PlayerPrefsManager.instance.GetForcedServerCode() + " on server list in MobileSettingsPanel in options!", this);
        }
    }

    public abstract void SaveChanges();
    public abstract void CancelChanges(System.Action callback);

    public bool CheckChanges()
    {
        return HasServerChanged() || CheckPlatformSpecificChanges();
    }

    public void CheckServerChange(System.Action callback)
    {
        if (selectedServer != PlayerPrefsManager.instance.GetForcedServerCode())
        {
			
			// A different selection opens the ChangeServer popup with ChangeServer and callback as
			// its actions; an unchanged one just runs callback.
			PopupWindow.instance.ShowPopup(PopupCase.ChangeServer, null, ChangeServer, callback, true);      
        }
        else
        {
            callback.Invoke();
        }
    }

    protected abstract bool CheckPlatformSpecificChanges();

    protected void SetServerName()
    {
        // Builds a localization key per code, so "EU" looks up SETTINGS_SERVER_EU.
        ServerName = LocalizationService.Instance.Get("SETTINGS_SERVER_" + selectedServer.ToUpper());
    }

    private bool HasServerChanged()
    {
        return selectedServer != PlayerPrefsManager.instance.GetForcedServerCode();
    }

    private void ChangeServer()
    {
        BackendServices.instance.UnregisterFromPushNotifications(() => {
            // The new code is stored only after push unregistration completes, and then the
            // application restarts.
            PlayerPrefsManager.instance.SetForcedServerCode(selectedServer);
            
            BackendServices.RestartApplication("Server change", true);
        });        
    }
}
