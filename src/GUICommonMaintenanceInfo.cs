/// <summary>
/// The banner counting down to a server maintenance: shown with ShowTimer, refreshed with the
/// seconds left, hidden when maintenance starts.
/// </summary>
public class GUICommonMaintenanceInfo : GUIViewModel
{
	private int secondsLeft;
	public int SecondsLeft
	{
		get { return secondsLeft; }
		private set
		{
			secondsLeft = value;
			NotifyProperty("SecondsLeft", SecondsLeft);
		}
	}

	private string timerText;
	public string TimerText
	{
		get { return timerText; }
		private set
		{
			timerText = value;
			NotifyProperty("TimerText", TimerText);
		}
	}

	public void ShowTimer()
	{
		Show();
	}

	public void HideTimer()
	{
		Hide();
	}

	public void UpdateTimer(int secondsLeft)
	{
		SecondsLeft = secondsLeft > 0 ? secondsLeft : 0;
		TimerText = TimeFormatter.GetPrettyTimeFormat(SecondsLeft, 3);
	}
}
