/*
 * Implements the social platform over Game Center. Login either goes straight to the backend or
 * waits on the social manager's platform login. After authentication, a coroutine polls for Game
 * Center credentials and reports success or failure back to the social manager. Backend linking
 * goes through BackendServices.GameCenterConnect, and the fetched credentials are exposed through
 * GetCredentials; preference resets and achievement updates do nothing.
 */
using Core;
using Core.InitData;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GCSocialPlatform : SocialPlatform, IGCenerable
{
    public const string unableToConnectGC = "FT_SOCIAL_UNABLE_CONNECT_GC";

	public GameCenterUserCredentials GameCenterCredentialsInstance;

	public override SocialPlatformType CurrentPlatformType => SocialPlatformType.GameCenter;

    public override string UserID => Social.localUser.id;

    public override string SocialId => User.LocalUser?.GameCenterId;

	public override string LoginFailedStringID => unableToConnectGC;

    public override void Login(bool loginFormMenu = true)
    {
        // Skips Game Center and logs into the backend directly only when a stored failure flag
        // equals 1, the call did not come from the menu, and the local user has no Game Center id.
        // Any other case waits for the platform login.
        if(PlayerPrefsManager.GetInt("USER_GC_FAIL") == 1 && !loginFormMenu && this.SocialId == null)
        {
            Debug.LogWarning("[Social] Login GC [1]");
            BackendServices.instance.LoginUser();
        }
        else
        {
            Debug.LogWarning("[Social] Login GC[3]");
            StartCoroutine(socialManager.WaitForLogin_Coroutine());
        }
    }

    public override void ProcessAuthenticationSuccess()
    {
		Debug.LogWarning("[Social] Auth successful");
        // Credentials are fetched before success is reported to the social manager.
        StartCoroutine(this.GetGameCenterAditionalData());
    }

	public override void LoginToGamesparks(System.Action successCallback,System.Action<bool> failCallback)
    {
        Debug.Log("[Social] LoginToGamesparks GC");
        BackendServices.instance.GameCenterConnect(successCallback, failCallback, false, true);
    }

	public override void CheckIfUserExistInGS()
	{
		// When the account exists, the DB flow continues. On failure an override-account warning
		// is shown when the failure flag asks for it; otherwise the login failure is reported.
		BackendServices.instance.GameCenterConnect(() => {
			socialManager.UserInExistInDB();
		}, (showWarningPopup) => {
			if (!showWarningPopup)
			{
				socialManager.OnSocialLoginFailed();
				return;
			}
			Debug.Log("[Social] trying to show override account popup");
			socialManager.ShowWarningPopup("Override account popup");
		}, true, false);
	}

	public override void OnSocialWarningYes()
	{
        socialManager.StartCoroutine(socialManager.LoginToGamesparks());
	}

	public override void ResetPlayerPrefs()
	{}

    public override void IncreaseAchievementScore(AchievementInitData achievement, int currentTier)
    {
    }

	public GameCenterUserCredentials GetCredentials()
	{
		return GameCenterCredentialsInstance;
	}

	public IEnumerator GetGameCenterAditionalData()
	{
		Debug.Log("[Social] Getting wrapper credentials");
		GameCenterCredentialsInstance = new GameCenterUserCredentials();
		// Polls every 0.1 seconds for up to 20 tries, about two seconds, until the credentials
		// report a player id.
		int counter = 0;

		do
		{
			yield return new WaitForSeconds(.1f); 
            this.GameCenterCredentialsInstance.SetupCredentials();
			counter++;
		} while(counter < 20 && string.IsNullOrEmpty(this.GameCenterCredentialsInstance.PlayerID));

		// Reaching the try limit reports login failure and ends the coroutine without the success
		// call.
		if(counter >= 20)
		{
			Debug.LogWarning("[Social] Unable to retrive GC credentials");
            socialManager.OnSocialLoginFailed();
			yield break;
		}

        socialManager.OnSocialLoginSuccess();
    }
}
