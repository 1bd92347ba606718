/*
 * Keeps the desktop settings screen's bindable state, using the same store-then-NotifyProperty
 * setters as the mobile panel. Initialize closes every sub-panel, fills the identity, server and
 * version texts, and seeds the video and sound controls. Show refreshes Facebook state and may
 * start an automatic login. Most handlers either step through a list (languages, servers, screen
 * resolutions) with Foundation's Next and Back or forward a slider value to GameSettings. Server
 * changes still go through SettingsPanel's confirmation flow.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Foundation;

/// <summary>
/// Settings view model for desktop builds, with General, Video and Sound sub-panels. Volume sliders
/// and language apply at once, SaveChanges does nothing here, and CancelChanges only runs its callback.
/// </summary>
public class PCSettingsPanel : SettingsPanel
{
    private string musicStatusText;
    public string MusicStatusText
    {
        get
        {
            return musicStatusText;
        }
        set
        {
            musicStatusText = value;
            // Same setter pattern as the mobile panel: store the field, then call NotifyProperty
            // with the property's name and new value.
            NotifyProperty("MusicStatusText", musicStatusText);
        }
    }

    private string sfxStatusText;
    public string SfxStatusText
    {
        get
        {
            return sfxStatusText;
        }
        set
        {
            sfxStatusText = value;
            NotifyProperty("SfxStatusText", SfxStatusText);
        }
    }

    private string playerIdText;
    public string PlayerIdText
    {
        get
        {
            return playerIdText;
        }
        set
        {
            playerIdText = value;
            NotifyProperty("PlayerIdText", PlayerIdText);
        }
    }

    private string serverText;
    public string ServerText
    {
        get
        {
            return serverText;
        }
        set
        {
            serverText = value;
            NotifyProperty("ServerText", ServerText);
        }
    }

    private string versionText;
    public string VersionText
    {
        get
        {
            return versionText;
        }
        set
        {
            versionText = value;
            NotifyProperty("VersionText", VersionText);
        }
    }

    private bool musicToggleValue;
    public bool MusicToggleValue
    {
        get
        {
            return musicToggleValue;
        }
        set
        {
            musicToggleValue = value;
            NotifyProperty("MusicToggleValue", MusicToggleValue);
        }
    }

    private bool sfxToggleValue;
    public bool SfxToggleValue
    {
        get
        {
            return sfxToggleValue;
        }
        set
        {
            sfxToggleValue = value;
            NotifyProperty("SfxToggleValue", SfxToggleValue);
        }
    }

    private bool ambientOcclusionToggleValue;
    public bool AmbientOcclusionToggleValue
    {
        get
        {
            return ambientOcclusionToggleValue;
        }
        set
        {
            ambientOcclusionToggleValue = value;
            NotifyProperty("AmbientOcclusionToggleValue", AmbientOcclusionToggleValue);
        }
    }

    private float qualityValue;
    public float QualityValue
    {
        get
        {
            return qualityValue;
        }
        set
        {
            qualityValue = value;
            NotifyProperty("QualityValue", QualityValue);
        }
    }

    private string currentLanguageText;
    public string CurrentLanguageText
    {
        get
        {
            return currentLanguageText;
        }
        set
        {
            currentLanguageText = value;
            NotifyProperty("CurrentLanguageText", CurrentLanguageText);
        }
    }

    private string antiAliasingValueText;
    public string AntiAliasingValueText
    {
        get
        {
            return antiAliasingValueText;
        }
        set
        {
            antiAliasingValueText = value;
            NotifyProperty("AntiAliasingValueText", AntiAliasingValueText);
        }
    }

    /// <summary>
    /// The three sub-panel flags are independent: opening one does not clear another, so more than
    /// one can be true at once.
    /// </summary>
    private bool isGeneralPanelVisible;
    public bool IsGeneralPanelVisible
    {
        get
        {
            return isGeneralPanelVisible;
        }
        set
        {
            isGeneralPanelVisible = value;
            NotifyProperty("IsGeneralPanelVisible", IsGeneralPanelVisible);
        }
    }

    private bool isVideoPanelVisible;
    public bool IsVideoPanelVisible
    {
        get
        {
            return isVideoPanelVisible;
        }
        set
        {
            isVideoPanelVisible = value;
            NotifyProperty("IsVideoPanelVisible", IsVideoPanelVisible);
        }
    }

    private bool isSoundPanelVisible;
    public bool IsSoundPanelVisible
    {
        get
        {
            return isSoundPanelVisible;
        }
        set
        {
            isSoundPanelVisible = value;
            NotifyProperty("IsSoundPanelVisible", IsSoundPanelVisible);
        }
    }

    /// <summary>
    /// Integer slider position; OnShadersSliderChanged stores incoming values in shadersValue
    /// rather than here, so this property keeps whatever Initialize last set.
    /// </summary>
    private int shadersSliderValue;
    public int ShadersSliderValue
    {
        get
        {
            return shadersSliderValue;
        }
        set
        {
            shadersSliderValue = value;
            NotifyProperty("ShadersSliderValue", ShadersSliderValue);
        }
    }

    private string resolutionValueText;
    public string ResolutionValueText
    {
        get
        {
            return resolutionValueText;
        }
        set
        {
            resolutionValueText = value;
            NotifyProperty("ResolutionValueText", ResolutionValueText);
        }
    }

    /// <summary>
    /// The three volume properties seed the sliders in Initialize; their change handlers write to
    /// GameSettings and do not update these properties.
    /// </summary>
    private float masterSliderValue;
    public float MasterSliderValue
    {
        get
        {
            return masterSliderValue;
        }
        set
        {
            masterSliderValue = value;
            NotifyProperty("MasterSliderValue", MasterSliderValue);
        }
    }

    private float musicSliderValue;
    public float MusicSliderValue
    {
        get
        {
            return musicSliderValue;
        }
        set
        {
            musicSliderValue = value;
            NotifyProperty("MusicSliderValue", MusicSliderValue);
        }
    }

    private float sfxSliderValue;
    public float SfxSliderValue
    {
        get
        {
            return sfxSliderValue;
        }
        set
        {
            sfxSliderValue = value;
            NotifyProperty("SfxSliderValue", SfxSliderValue);
        }
    }

    /// <summary>
    /// Unlike the mobile panel, this setter does not touch FacebookStatusText, so each place that
    /// sets the toggle also sets the text itself.
    /// </summary>
    private bool _facebookToggleValue;
    public bool FacebookToggleValue
    {
        get
        {
            return _facebookToggleValue;
        }
        set
        {
            _facebookToggleValue = value;
            NotifyProperty("FacebookToggleValue", FacebookToggleValue);
        }
    }

    private string _facebookStatusText;
    public string FacebookStatusText
    {
        get
        {
            return _facebookStatusText;
        }
        set
        {
            _facebookStatusText = value;
            NotifyProperty("FacebookStatusText", FacebookStatusText);
        }
    }

    private bool isInitialized = false;

    #region PrivateVariables

    /// <summary>
    /// Current entry for the resolution arrows, starting at Screen.currentResolution; only
    /// SetSelectedResolution changes it, which keeps ResolutionValueText in step.
    /// </summary>
    private Resolution selectedResolution;
    /// <summary>
    /// Holds -1 until Initialize sets it to 0, then tracks the latest shaders slider value.
    /// </summary>
    private int shadersValue = -1;
    #endregion


    public override void Initialize()
    {
        base.Initialize();

        // Each Initialize starts with every sub-panel closed.
        IsGeneralPanelVisible = false;
        IsVideoPanelVisible = false;
        IsSoundPanelVisible = false; 

        PlayerIdText = string.Format(LocalizationService.Instance.Get("SETTINGS_PLAYER_ID"), User.LocalUser.UserId);

        // Stored after base.Initialize has already picked selectedServer from the previously
        // stored code, so later server-change checks compare that selection with the config's
        // code.
        PlayerPrefsManager.instance.SetForcedServerCode(GameWebConfig.instance.Data.serverCode);
        ServerText = string.Format(LocalizationService.Instance.Get("SETTINGS_SERVER"), GameWebConfig.instance.Data.serverCode);
        VersionText = string.Format(LocalizationService.Instance.Get("SETTINGS_VERSION"), Application.version);
        
        CurrentLanguageText = LocalizationService.Instance.Language.Name;

        // Ambient occlusion, anti-aliasing and shaders start from fixed values rather than from
        // any stored setting.
        AmbientOcclusionToggleValue = true;
        AntiAliasingValueText = "x2";

        shadersValue = 0;
        ShadersSliderValue = shadersValue;
        
        SetSelectedResolution(Screen.currentResolution);
        
        // Sliders start at the volumes GameSettings currently holds.
        MasterSliderValue = GameSettings.instance.MasterVolume;
        MusicSliderValue = GameSettings.instance.MusicVolume;
        SfxSliderValue = GameSettings.instance.SfxVolume;

        isInitialized = true;
    }

    public override void Show()
    {
        // Read on every Show so the toggle and its text reflect the login state when the panel
        // opens.
        FacebookToggleValue = FriendsManager.instance.FBLoggedIn;
        FacebookStatusText = FacebookToggleValue ? "CONNECTED" : "DISCONNECTED";


        base.Show();

        // Same automatic login as on mobile: attempted only when the user has a stored Facebook id
        // but FBLoggedIn is false.
        if (!FriendsManager.instance.FBLoggedIn && User.LocalUser.FacebookId.IsNotNullOrEmpty())
        {
            FriendsManager.instance.FBLogIn(OnFBLogincallback);
        }
    }

    public override void SaveChanges()
    {
    }

    public override void CancelChanges(Action callback)
    {
        // Nothing to revert on desktop; the callback still runs and must not be null.
        callback.Invoke();
    }

    public void OnAmbientOcclusionToggleChanged()
    {
        AmbientOcclusionToggleValue = !AmbientOcclusionToggleValue;
    }

    public void OnLeftLanguageButtonClicked()
    {
        // The left and right buttons step backward and forward through LanguageInfo.All; the
        // language switches at once and the label is re-read from it.
        LocalizationService.Instance.Language = LanguageInfo.All.Back(LocalizationService.Instance.Language);
        CurrentLanguageText = LocalizationService.Instance.Language.Name;
    }

    public void OnRightLanguageButtonClicked()
    {
        LocalizationService.Instance.Language = LanguageInfo.All.Next(LocalizationService.Instance.Language);
        CurrentLanguageText = LocalizationService.Instance.Language.Name;
    }

    public void OnRightServerButtonClicked()
    {
        // Moves only the pending server selection; the stored server changes through
        // SettingsPanel.CheckServerChange.
        selectedServer = servers.Next(selectedServer);
        SetServerName();
    }

    public void OnLeftServerButtonClicked()
    {
        selectedServer = servers.Back(selectedServer);
        SetServerName();
    }

    public void OnLeftAntialiasingButtonClicked()
    {
    }

    public void OnRightAntialiasingButtonClicked()
    {
    }

    public void OnShadersSliderChanged(int value)
    {
        shadersValue = value;
    }

    public void OnLeftResolutionButtonClicked()
    {
        // Steps through Screen.resolutions from the current selection with Foundation's Next,
        // while the right button uses Back.
        SetSelectedResolution(Foundation.EnumerableExt.Next(Screen.resolutions, selectedResolution));
    }

    public void OnRightResolutionButtonClicked()
    {
        SetSelectedResolution(Foundation.EnumerableExt.Back(Screen.resolutions, selectedResolution));
    }

    public void OnMasterSliderValueChanged(float value)
    {
        // Volume changes go straight to GameSettings, so SaveChanges and CancelChanges have
        // nothing to do for them.
        GameSettings.instance.SetMasterVolume(value);
    }

    public void OnMusicSliderValueChanged(float value)
    {
        GameSettings.instance.SetMusicVolume(value);
    }

    public void OnSfxSliderValueChanged(float value)
    {
        GameSettings.instance.SetSfxVolume(value);
    }

    public void OnFacebookToggleChanged()
    {
        // Logout re-reads FBLoggedIn instead of assuming success; login finishes later, and the
        // toggle and text update in OnFBLogincallback.
        if (FacebookToggleValue)
        {
            FriendsManager.instance.FBLogOut();
            FacebookToggleValue = FriendsManager.instance.FBLoggedIn;
            FacebookStatusText = FacebookToggleValue ? "CONNECTED" : "DISCONNECTED";
        }
        else
        {
            FriendsManager.instance.FBLogIn(OnFBLogincallback);
        }
    }

    private void OnFBLogincallback(bool isLoggedIn)
    {
        // Result of either login path; the toggle is set first and the status text is derived from
        // it.
        FacebookToggleValue = isLoggedIn;
        FacebookStatusText = FacebookToggleValue ? "CONNECTED" : "DISCONNECTED";
    }

    private void SetSelectedResolution(Resolution res)
    {
        selectedResolution = res;
        // Formats width and height, so 1920 and 1080 give "1920x1080".
        ResolutionValueText = string.Format("{0}x{1}", selectedResolution.width, selectedResolution.height);
    }

    protected override bool CheckPlatformSpecificChanges()
    {
        // Always false, so CheckChanges on desktop reflects only the server selection.
        bool hasChanges = false;

        return hasChanges;
    }

    #region Panels
    /// <summary>
    /// Each button only sets its own flag, and the matching back button clears it.
    /// </summary>
    public void OnGeneralButtonClicked()
    {
        IsGeneralPanelVisible = true;
    }

    public void OnVideoButtonClicked()
    {
        IsVideoPanelVisible = true;
    }

    public void OnSoundButtonClicked()
    {
        IsSoundPanelVisible = true;
    }

    public void OnGeneralBackButtonClicked()
    {
        IsGeneralPanelVisible = false;
    }

    public void OnVideoBackButtonClicked()
    {
        IsVideoPanelVisible = false;
    }

    public void OnSoundBackButtonClicked()
    {
        IsSoundPanelVisible = false;
    }
    #endregion
}
