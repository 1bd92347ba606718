/*
 * Confirmation popup that shows a colored title and runs one of two stored callbacks when a button
 * is pressed. While it is open, Esc is routed to Hide, and Hide hands Esc back to
 * GUIBuild.HandleEsc. Closing it with Esc runs neither callback.
 */
using UnityEngine;

using System;

public class GUIBuildClanActionPopup : GUIBasePopupWindow
{
	private Action onConfirmCallback;
	private Action onCancelCallback;
	/// <summary>
	/// Unity rich-text color tags; {0} receives the title, red for warnings.
	/// </summary>
	private const string WARNING_COLOR = "<color=#ff0000ff>{0}</color>";
	private const string NORMAL_COLOR = "<color=#481e05ff>{0}</color>";

	private string popupTitle;
	public string PopupTitle
	{
		get { return popupTitle; }
		set { popupTitle = value; NotifyProperty("PopupTitle", PopupTitle); }
	}


	public void ShowAndRegisterCallback(string title, bool isWarning, Action confirmAction, Action cancelAction = null)
	{
		if (isWarning)
		{
			PopupTitle = string.Format(WARNING_COLOR, title);
		}
		else
		{
			PopupTitle = string.Format(NORMAL_COLOR, title);
		}

		onConfirmCallback = confirmAction;
		onCancelCallback = cancelAction;
		Show();

		PersistentSingleton<InputManager>.instance.RegisterEscAction(Hide);
	}

	public override void Hide()
	{
		base.Hide();
		PersistentSingleton<InputManager>.instance.RegisterEscAction(GUIBuild.instance.HandleEsc);
	}

	public void OnConfirmButtonClick()
	{
		if (null != onConfirmCallback)
		{
			onConfirmCallback();
			// Cleared after the call so a later click cannot run it again.
			onConfirmCallback = null;
		}
		Hide();
	}

	public void OnCancelButtonClick()
	{
		if (null != onCancelCallback)
		{
			onCancelCallback();
			onCancelCallback = null;
		}
		Hide();
	}

    protected override void OnDisable()
    {
        // Drops both stored callbacks whenever the popup is disabled.
        onConfirmCallback = null;
        onCancelCallback = null;
    }
}
