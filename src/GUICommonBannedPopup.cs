/// <summary>
/// Tells the player the account is banned (login refused for that reason).
/// </summary>
public class GUICommonBannedPopup : GUIBasePopupWindow
{
	public void OnOKButtonClick()
	{
		Hide();
	}
}
