/*
 * Connects the player's Game Center or Google Play Games identity to the game's backend account
 * and keeps the related PlayerPrefs flags in step. Awake adds one platform component, and
 * platform-specific steps such as login, account checks and achievements are handed to it.
 * WaitForLogin_Coroutine authenticates through Social.localUser with ProcessAuthentication as the
 * callback, which passes success to the platform and failure to OnSocialLoginFailed.
 * OnSocialLoginSuccess asks the backend whether the social ID is already linked and then links it
 * or logs in, while OnSocialLoginFailed falls back to a plain backend login. The warning popup
 * handlers and UnlinkSocialAccount change the persisted flags that steer later logins.
 */
using UnityEngine;
using System;
using System.Collections;
using Foundation;
using GameAnalyticsSDK;
using System.Linq;
using Core.InGameModels;

public class SocialManager : PersistentSingleton<SocialManager>
{
    /// <summary>
    /// PlayerPrefs flag set to 1 when the user accepts linking, so ShowWarningPopup then skips the
    /// popup; it is reset to 0 when the backend login fails or the account is unlinked.
    /// </summary>
    public const string linkWithSocialAccountKey = "SOCIAL_ACCOUNT_LOGIN";
    /// <summary>
    /// Set to 1 after a failed Game Center authentication and back to 0 after a successful one or
    /// an unlink.
    /// </summary>
    public const string userFailedToLoginToGameCenter = "USER_GC_FAIL";
    /// <summary>
    /// Flag to store if user canceled Social connect
    /// </summary>
    public const string wasSocialWarningCanceled = "SOCIAL_WARNING_CANCELED";
    /// <summary>
    /// Set to 1 by UnlinkSocialAccount and cleared again on the next successful social
    /// authentication.
    /// </summary>
    public const string wasSocialAccountUnlinked = "SOCIAL_ACCOUNT_UNLINKED";

    /// <summary>
    /// Platform component added in Awake; this class delegates login, account checks and
    /// achievement updates to it.
    /// </summary>
    public SocialPlatform currentPlatform;

    /// <summary>
    /// Set only in Awake and used for the Game Center and leaderboard checks in this class; on
    /// platforms other than iOS and Android it keeps the enum's default value.
    /// </summary>
    private SocialPlatformType currentPlatformType;

    private bool displayWarning;
    /// <summary>
    /// Set by ShowWarningPopup; when a later backend login succeeds it makes
    /// OnGamesparksLoginSucces drop the backend user and reload or restart, and is then cleared.
    /// </summary>
    private bool wasSocialWarning;
    /// <summary>
    /// Set when the backend confirms a linked social account and cleared by UnlinkSocialAccount;
    /// one of the two ways IsLoggedInToGSUsingSocial can become true.
    /// </summary>
    private bool isLoggedInGameSparksUsingSocial;
    private bool wasAplicationPaused;
    /// <summary>
    /// Guards Login against re-entry; OnSocialLoginSuccess and OnSocialLoginFailed clear it.
    /// </summary>
    private bool isLoginInProgress;
    /// <summary>
    /// Remembered from the last Login call so that ShowLoginFailed shows the message only when that
    /// caller asked for it.
    /// </summary>
    private bool showFloatingTextOnFail;
    /// <summary>
    /// Kept so that a restart triggered after the warning popup can name its reason.
    /// </summary>
    private string lastWarningPopupReason;

    public event Action<bool> OnPlayerLoginStatusChanged;
    public event Action<bool> OnGameSparksLoginStatusChanged;

    public GameObject debugMenu;

	public bool IsLoginInProgress {
		get {
			return isLoginInProgress;
		}

		set {
			isLoginInProgress = value;
		}
	}

	#region PUBLIC_INTERFACE

	/// <summary>
	/// Current social platform
	/// </summary>
	public SocialPlatformType CurrentPlatformType {
        // Read from the platform component, whereas the checks in this class use the
        // currentPlatformType field set in Awake.
        get {
            return currentPlatform.CurrentPlatformType;
        }
    }

    public string UserID {
        get {
            return currentPlatform.UserID;
        }
    }

    private string SocialId {
		get {
			return currentPlatform.SocialId;
		}
	}

    public bool IsLoggedIn {
        get {
            return Social.localUser.authenticated;
        }
    }

    /// <summary>
    /// True only while Social.localUser is authenticated and either the link flag is set or the
    /// stored social ID equals the platform user ID; with both IDs equal to the same value it is
    /// true even before the flag is set.
    /// </summary>
    public bool IsLoggedInToGSUsingSocial {
        get {
            return Social.localUser.authenticated && (isLoggedInGameSparksUsingSocial || ( SocialId != null && SocialId == UserID));
        }
    }

    /// <summary>
    /// Starts a social login through the platform component; the flags passed in are kept for the
    /// failure handlers.
    /// </summary>
    public void Login(bool loginFromMenu = false, bool showFloatingTextOnFail = false)
    {
        this.showFloatingTextOnFail = showFloatingTextOnFail;
        Debug.Log("[Social] TRYING TO LOGIN TO SOCIAL PLATFORM");

        // A second call while a login is running is dropped rather than queued.
        if(isLoginInProgress)
        {
            Debug.LogWarning("[Social] Login in progress");
            return;
        }
        isLoginInProgress = true;

        if (IsLoggedInToGSUsingSocial)
        {
            return;
        }

        if (loginFromMenu)
        {
            //remove socialWarningCanceled flag if user decides to login again from the menu
            PlayerPrefsManager.SetInt(wasSocialWarningCanceled, 0);
            PlayerPrefsManager.Save();
            wasAplicationPaused = false;
        }

        currentPlatform.Login(loginFromMenu);        
    }    

    /// <summary>
    /// Waits until the end of the frame, then authenticates through Social.localUser and routes the
    /// result to ProcessAuthentication.
    /// </summary>
    public IEnumerator WaitForLogin_Coroutine()
    {        
        GameFlowAnalyser.RegisterFlowPoint("Social login");
        Debug.LogWarning("[Social] WaitForLogin_Coroutine");
        yield return new WaitForEndOfFrame();        
		Social.localUser.Authenticate(ProcessAuthentication);
    }

    #region SuccessOrFailHandlers

    /// <summary>
    /// Success goes to the platform component; failure runs OnSocialLoginFailed. The analytics flow
    /// point is closed in both cases.
    /// </summary>
    public void ProcessAuthentication(bool success)
    {
        Debug.LogWarning("[Social] ProcessAuthentication. Success: " + success);
        if (success)
        {
            currentPlatform.ProcessAuthenticationSuccess();            
        }
        else
        {
            Debug.LogWarning("[Social] Failed authentication: ");
            OnSocialLoginFailed();
        }
        GameFlowAnalyser.RegisterEndFlowPoint("Social login", true);
    }

    /// <summary>
    /// Clears the unlinked flag, reports the login, and then links or logs in through the backend
    /// depending on whether the user declined the warning earlier.
    /// </summary>
    public void OnSocialLoginSuccess()
    {
        Debug.LogWarning("[Social] User authenticated in social services");
        Debug.LogWarning("[Social] UserID " + UserID);
        Debug.LogWarning("[Social] Local user SocialID " + SocialId);
        if (User.LocalUser != null)
            Debug.LogWarning("[Social] Local user ID " + User.LocalUser.UserId);

        PlayerPrefsManager.SetInt(wasSocialAccountUnlinked, 0);
        PlayerPrefsManager.Save();

        if (OnPlayerLoginStatusChanged != null)
        {
            OnPlayerLoginStatusChanged(true);
        }

        if (currentPlatformType == SocialPlatformType.GameCenter)
        {
            PlayerPrefsManager.SetInt(userFailedToLoginToGameCenter, 0);
            PlayerPrefsManager.Save();
        }

        // The declined flag is 0 unless OnSocialLoginWarningNo stored 1; a declined user skips
        // linking and gets a plain backend login.
        if (PlayerPrefsManager.GetInt(wasSocialWarningCanceled, 0) == 0 )
        {            
            // An unknown social ID or a failed lookup both lead to LoginToGamesparks; a known one
            // is checked by the platform component.
            BackendServices.instance.FindSocialAccountId(CurrentPlatformType, UserID, ( user => {
                if(user == null )
                {
                    Debug.LogWarning("[Social] social account not linked");
                    StartCoroutine(LoginToGamesparks());
                }
                else
                {                    
                    currentPlatform.CheckIfUserExistInGS();
                }
            }), () =>
            {
                Debug.LogWarning("[Social] FindSocialAccountId failed login to GS");
                StartCoroutine(LoginToGamesparks());
            });            
        }
        else
        {
			BackendServices.instance.LoginUser();
		}
        // Cleared once the backend lookup has started, before its callbacks run.
        isLoginInProgress = false;
    }

    /// <summary>
    /// Records Game Center failures; with a local player the status event and optional message are
    /// shown, otherwise the backend login goes ahead without the social account.
    /// </summary>
    public void OnSocialLoginFailed()
    {
        Debug.LogWarning("[Social] Failed to authenticate in social services");
        if (currentPlatformType == SocialPlatformType.GameCenter)
        {
            PlayerPrefsManager.SetInt(userFailedToLoginToGameCenter, 1);
            PlayerPrefsManager.Save();
        }

        if (Player.LocalPlayer != null)
        {
			if (OnPlayerLoginStatusChanged != null)
			{
				OnPlayerLoginStatusChanged(false);
			}
			ShowLoginFailed();
		}
        else
        {
            BackendServices.instance.LoginUser();
        }
        isLoginInProgress = false;
    }

	/// <summary>
	/// Shows the platform's localized failure text in red, only when the last Login call asked for
	/// it.
	/// </summary>
	private void ShowLoginFailed()
	{
		if (!showFloatingTextOnFail) return;
		FloatingText.instance.Show(LocalizationService.Instance.Get(currentPlatform.LoginFailedStringID), Color.red);
	}

	#endregion

	/// <summary>
	/// Marks the account as linked, logs in to the backend and reports the new link status.
	/// </summary>
	public void UserInExistInDB()
    {
        Debug.Log("[Social] social account linked! ");
        isLoggedInGameSparksUsingSocial = true;       
		BackendServices.instance.LoginUser();

        if (OnGameSparksLoginStatusChanged != null)
        {
            OnGameSparksLoginStatusChanged(true);
        }           
    }

    /// <summary>
    /// Records the reason, then either shows the popup or, when the user already accepted linking,
    /// goes straight to the platform's Yes step; both paths set wasSocialWarning.
    /// </summary>
    public void ShowWarningPopup(string reason = null)
    {
        lastWarningPopupReason = (!reason.IsNotNullOrEmpty()) ? "undefinded" : reason;

        if (GUICommon.instance == null)
        {
            Debug.LogWarning("[Social] Unable to show socialWarningPopup because GUICommon is null");
            return;
        }

        // A value of 0 means the user has not accepted linking yet.
        if (PlayerPrefsManager.GetInt(linkWithSocialAccountKey,0) == 0)
        {
            Debug.Log("[Social] Show socialWarningPopup");
            wasSocialWarning = true;
            GUICommon.instance.socialWarningPopup.Show();
        }else
        {
            Debug.Log("[Social] SocialWarningPopup accepted");
            wasSocialWarning = true;
            currentPlatform.OnSocialWarningYes();
        }
    }

    /// <summary>
    /// Sends the social ID to the backend for the local user; both outcomes are only logged.
    /// </summary>
    public void SetUserSocialID()
    {
        if (User.LocalUser == null)
        {
            Debug.Log("[Social] FAILED TO ADD USER ID TO DB: user null or social ID empty");
            return;
        }

        BackendServices.instance.AddUserSocialID(()=> 
        {
            Debug.Log("[Social] USER ID LOGGED TO DB");
            
        }, ()=> 
        {
            Debug.Log("[Social] FAILED TO ADD USER ID TO DB");
        });
    }

    /// <summary>
    /// Replaces the backend password with a random GUID in "N" form, 32 hex digits with no hyphens,
    /// and only after that succeeds disconnects the service and resets all four flags.
    /// </summary>
    public void UnlinkSocialAccount()
    {
        if(!IsLoggedInToGSUsingSocial)
        {
            Debug.Log("[Social] User not linked");
            return;
        }

        Debug.Log("[Social] UnlinkSocialAccount!!!");
        BackendServices.instance.ChangePassword(Guid.NewGuid().ToString("N"), () =>
        {
            Debug.Log("[Social] PW OK. UNLINK");
            BackendServices.instance.DisconnectGameService(currentPlatformType);
            PlayerPrefsManager.SetInt(wasSocialWarningCanceled, 0);
            PlayerPrefsManager.SetInt(wasSocialAccountUnlinked, 1);
            PlayerPrefsManager.SetInt(linkWithSocialAccountKey, 0);
            PlayerPrefsManager.SetInt(userFailedToLoginToGameCenter, 0);
            PlayerPrefsManager.Save();
            // Both stored platform IDs are cleared, whichever platform was linked.
            User.LocalUser.GameCenterId = null;
            User.LocalUser.GooglePlayId = null;
            
            isLoggedInGameSparksUsingSocial = false;
            if (OnGameSparksLoginStatusChanged != null)
            {
                OnGameSparksLoginStatusChanged(false);
            }
            //NOTE: Hack for DownloadLocaluser in DownloadMenuData since login fails after disconnection - logs out user
            BackendServices.instance.User = null;
            // While the loading screen is up a fresh backend login is enough; otherwise the app
            // restarts.
            if(LoadingScreen.instance.IsVisible)
            {
                BackendServices.instance.LoginUser();
            }
            else
            {
                BackendServices.RestartApplication(null, true);
            }
            
        }, (error) => {
            Debug.Log("[Social] UNABLE TO CHANGE PASS: " + error);
        });

    }

    /// <summary>
    /// Waits one frame and lets the platform log in to the backend with the two handlers below.
    /// </summary>
    public IEnumerator LoginToGamesparks()
    {
        Debug.Log("[Social] LoginToGamesparks");
        yield return new WaitForEndOfFrame();        
        currentPlatform.LoginToGamesparks(OnGamesparksLoginSucces, OnGamesparksLoginFailed);
    }

    /// <summary>
    /// Stores the social ID first; the status event and the reload run only after the backend
    /// accepts it, and a rejection is treated as a failed login.
    /// </summary>
    private void OnGamesparksLoginSucces()
    {
        Debug.Log("[Social] User authenticated in Gamesparks");
        isLoggedInGameSparksUsingSocial = true;
        
		BackendServices.instance.AddUserSocialID(()=> 
		{
			Debug.Log("[Social] USER ID LOGGED TO DB");

			if (OnGameSparksLoginStatusChanged != null)
			{
				OnGameSparksLoginStatusChanged(true);
			}
            
            // After the warning popup the backend user is dropped and reloaded, or the app
            // restarts with the popup reason.
            if (wasSocialWarning)
            {
                wasSocialWarning = false;
                //NOTE: Hack for DownloadLocaluser in DownloadMenuData since login fails after disconnection - logs out user
                BackendServices.instance.User = null;
                if (LoadingScreen.instance.IsVisible)
                {
                    BackendServices.instance.LoginUser();
                    AchievementManager.instance.UpdateSocialAchievements();
                }
                else
                {
                    BackendServices.RestartApplication("Social warning " + lastWarningPopupReason, true);
                }
            }
            else
            {
                BackendServices.instance.LoginUser();
                AchievementManager.instance.UpdateSocialAchievements();
            }
		}, ()=> 
		{
			Debug.Log("[Social] FAILED TO ADD USER ID TO DB");
            OnGamesparksLoginFailed(wasSocialWarning);
		});  
    }

    /// <summary>
    /// Falls back to a plain backend login when no local user exists yet, and resets the accepted
    /// flag so the warning popup is shown again next time.
    /// </summary>
    private void OnGamesparksLoginFailed(bool wasOverridePopup)
    {
        Debug.Log("[Social] Failed to login in Gamesparks");
        if (User.LocalUser == null)
        {
            BackendServices.instance.LoginUser();
        }

        if (OnGameSparksLoginStatusChanged != null)
        {
            OnGameSparksLoginStatusChanged(false);
        }

        PlayerPrefsManager.SetInt(linkWithSocialAccountKey, 0);
        PlayerPrefsManager.Save();

		ShowLoginFailed();
    }

    /// <summary>
    /// Stores acceptance so later ShowWarningPopup calls skip the popup, then continues the
    /// platform's linking step.
    /// </summary>
    public void OnSocialLoginWarningYes()
    {
        Debug.Log("[Social] OnSocialLoginWarningYes");
        PlayerPrefsManager.SetInt(linkWithSocialAccountKey, 1);
        PlayerPrefsManager.Save();        
        currentPlatform.OnSocialWarningYes();
        
    }    

    /// <summary>
    /// Stores the refusal so OnSocialLoginSuccess skips linking until a login from the menu or an
    /// unlink clears it, then logs in without the social account.
    /// </summary>
    public void OnSocialLoginWarningNo()
    {
        Debug.Log("[Social] OnSocialLoginWarningNo");
        if (OnGameSparksLoginStatusChanged != null)
        {
            OnGameSparksLoginStatusChanged(false);
        }
        PlayerPrefsManager.SetInt(wasSocialWarningCanceled, 1);
        PlayerPrefsManager.Save();
		BackendServices.instance.LoginUser();
    }

    /// <summary>
    /// Ignored while Social.localUser is not authenticated; the stage increase defaults to one.
    /// </summary>
    public void IncreaseAchievementScore(AchievementInitData achievementType, int achievementStageIncrease = 1)
    {       
        if (!IsLoggedIn) return;
        currentPlatform.IncreaseAchievementScore(achievementType, achievementStageIncrease);
    }

    #endregion

    #region UNITY_INTERFACE
    /// <summary>
    /// Shown only for Game Center and Google Play Games.
    /// </summary>
    public void ShowLeaderboardsUI()
    {
        if(currentPlatformType == SocialPlatformType.GameCenter || currentPlatformType == SocialPlatformType.GooglePlayGameServices)
        {
            Social.ShowLeaderboardUI();
            Debug.Log("Leaderboard UI shown!");
        }
    }

    public void ShowAchievementsUI()
    {
        if (currentPlatformType == SocialPlatformType.GameCenter || currentPlatformType == SocialPlatformType.GooglePlayGameServices)
        {
            // Also requires the stored social ID to match the platform user ID.
            if (IsLoggedIn && SocialId == UserID)
            {
                Social.ShowAchievementsUI();
                Debug.Log("Achievements UI shown!");
            }
        }
    }

	#endregion

	protected override void Awake ()
    {
        base.Awake();

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            currentPlatformType = SocialPlatformType.GameCenter;
            currentPlatform = gameObject.AddComponent<PrimeGCSocialPlatform>();
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            currentPlatformType = SocialPlatformType.GooglePlayGameServices;
            currentPlatform = gameObject.AddComponent<GPGSSocialPlatform>();

			// Activate the Google Play Games platform
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
            // Makes Google Play Games the active Social platform, so Social.localUser calls go
            // through it.
            GooglePlayGames.PlayGamesPlatform.Activate();
        }else
        {
            currentPlatform = gameObject.AddComponent<EditorSocialPlatform>();
        }
    }

    protected void Start ()
    {
    }

    /// <summary>
    /// iOS always tries to log in; Android logs in only when the local user already has a Google
    /// Play ID, so User.LocalUser must be set on Android.
    /// </summary>
    protected void Initialize()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("[Social] Logging in on start GC");
            Login();
        } else if (Application.platform == RuntimePlatform.Android && !string.IsNullOrEmpty(User.LocalUser.GooglePlayId))
        {
            Debug.Log("[Social] Logging in on start GPGS");
            Login();
        }
    }

    /// <summary>
    /// A pause sets wasAplicationPaused, and Login from the menu clears it.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        Debug.Log("[Social] App unpause");
        if (pause)
        {
            wasAplicationPaused = true;
        }
        else 
        {            
            if (currentPlatformType == SocialPlatformType.GameCenter && 
                !PopupWindow.instance.IsAfkOrDCPopupShown &&
                Application.platform != RuntimePlatform.WindowsEditor &&
                Application.platform != RuntimePlatform.OSXEditor &&
                SocialId != null )
            {
            }
        }
    }

    /// <summary>
    /// Deletes the four keys here plus the platform's own keys, then saves once.
    /// </summary>
    public void ResetPlayerPrefs()
    {
        PlayerPrefsManager.DeleteKey(linkWithSocialAccountKey);
        PlayerPrefsManager.DeleteKey(userFailedToLoginToGameCenter);
        PlayerPrefsManager.DeleteKey(wasSocialWarningCanceled);
        PlayerPrefsManager.DeleteKey(wasSocialAccountUnlinked);
        currentPlatform.ResetPlayerPrefs();
        PlayerPrefsManager.Save();
    }

    public void ShowAchievementsDebug()
    {
        debugMenu.SetActive(true);
        // The true argument also finds an inactive Canvas; it is given the GUI camera to render
        // with.
        Canvas debugMenuCanvas = debugMenu.GetComponentInChildren<Canvas>(true);
        debugMenuCanvas.worldCamera = GUICommon.instance.GetCamera();
    }

    public void HideAchievementDebug()
    {
        debugMenu.SetActive(false);
    }

    /// <summary>
    /// Only logs the achievement type.
    /// </summary>
    public void ReportAchievementDebug(Core.Enums.AchievementType achievement)
    {
        Debug.Log("[Social] ReportAchievementDebug " + achievement);
    }
}
