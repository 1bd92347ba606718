using System;

/// <summary>
/// Warns that the chosen opponent has no chest to steal; attacking anyway runs the callback given
/// when it was shown (the caller hides it).
/// </summary>
public class GUICommonTargetPlayerHasNoChest : GUIBasePopupWindow
{
	private Action onAccept;

	public void ShowAndRegisterCallback(Action onAccept)
	{
		this.onAccept = onAccept;
		Show();
	}

	public void OnAcceptButtonClick()
	{
		if (onAccept != null)
		{
			onAccept();
		}
	}

	public void OnCancelButtonClick()
	{
		Hide();
	}

	public override void SilentHide()
	{
		base.SilentHide();
		onAccept = null;
	}
}
