/*
 * Signs the player in through Google Play Games and passes the resulting server auth code to the
 * backend. Login either starts Play Games authentication, when a local player or a stored Google
 * Play id exists, or falls back to a plain backend login. Authentication runs
 * AuthenticateGameService and then OnAuthenticated, which starts a coroutine that waits for the
 * backend session before it requests the server auth code. OnServerAuthCodeRetrieved stores that
 * code in authCode and reports success to the social manager. LoginToGamesparks and
 * CheckIfUserExistInGS later send the stored code, so they depend on that earlier fetch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InGameModels;

public class GPGSSocialPlatform : SocialPlatform
{
    public override SocialPlatformType CurrentPlatformType { get { return SocialPlatformType.GooglePlayGameServices; } }
    public override string UserID { get { return Social.localUser.id; } }
    public override string SocialId { get { return User.LocalUser == null ? null : User.LocalUser.GooglePlayId; } }
    public override string LoginFailedStringID { get { return unableToConnectGPGS; } }

    public const string unableToConnectGPGS = "FT_SOCIAL_UNABLE_CONNECT_GPGS";

    public string authCode;
    /// <summary>
    /// When non-empty, LoginToGamesparks sends this instead of authCode; nothing in this class
    /// assigns it.
    /// </summary>
    public string externalTestAuthCode;

    private int achievementStageIncrease;

    public override void Login(bool loginFormMenu = true)
    {
        // Either check is enough: an existing player or a known Google Play id goes through Play
        // Games authentication, otherwise the backend login runs without it.
        if (Player.LocalPlayer != null || SocialId != null)
        {
            AuthenticateGameService();
        }
        else
        {
            Debug.LogWarning("[Social] Login Android");
            PersistentSingleton<BackendServices>.instance.LoginUser();
        }
    }

    public override void ProcessAuthenticationSuccess()
    {
        socialManager.OnSocialLoginSuccess();
    }

    public override void LoginToGamesparks(Action successCallback, Action<bool> failCallback)
    {
        Debug.Log("[Social] LoginToGamesparks GPGS");
        // A loaded user who has not finished the tutorial is not connected at all, and neither
        // callback is invoked in that case.
        if (User.LocalUser != null && !User.LocalUser.TutorialFinished)
        {
            Debug.Log("[Social] User did not completed tutorial");
        }
        else if(string.IsNullOrEmpty(externalTestAuthCode))
            PersistentSingleton<BackendServices>.instance.GooglePlayConnect(authCode, successCallback, failCallback, false, true);
        else
            PersistentSingleton<BackendServices>.instance.GooglePlayConnect(externalTestAuthCode, successCallback, failCallback, false, true);
    }

    public override void CheckIfUserExistInGS()
    { 
        // Sends the same stored authCode as LoginToGamesparks but with the two trailing flags
        // swapped; success marks the user as existing in the database.
        PersistentSingleton<BackendServices>.instance.GooglePlayConnect(authCode, () => socialManager.UserInExistInDB(), (bool showWarningPopup) =>
        {
            // The failure flag decides between asking the player to override the existing account
            // and failing the login outright.
            if (showWarningPopup == true)
            {
                Debug.Log("[Social] trying to show override account popup");
                socialManager.ShowWarningPopup("Override account popup");
            }
			else
            {
                Debug.Log("[Social] NOTAUTHENTICATED - no override account popup");
                socialManager.OnSocialLoginFailed();
            }
        }, true, false);
    }

    public override void OnSocialWarningYes()
    {
        // A fresh server auth code is requested before the backend login is retried, since the
        // retry sends authCode.
        GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode(OnServerAuthCodeRetrievedAfterSocialWarning);
    }

    public override void IncreaseAchievementScore(AchievementInitData achievement, int currentTier)
    {
        // Each tier carries its own Google Play id, so currentTier must be a valid index into
        // tiers.
        string googlePlayId = achievement.tiers[currentTier].googlePlayId;
        Debug.Log("[Social] reporting achievement: " + achievement.achievementType.ToString() + " " + googlePlayId);
        // Reporting 100 percent unlocks the tier's achievement in one call; the callback only logs
        // the outcome.
        GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(googlePlayId, 100f, success =>
        {
            if (!success)
            {
                Debug.LogWarning("[Social]Failed to increment achievement " + achievement.achievementType.ToString());
            }
            else
            {
                Debug.Log("[Social] successfuly reported: " + achievement.achievementType.ToString());
            }
        });
    }

    public override void ResetPlayerPrefs()
    {
        // The pref key reuses the same constant that LoginFailedStringID returns.
        PlayerPrefsManager.DeleteKey(unableToConnectGPGS);
        PlayerPrefsManager.Save();
    }

    public void AuthenticateGameService()
    {
        Debug.Log("[Social] Play Games platform Initialize.");

        // Default client configuration; InitializeInstance and Activate must run before
        // Instance.Authenticate.
        var config =
         new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();

        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        GooglePlayGames.PlayGamesPlatform.Activate();
        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(OnAuthenticated);
    }

    public void OnAuthenticated(bool success)
    {
        Debug.Log("[Social] Play Games platform Authenticate. IsSuccess?: " + success);
        // Continued in a coroutine so the auth code is not requested before the backend session
        // exists.
        StartCoroutine(WaitForGSandContinue(success));
    }

    private System.Collections.IEnumerator WaitForGSandContinue(bool success)
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        // Polls once per frame, reusing one WaitForEndOfFrame, until the backend reports logged in
        // and not disconnected; if that never happens the coroutine keeps waiting.
        while (!PersistentSingleton<BackendServices>.instance.IsLoggedIn || PersistentSingleton<BackendServices>.instance.IsDisconnected)
        {
            yield return wait;
        }

        // The Play Games result is only acted on after the wait, so a failure is also reported
        // only once the backend is connected.
        if (success)
        {
            Debug.Log("[Social] Requesting AuthCode:");
            GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode(OnServerAuthCodeRetrieved);
        }
        else
        {
            socialManager.OnSocialLoginFailed();
        }
        yield break;
    }

    void OnServerAuthCodeRetrieved(GooglePlayGames.BasicApi.CommonStatusCodes statusCode, string authCode)
    {
        Debug.Log(string.Format("[Social] statusCode: {0}", statusCode));
        Debug.Log(string.Format("[Social] authCode received: {0}", !string.IsNullOrEmpty(authCode)));
        // The code is stored and success reported whatever the status code; only whether a code
        // arrived is logged, not its value.
        this.authCode = authCode;
        socialManager.ProcessAuthentication(true);
    }

    void OnServerAuthCodeRetrievedAfterSocialWarning(GooglePlayGames.BasicApi.CommonStatusCodes statusCode, string authCode)
    {
        Debug.Log(string.Format("[Social] statusCode: {0}", statusCode));
        Debug.Log(string.Format("[Social] authCode received: {0}", !string.IsNullOrEmpty(authCode)));
        this.authCode = authCode;
        // Started on socialManager, so the login coroutine runs on that object rather than on this
        // component.
        socialManager.StartCoroutine(socialManager.LoginToGamesparks());
    }

    public void GooglePlayLoginDebug()
    {
        Debug.Log("[Social] Play Games platform Initialize Debug");

        var config =
         new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                 .Build();

        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        Debug.Log("[Social] Play Games activate");
        GooglePlayGames.PlayGamesPlatform.Activate();
        Debug.Log("[Social] Play Games authenticate");
        // Authenticates only when not already signed in; otherwise LogAuthCodes is not reached
        // from here.
        if (!GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated())
        {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(LogAuthCodes);
        }
    }

    public void LogAuthCodes(bool auth = true)
    {
        Debug.Log("[Social] LogAuthCodes");
        if(auth)
        {
            // The access token is read once here and again on the game thread through
            // RunOnGameThread, and both reads are logged.
            String token = GooglePlayGames.PlayGamesPlatform.Instance.GetAccessToken();
            Debug.Log(string.Format("[Social] GetAccessToken: {0}", token));
            GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode(OnServerAuthCodeRetrievedDebug);
            GooglePlayGames.OurUtils.PlayGamesHelperObject.RunOnGameThread(() =>
            {
                token = GooglePlayGames.PlayGamesPlatform.Instance.GetAccessToken();
                Debug.Log("[Social] Access Token on ui thread:" + token);
            });
        }
        else
        {
            Debug.LogError("[Social] FAILED TO LogAuthCodes");
        }
    }

    public void OnServerAuthCodeRetrievedDebug(GooglePlayGames.BasicApi.CommonStatusCodes statusCode, string authCode)
    {
        Debug.Log(string.Format("[Social] statusCode: {0}", statusCode));
        Debug.Log(string.Format("[Social] authCode: {0}", authCode));
    }
}
