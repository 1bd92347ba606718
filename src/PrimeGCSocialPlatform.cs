/*
 * Signs the player in through Game Center, and falls back to a plain backend login when Game
 * Center was unlinked, failed before or does not answer in time. Login picks a path from persisted
 * prefs and pause flags. A successful Game Center sign-in then polls GameCenterUserCredentials
 * until a PlayerID appears, and only then reports success or failure to the social manager.
 * OnApplicationPause records pauses and resumes, and the timed coroutines read those flags to
 * decide whether to log in without Game Center or to persist the failure flag. Backend calls go
 * through GameCenterConnect and need no stored code.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core.Enums;

public class PrimeGCSocialPlatform : SocialPlatform, IGCenerable
{
    public override SocialPlatformType CurrentPlatformType { get { return SocialPlatformType.GameCenter; } }
    public override string UserID { get { return Social.localUser.id; } }
    public override string SocialId { get { return User.LocalUser == null ? null : User.LocalUser.GameCenterId; } }
    public override string LoginFailedStringID { get { return unableToConnectGC; } }

    public const string unableToConnectGC = "FT_SOCIAL_UNABLE_CONNECT_GC";
    public const string gameCenterNotEnabled = "FT_SOCIAL_LOGIN_TO_GC";

    /// <summary>
    /// Null until GetGameCenterAditionalData first runs; GetCredentials returns it as is.
    /// </summary>
    public GameCenterUserCredentials GameCenterCredentialsInstance;

    /// <summary>
    /// Seconds that both delayed-login coroutines wait before they check whether a user has loaded.
    /// </summary>
    public const int noLoginPopupWaitTime = 10;

    /// <summary>
    /// Set by OnApplicationPause and cleared by Login; together these flags let Login and
    /// LoginUserAfterGCCall tell an app switch apart from a sign-in attempt.
    /// </summary>
    private bool wasPauseEvent = false;
    private bool wasUnpasueEvent = false;
    /// <summary>
    /// Set when a delayed coroutine logged in without Game Center; LoginUserAfterGCCall then
    /// persists the failure flag.
    /// </summary>
    private bool wasLoggedWithoutGC = false;
    private bool wasMenuLogin;

    private string currentAchievementID;

    private int achievementStageIncrease;

    public override void Login(bool loginFormMenu = false)
    {
        wasMenuLogin = loginFormMenu;

        // After a pause, a non-menu login with no Game Center user is dropped and only the flags
        // are reset.
        if (wasPauseEvent && !loginFormMenu && UserID == null)
        {
            wasPauseEvent = false;
            wasUnpasueEvent = false;
            return;
        }

        wasPauseEvent = false;
        wasUnpasueEvent = false;

        // A menu login ignores both persisted prefs below and always tries Game Center.
        bool unlinked = PlayerPrefs.GetInt("SOCIAL_ACCOUNT_UNLINKED", 0) == 1;
        Debug.Log("[Social] was account unlinked: " + unlinked);
        if (unlinked && !loginFormMenu)
        {
            Debug.Log("[Social] user disconnected from GC from menu manually");
            PersistentSingleton<BackendServices> .instance.LoginUser();
        }
        else if (PlayerPrefsManager.GetInt("USER_GC_FAIL") == 1 && !loginFormMenu && SocialId == null)
        {
            Debug.LogWarning("[Social] Login Prime [1]");
            PersistentSingleton<BackendServices>.instance.LoginUser();
        }
        else
        {
            // Game Center's sign-in answers through ProcessAuthenticationSuccess or
            // ProcessAuthenticationFailure.
            Debug.LogWarning("[Social] Login Prime [2]");
            Social.localUser.Authenticate((success, error) => { if (success) ProcessAuthenticationSuccess(); else ProcessAuthenticationFailure(error); });
        }
    }

    public override void ProcessAuthenticationSuccess()
    {
        Debug.LogWarning("[Social] Auth successful");
        StartCoroutine(GetGameCenterAditionalData());
    }

    public override void LoginToGamesparks(Action successCallback, Action<bool> failCallback)
    {
        Debug.Log("[Social] LoginToGamesparks Prime");
        PersistentSingleton<BackendServices>.instance.GameCenterConnect(successCallback, failCallback, false, true);
    }

    public override void CheckIfUserExistInGS()
    {
        // The failure flag is ignored here; any failure shows the override-account popup.
        PersistentSingleton<BackendServices>.instance.GameCenterConnect(() => socialManager.UserInExistInDB(), (bool isOverridePopup) =>
        { 
            Debug.Log("[Social] trying to show override account popup");
            socialManager.ShowWarningPopup("Override account popup");
        }, true, false);
    }

    public override void IncreaseAchievementScore(AchievementInitData achievement, int currentTier)
    {
        // Only looks up and logs the tier's App Store id; currentTier must still be a valid index
        // into tiers.
        string iosId = achievement.tiers[currentTier].appStoreId;
        Debug.Log("[Social] reporting achievement: " + achievement.achievementType.ToString() + " " + iosId);
    }

    private void ProcessAuthenticationFailure(string error)
    {
        Debug.LogWarning("[Social] Auth failed: " + error);
        socialManager.OnSocialLoginFailed();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
            wasPauseEvent = true;
        else 
        {
            wasUnpasueEvent = true;
            // Each resume starts its own delayed check, so several resumes within ten seconds
            // queue several checks.
            StartCoroutine(LoginUserAfterPause());
        }
    }

    private System.Collections.IEnumerator LoginUserAfterPause()
    {
        yield return new WaitForSeconds(noLoginPopupWaitTime);

        // If a user loaded during the wait nothing happens; otherwise the backend login runs
        // without Game Center.
        if (User.LocalUser == null)
        {
            Debug.Log("[Social] Loging in user LoginUserAfterPause");
            PersistentSingleton<BackendServices>.instance.LoginUser();
            wasLoggedWithoutGC = true;
        }
    }

    private System.Collections.IEnumerator LoginUserAfterGCCall()
    {
        yield return new WaitForSeconds(noLoginPopupWaitTime);

        // A pause during the wait skips the backend login here.
        if (User.LocalUser == null && !wasPauseEvent)
        {
            Debug.Log("[Social] Loging in user LoginUserAfterGCCall");
            PersistentSingleton<BackendServices>.instance.LoginUser();
            wasLoggedWithoutGC = true;
        }
        else if ((wasLoggedWithoutGC && PlayerPrefsManager.GetInt("USER_GC_FAIL") == 0) || wasMenuLogin)
        {
            if (!wasUnpasueEvent)
            {
                if(wasMenuLogin)
                {
                    PersistentSingleton<GUICommon>.instance.socialUnableToConnectGCPopup.Show();
                }
                PlayerPrefsManager.SetInt("USER_GC_FAIL", 1);
                PlayerPrefsManager.Save();
                wasUnpasueEvent = false;
            }
        }

        // Cleared on every path, so a later non-menu login does not show the popup.
        wasMenuLogin = false;
    }

    public override void OnSocialWarningYes()
    {
        // No new credential is fetched before the retry, since GameCenterConnect takes no code.
        socialManager.StartCoroutine(socialManager.LoginToGamesparks());
    }

    public override void ResetPlayerPrefs()
    {
    }

    public GameCenterUserCredentials GetCredentials()
    {
        return GameCenterCredentialsInstance;
    }

    public System.Collections.IEnumerator GetGameCenterAditionalData()
    {
        Debug.Log("[Social] Getting wrapper credentials");
        GameCenterCredentialsInstance = new GameCenterUserCredentials();
        int counter = 0;
        // Polls every 0.1 s for at most 20 tries (about 2 s); a PlayerID found on the third try
        // leaves counter at 3 and reports success.
        do
        {
            yield return new WaitForSeconds(0.1f);
            GameCenterCredentialsInstance.SetupCredentials();
            counter++;
        }
        while (counter < 20 && string.IsNullOrEmpty(GameCenterCredentialsInstance.PlayerID));

        if (counter >= 20)
        {
            Debug.LogWarning("[Social] Unable to retrive GC credentials");
            socialManager.OnSocialLoginFailed();
        }
        else
        {
            socialManager.OnSocialLoginSuccess();
        }
    }

    #region MonoBehavior
    protected void Start()
    {
    }

    protected void OnDestroy()
    {
    }

    #endregion

}
