/*
 * Drives a mobile settings screen as a view model in which each public property stores its value
 * and passes its name and new value to NotifyProperty. Initialize fills texts and toggles from
 * GameSettings, QualityManager, localization and the web config. Show refreshes Facebook and
 * social-platform link state and subscribes to the social login event, which Hide removes. Sound
 * toggles and language take effect at once, but the quality slider only records selectedQuality
 * until SaveChanges forces it or CancelChanges restores the current quality. Server browsing and
 * the restart-on-change flow come from SettingsPanel.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using Foundation;


public class MobileSettingsPanel : SettingsPanel
{
    [Header("References")]
    public GUIBuildCouldNotConnectPopup couldNotConnectPopup;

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
            // Every setter in this class follows one pattern: store the field, then call
            // NotifyProperty with the property's own name and the new value, and a new bindable
            // property should follow it too.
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
            // Setting the toggle also rewrites FacebookStatusText, so Show, the toggle handler and
            // the login callback keep the two in step without setting the text themselves.
            FacebookStatusText = (_facebookToggleValue ? "CONNECTED" : "DISCONNECTED");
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

    private bool socialPlatformValue;
    public bool SocialPlatformValue
    {
        get
        {
            return socialPlatformValue;
        }
        set
        {
            socialPlatformValue = value;
            NotifyProperty("SocialPlatformValue", SocialPlatformValue);
        }
    }

    private string socialPlatformText;
    public string SocialPlatformText
    {
        get
        {
            return socialPlatformText;
        }
        set
        {
            socialPlatformText = value;
            NotifyProperty("SocialPlatformText", SocialPlatformText);
        }
    }

    private string socialPlatformTitleText;
    public string SocialPlatformTitleText
    {
        get
        {
            return socialPlatformTitleText;
        }
        set
        {
            socialPlatformTitleText = value;
            NotifyProperty("SocialPlatformTitleText", SocialPlatformTitleText);
        }
    }

    private bool isIntialized;

    /// <summary>
    /// Quality picked on the slider but not yet applied; it differs from QualityManager.GameQuality
    /// exactly when there is an unsaved quality change, which HasQualityChanged, SaveChanges and
    /// CancelChanges rely on.
    /// </summary>
    private Quality selectedQuality;

    public override void Initialize()
    {
        base.Initialize();

        PlayerIdText = string.Format(LocalizationService.Instance.Get("SETTINGS_PLAYER_ID"), User.LocalUser.UserId);

        // base.Initialize has already chosen selectedServer from the previously stored forced
        // code; storing the config's server code here means later server-change checks compare
        // that selection against the config's code.
        PlayerPrefsManager.instance.SetForcedServerCode(GameWebConfig.instance.Data.serverCode);
        ServerText = string.Format(LocalizationService.Instance.Get("SETTINGS_SERVER"), GameWebConfig.instance.Data.serverCode);
        VersionText = string.Format(LocalizationService.Instance.Get("SETTINGS_VERSION"), Application.version);

        MusicToggleValue = GameSettings.instance.IsMusicOn();

        MusicStatusText = MusicToggleValue ? LocalizationService.Instance.Get("OTHER_ON") : LocalizationService.Instance.Get("OTHER_OFF");

        SfxToggleValue = GameSettings.instance.IsSfxOn();
        SfxStatusText = SfxToggleValue ? LocalizationService.Instance.Get("OTHER_ON") : LocalizationService.Instance.Get("OTHER_OFF");

        selectedQuality = QualityManager.instance.GameQuality;
        // The slider holds the enum's integer value, so a Quality whose value is 2 puts the slider
        // at 2.0; OnQualitySliderValueChanged casts the other way.
        QualityValue = (int)selectedQuality;

        CurrentLanguageText = LocalizationService.Instance.Language.Name;

        isIntialized = true;
    }

    public override void Show()
    {
        FacebookToggleValue = FriendsManager.instance.FBLoggedIn;
        
        if (SocialManager.instance.CurrentPlatformType == SocialPlatformType.GameCenter)
        {
            SocialPlatformTitleText = "GAME CENTER";
        }
        else if (SocialManager.instance.CurrentPlatformType == SocialPlatformType.GooglePlayGameServices)
        {
            SocialPlatformTitleText = "GOOGLE PLAY";
        }
        else
        {
            SocialPlatformTitleText = "NONE";
        }

        SocialPlatformValue = SocialManager.instance.IsLoggedInToGSUsingSocial;
        SocialPlatformText = SocialPlatformValue ? "LINKED" : "UNLINKED";

        // Subscribed on every Show and removed in Hide; since += adds the handler again each time,
        // Show and Hide must stay paired or OnSocialStatusChanged would run more than once per
        // event.
        SocialManager.instance.OnGameSparksLoginStatusChanged += OnSocialStatusChanged;
        base.Show();

        // Tries an automatic Facebook login when the local user has a stored Facebook id but is
        // not logged in; OnFBLogincallback then sets the toggle from the result.
        if (!FriendsManager.instance.FBLoggedIn && User.LocalUser.FacebookId.IsNotNullOrEmpty())
        {
            FriendsManager.instance.FBLogIn(OnFBLogincallback);
        }
    }

    public override void Hide()
    {
        base.Hide();
        SocialManager.instance.OnGameSparksLoginStatusChanged -= OnSocialStatusChanged;
    }

    public void OnMusicToggleChanged()
    {
        MusicToggleValue = !MusicToggleValue;

        MusicStatusText = MusicToggleValue ? "ON" : "OFF";

        // MuteMusic takes the opposite of the toggle: toggle on means not muted.
        GameSettings.instance.MuteMusic(!MusicToggleValue);
    }

    public void OnSFXToggleChanged()
    {
        SfxToggleValue = !SfxToggleValue;

        SfxStatusText = SfxToggleValue ? "ON" : "OFF";

        GameSettings.instance.MuteSfx(!SfxToggleValue);
    }

    public void OnFacebookToggleChanged()
    {
        // A checked toggle means logged in, so a click logs out and re-reads FBLoggedIn instead of
        // assuming the logout worked; an unchecked toggle starts a login and stays unchanged until
        // OnFBLogincallback delivers the result.
        if (FacebookToggleValue)
        {
            FriendsManager.instance.FBLogOut();
            FacebookToggleValue = FriendsManager.instance.FBLoggedIn;
        }
        else
        {
            FriendsManager.instance.FBLogIn(OnFBLogincallback);
        }        
    }

    public void OnQualitySliderValueChanged(float value)
    {
        // Only records the choice, and the int cast truncates toward zero, so a slider value of
        // 1.7 becomes (Quality)1; nothing is applied until SaveChanges.
        selectedQuality = (Quality)((int)value);
    }

    public override void SaveChanges()
    {
        // Forces the slider's quality only when it differs from the current game quality, so
        // saving with no change leaves QualityManager untouched.
        if(HasQualityChanged())
        QualityManager.instance.SetForceQuality(selectedQuality);
    }

    public override void CancelChanges(Action callback)
    {
        // Resets both the pending selection and the slider to the quality in force, so
        // HasQualityChanged then returns false; the callback below runs either way and must not be
        // null.
        if (HasQualityChanged())
        {
            selectedQuality = QualityManager.instance.GameQuality;
            QualityValue = (int)selectedQuality;
        }
        callback.Invoke();
    }

    public void OnLanguageButtonClick()
    {
        LocalizationService.Instance.Language = LanguageInfo.All.Next(LocalizationService.Instance.Language);
        CurrentLanguageText = LocalizationService.Instance.Language.Name;
    }

    public void OnRestoreButtonClick()
    {
        PurchaseManager.instance.RestorePurchases(OnPurchasesRestored);
    }

    public void GetNextServerName()
    {
        // Only moves the pending selection through the base class's server list and refreshes
        // ServerName; the stored server changes only through CheckServerChange.
        selectedServer = servers.Next(selectedServer);
        SetServerName();
    }

    public void GetPreviousServerName()
    {
        selectedServer = servers.Back(selectedServer);
        SetServerName();
    }

    public void OnSocialPlatformToggleChanged()
    {
        // When unlinked, a click starts a social login and shows a notice, and the link state
        // updates later through OnSocialStatusChanged; when linked, it unlinks only if
        // SocialManager also reports IsLoggedIn, otherwise the click does nothing.
        if (SocialPlatformValue == false)
        {
            Debug.Log("Trying to Login to game center");
            SocialManager.instance.Login(true, true);
            FloatingText.instance.Show("Logging in...", Color.red);
        }
        else if (SocialManager.instance.IsLoggedIn == true)
        {
            SocialManager.instance.UnlinkSocialAccount();
        }
    }

    public void OnSocialStatusChanged(bool isLoggedIn)
    {
        SocialPlatformValue = isLoggedIn;
        SocialPlatformText = SocialPlatformValue ? "LINKED" : "UNLINKED";
    }

    /// <summary>
    /// Completes both the manual login from the toggle and the automatic one from Show.
    /// </summary>
    private void OnFBLogincallback(bool isLoggedIn)
    {
        FacebookToggleValue = isLoggedIn;
    }

    protected override bool CheckPlatformSpecificChanges()
    {
        return HasQualityChanged();
    }

    private bool HasQualityChanged()
    {
        return QualityManager.instance.GameQuality != selectedQuality;
    }

    private void OnPurchasesRestored()
    {
        FloatingText.instance.Show("Purchases restored!", Color.green);
    }
}
