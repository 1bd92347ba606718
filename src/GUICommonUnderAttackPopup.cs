using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shown when login is refused because the player's base is being attacked right now: since when
/// the attack runs (counted up each second) and the player's level. The game retries the login by
/// itself.
/// </summary>
public class GUICommonUnderAttackPopup : GUIBasePopupWindow
{
	private DateTime battleStartTime;
	private Coroutine timerCoroutine;

	private int userLevel;
	public int UserLevel
	{
		get { return userLevel; }
		private set
		{
			userLevel = value;
			NotifyProperty("UserLevel", UserLevel);
		}
	}

	private string attackTimeText;
	public string AttackTimeText
	{
		get { return attackTimeText; }
		private set
		{
			attackTimeText = value;
			NotifyProperty("AttackTimeText", AttackTimeText);
		}
	}

	/// <summary>
	/// battleStartTime is in UTC, as the server sends it.
	/// </summary>
	public void Show(DateTime battleStartTime, int currentUserLevel)
	{
		this.battleStartTime = battleStartTime;
		UserLevel = currentUserLevel;
		UpdateAttackTime();
		Show();
	}

	public override void SilentShow()
	{
		base.SilentShow();
		if (timerCoroutine != null)
		{
			StopCoroutine(timerCoroutine);
		}
		timerCoroutine = StartCoroutine(Timer());
	}

	public override void SilentHide()
	{
		if (timerCoroutine != null)
		{
			StopCoroutine(timerCoroutine);
			timerCoroutine = null;
		}
		base.SilentHide();
	}

	public void OnOKButtonClick()
	{
		Hide();
	}

	private IEnumerator Timer()
	{
		var wait = new WaitForSeconds(1f);
		while (true)
		{
			UpdateAttackTime();
			yield return wait;
		}
	}

	private void UpdateAttackTime()
	{
		double seconds = (TimeManager.CurrentUTCTime - battleStartTime).TotalSeconds;
		AttackTimeText = TimeFormatter.GetPrettyTimeFormat((float)(seconds > 0 ? seconds : 0), 2);
	}
}
