using UnityEngine;

/// <summary>
/// Asks the player to rate the game. Rating opens the store page, remembers the click and asks the
/// server for the rate-us reward; later just closes.
/// </summary>
public class GUICommonRateUsPopup : GUIBasePopupWindow
{
	public void OnRateButtonClick()
	{
		Hide();

		PersistentSingleton<PlayerPrefsManager>.instance.SetHasClickedRateUs(true);
		Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
		PersistentSingleton<BackendServices>.instance.GetRateUsReward(null, FloatingText.instance.ShowRequestFail);
	}

	public void OnLaterButtonClick()
	{
		Hide();
	}
}
