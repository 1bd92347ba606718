/// <summary>
/// Tells the player that Game Center could not be reached, so the account cannot be linked.
/// </summary>
public class GUICommonSocialUnableToConnectToGC : GUIBasePopupWindow
{
	public void OnOKButtonClick()
	{
		Hide();
	}
}
