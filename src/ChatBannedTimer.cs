/*
 * Shows how long a chat ban has left and can run a callback when the ban is over. One of the two
 * Refresh overloads picks the mode. The date overload counts down to a stored DateTime and
 * recomputes against DateTime.Now every frame. The seconds overload counts down a float by
 * Time.deltaTime. Both overloads fetch the localized texts, draw the first frame at once and then
 * switch on Update. Update formats the time through one of the GetTimerText overloads and stops
 * itself when the time is up.
 */
using System;
using TMPro;
using UnityEngine;

public class ChatBannedTimer : MonoBehaviour
{
	private const string CHAT_BANNED_TIMER_KEY = "CHAT_BANNED_POPUP_TIMER";
	
	private const string PERMA_BAN_KEY = "CHAT_BANNED_POPUP_TIMER_PERMABAN";
	public const string PERMA_BAN_STRING = "perma";
	
	/// <summary>
	/// Runs once when the timer reports it has ended. If it is null, Update never stops and keeps
	/// redrawing the text.
	/// </summary>
	private System.Action onFinishCallback = null;
	
	public TextMeshProUGUI timerText = null;
	
	private bool doUpdate = false;
	private bool fromSeconds = false;
	/// <summary>
	/// Seconds left in seconds mode. Refresh(ChatBannedData) sets it to -1, and date mode never
	/// reads it.
	/// </summary>
	private float timeLeft;
	/// <summary>
	/// Localized format string. The time text is put into its {0} placeholder.
	/// </summary>
	private string timerLocalization;
	private string permaBanLocalization;
	DateTime bannedTill;
	
	void Update()
	{
		if (!doUpdate)
		{
			return;
		}
		
		bool isTimerEnded = false;
		
		#region Time update
		if (fromSeconds)
		{
			timeLeft -= Time.deltaTime;
			// Clamping at zero makes the last frames read "0s ". TotalSeconds then reaches zero,
			// so the timer counts as ended.
			if (timeLeft < 0f)
			{
				timeLeft = 0f;
			}
			
			string timeParam;
			isTimerEnded = this.GetTimerText(out timeParam, timeLeft);
			// The perma marker replaces the whole sentence with the perma-ban text instead of
			// filling the format string.
			if (timeParam == PERMA_BAN_STRING)
			{
				this.timerText.text = permaBanLocalization;	
			}
			else{
				this.timerText.text = string.Format(timerLocalization, timeParam);
			}
		}
		else
		{
			string timeParam;
			isTimerEnded = this.GetTimerText(out timeParam);
			if (timeParam == PERMA_BAN_STRING)
			{
				this.timerText.text = permaBanLocalization;	
			}
			else{
				this.timerText.text = string.Format(timerLocalization, timeParam);
			}
		}
		#endregion
		
		#region Time finishes
		// doUpdate is cleared before the callback, so the callback runs only once. It may then
		// call Refresh again to restart the timer.
		if (isTimerEnded && onFinishCallback != null)
		{
			this.doUpdate = false;
			this.onFinishCallback();
		}
		#endregion
	}
	
	/// <summary>
	/// Only stores the callback. Refresh is what starts the countdown.
	/// </summary>
	public void Init(System.Action onFinishCallback)
	{
		this.onFinishCallback = onFinishCallback;
	}
	
	public void Refresh(ChatBannedData banData)
	{
		if (banData == null)
		{
			// A null ban leaves the current text and mode untouched.
			return;
		}
		
		bannedTill = banData.date;

		// The texts are fetched again on every Refresh, so a language change takes effect on the
		// next refresh.
		this.timerLocalization = Foundation.LocalizationService.Instance.Get(CHAT_BANNED_TIMER_KEY);
		this.permaBanLocalization = Foundation.LocalizationService.Instance.Get(PERMA_BAN_KEY);
		
		string timeParam;
		bool isEnded = this.GetTimerText(out timeParam);
		if (timeParam == PERMA_BAN_STRING)
		{
			this.timerText.text = permaBanLocalization;	
		}
		else{
			this.timerText.text = string.Format(timerLocalization, timeParam);
		}
		
		this.fromSeconds = false;
		this.timeLeft = -1f;
		this.doUpdate = true;
	}
	
	/// <summary>
	/// Works like the date overload but counts down from banTime seconds. The first frame uses the
	/// full value before any deltaTime is taken off.
	/// </summary>
	public void Refresh(float banTime)
	{
		this.timerLocalization = Foundation.LocalizationService.Instance.Get(CHAT_BANNED_TIMER_KEY);
		this.permaBanLocalization = Foundation.LocalizationService.Instance.Get(PERMA_BAN_KEY);
		
		string timeParam;
		bool isEnded = this.GetTimerText(out timeParam, banTime);
		if (timeParam == PERMA_BAN_STRING)
		{
			this.timerText.text = permaBanLocalization;	
		}
		else{
			this.timerText.text = string.Format(timerLocalization, timeParam);
		}
		
		this.fromSeconds = true;
		this.timeLeft = banTime;
		this.doUpdate = true;
	}
	
	/// <summary>
	/// Returns whether to treat the timer as ended. Any span of one day or more shows only the
	/// day count and is not treated as ended. The format is minutes and
	/// seconds below an hour, for example "5m 3s ".
	/// </summary>
	private bool GetTimerText(out string text, float timeLeft)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(timeLeft);
		
		string result = string.Empty;
		int xDate = Mathf.Abs(timeSpan.Days);
		// Any span over 360 days reports the perma marker and returns true. Update handles this
		// like an ended timer.
		if(timeSpan.TotalDays > 360 )
		{
			text = PERMA_BAN_STRING;
			return true;
		}
		if (xDate > 0)
		{
			result = xDate + "d ";
			text = result;
			return timeSpan.TotalSeconds <= 0;
		}
		
		// Only the largest unit is shown from hours up. For example, 5400 s is 1h 30m, which shows
		// as "1h ". Minutes and seconds are joined only below an hour, so 45 s shows as "45s ".
		xDate = Mathf.Abs(timeSpan.Hours);
		if (xDate > 0)
		{
			result = xDate + "h ";
			text = result;
			return timeSpan.TotalSeconds <= 0;
		}
		
		xDate = Mathf.Abs(timeSpan.Minutes);
		if (xDate > 0)
		{	
			result += xDate + "m ";
		}
		
		xDate = Mathf.Abs(timeSpan.Seconds);
		
		result += xDate + "s ";
		text = result;
		return timeSpan.TotalSeconds <= 0;
	}
	
	private bool GetTimerText(out string text)
	{
		// Once the ban date has passed, the span stays zero. The text then becomes "0s " and the
		// method returns true.
		TimeSpan timeSpan = new TimeSpan();
		if (bannedTill > DateTime.Now)
		{
			timeSpan = bannedTill - DateTime.Now;
		}
		else
		{
			text = "N/A";
		}
		
		string result = string.Empty;
		int xDate = Mathf.Abs(timeSpan.Days);
		if(timeSpan.TotalDays > 360 )
		{
			text = PERMA_BAN_STRING;
			return true;
		}
		if (xDate > 0)
		{
			result = xDate + "d ";
			text = result;
			return timeSpan.TotalSeconds <= 0;
		}
		
		xDate = Mathf.Abs(timeSpan.Hours);
		if (xDate > 0)
		{
			result = xDate + "h ";
			text = result;
			return timeSpan.TotalSeconds <= 0;
		}
		
		xDate = Mathf.Abs(timeSpan.Minutes);
		if (xDate > 0)
		{	
			result += xDate + "m ";
		}
		
		xDate = Mathf.Abs(timeSpan.Seconds);
		
		result += xDate + "s ";
		text = result;
		return timeSpan.TotalSeconds <= 0;
	}
}
