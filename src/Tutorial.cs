using Core.Enums;

/// <summary>
/// Tutorial states as the first-time hints check them: TutorialStatesData.TutorialStages.FINISHED
/// is the stage a user has once the tutorial is through.
/// </summary>
public static class Tutorial
{
	public static class TutorialStatesData
	{
		public static class TutorialStages
		{
			public const TutorialStageType FINISHED = TutorialStageType.Finish;
		}
	}
}
