/*
 * Serves as the social platform in the editor. It reports no platform type and no user or social
 * id, sends login straight to the backend's LoginUser, and ignores achievements and preference
 * resets. Authentication success goes directly to the social manager's login-success handler.
 */
using Core;
using UnityEngine;

public class EditorSocialPlatform : SocialPlatform
{
    public const string unableToConnectSocial = "FT_SOCIAL_UNABLE_CONNECT_SOCIAL";

	public override SocialPlatformType CurrentPlatformType => SocialPlatformType.None;

    public override string UserID => null;

    public override string SocialId => null;

	public override string LoginFailedStringID => unableToConnectSocial;

    public override void Login(bool loginFormMenu = true)
	{
		Debug.LogWarning("[Social] login Editor");
		BackendServices.instance.LoginUser();
	}

    public override void ProcessAuthenticationSuccess()
    {
        socialManager.OnSocialLoginSuccess();
    }

	/// <summary>
	/// Does nothing, so neither callback is ever invoked.
	/// </summary>
	public override void LoginToGamesparks(System.Action successCallback,System.Action<bool> failCallback)
    {
		Debug.LogWarning("[Social] Nothing to do here");
	}

	public override void CheckIfUserExistInGS()
    {
        BackendServices.instance.LoginUser();
    }

	public override void OnSocialWarningYes()
    {
        socialManager.StartCoroutine(socialManager.LoginToGamesparks());
	}

    public override void ResetPlayerPrefs()
    {
    }

	public override void IncreaseAchievementScore(AchievementInitData achievement, int currentTier)
	{
		Debug.Log("No achievements on PC");
	}
}
