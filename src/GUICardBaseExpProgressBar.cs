using Foundation.Databinding;

/// <summary>
/// The experience bar under a card: how full it is (0 to 1) and the text on it.
/// </summary>
public class GUICardBaseExpProgressBar : ObservableBehaviour
{
	private float progress;
	private string progressText;

	public float Progress
	{
		get { return progress; }
		private set
		{
			progress = value;
			NotifyProperty("Progress", Progress);
		}
	}

	public string ProgressText
	{
		get { return progressText; }
		private set
		{
			progressText = value;
			NotifyProperty("ProgressText", ProgressText);
		}
	}

	public void SetProgressProgress(float progress)
	{
		Progress = progress < 0f ? 0f : progress > 1f ? 1f : progress;
	}

	public void SetProgressText(string text)
	{
		ProgressText = text;
	}
}
