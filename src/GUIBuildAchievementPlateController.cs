using Foundation.Databinding;

/// <summary>
/// The achievements badge of the main menu: how many achievements have a reward waiting; the
/// badge shows only when there is at least one.
/// </summary>
public class GUIBuildAchievementPlateController : ObservableBehaviour
{
	private int indicatorValue;

	public int IndicatorValue
	{
		get { return indicatorValue; }
		private set
		{
			indicatorValue = value;
			NotifyProperty("IndicatorValue", IndicatorValue);
			NotifyProperty("IsIndicatorVisible", IsIndicatorVisible);
		}
	}

	public bool IsIndicatorVisible
	{
		get { return indicatorValue > 0; }
	}

	public void SetIndicatorValue(int value)
	{
		IndicatorValue = value;
	}
}
