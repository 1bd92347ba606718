using System;
using Core.Enums;
using Foundation;

/// <summary>
/// Tells the player why the battle could not start (the BattleFailReason); closing it runs the
/// callback given with the reason (back to the base).
/// </summary>
public class GUICommonCantStartBattle : GUIBasePopupWindow
{
	private const string REASON_KEY_PREFIX = "CANT_START_BATTLE_";

	private Action onClose;

	private BattleFailReason reason;
	public BattleFailReason Reason
	{
		get { return reason; }
		private set
		{
			reason = value;
			NotifyProperty("Reason", Reason);
		}
	}

	private string message;
	public string Message
	{
		get { return message; }
		private set
		{
			message = value;
			NotifyProperty("Message", Message);
		}
	}

	/// <summary>
	/// Shows the message for the reason, e.g. key CANT_START_BATTLE_ENEMYPROTECTED.
	/// </summary>
	public void OnPvpFail(BattleFailReason reason, Action onClose)
	{
		this.onClose = onClose;
		Reason = reason;
		Message = LocalizationService.Instance.Get(REASON_KEY_PREFIX + reason.ToString().ToUpper());
		Show();
	}

	public void OnOKButtonClick()
	{
		Action callback = onClose;
		onClose = null;
		Hide();
		if (callback != null)
		{
			callback();
		}
	}
}
