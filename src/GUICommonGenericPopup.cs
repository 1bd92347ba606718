/// <summary>
/// The generic popup of PopupWindow: it shows one PopupMessage (title, text, image, buttons) and
/// runs the message's callback for the button pressed, then closes.
/// </summary>
public class GUICommonGenericPopup : GUIBasePopupWindow
{
	private PopupMessage currentPopupMessage;

	/// <summary>
	/// The message shown (or waiting in the popup queue to be shown); null once closed.
	/// </summary>
	public PopupMessage CurrentPopupMessage
	{
		get { return currentPopupMessage; }
		private set
		{
			currentPopupMessage = value;
			NotifyProperty("CurrentPopupMessage", CurrentPopupMessage);
		}
	}

	public void Show(PopupMessage popupMessage)
	{
		CurrentPopupMessage = popupMessage;
		Show();
	}

	public override void SilentHide()
	{
		base.SilentHide();
		CurrentPopupMessage = null;
	}

	public void OnOKClick()
	{
		PopupMessage message = currentPopupMessage;
		Hide();
		if (message != null)
		{
			message.OK();
		}
	}

	public void OnAcceptClick()
	{
		PopupMessage message = currentPopupMessage;
		Hide();
		if (message != null)
		{
			message.Accept();
		}
	}

	public void OnCancelClick()
	{
		PopupMessage message = currentPopupMessage;
		Hide();
		if (message != null)
		{
			message.Cancel();
		}
	}

	public void OnCloseClick()
	{
		PopupMessage message = currentPopupMessage;
		Hide();
		if (message != null)
		{
			message.Close();
		}
	}
}
