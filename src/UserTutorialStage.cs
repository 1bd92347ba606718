using Core.Enums;

/// <summary>
/// Stages of the user's tutorial progress (User.TutorialStage) that the start-up screens check
/// for: Start is where a new user is, before the first battle.
/// </summary>
public static class UserTutorialStage
{
	public const TutorialStageType Start = TutorialStageType.Start;
}
