/// <summary>
/// Asks the player whether to continue with the game account linked to the platform account
/// (SocialManager.ShowWarningPopup); the answer goes back to SocialManager.
/// </summary>
public class GUICommonSocialWarningPopup : GUIBasePopupWindow
{
	public void OnYesButtonClick()
	{
		Hide();
		PersistentSingleton<SocialManager>.instance.OnSocialLoginWarningYes();
	}

	public void OnNoButtonClick()
	{
		Hide();
		PersistentSingleton<SocialManager>.instance.OnSocialLoginWarningNo();
	}
}
