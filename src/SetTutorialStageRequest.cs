using Core.Enums;
using GameSparks.Api.Responses;

/// <summary>
/// Backend "SetTutorialStage": the tutorial stage the user goes on to. Once the server has it, the
/// user is on that stage; Finish ends the tutorial.
/// </summary>
public class SetTutorialStageRequest : Request
{
	private readonly TutorialStageType stage;

	public SetTutorialStageRequest(TutorialStageType stage) : base("SetTutorialStage")
	{
		this.stage = stage;
		AddAttribute("stage", (int)stage);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		User.LocalUser.TutorialStage = stage;
		if (stage == TutorialStageType.Finish)
		{
			User.LocalUser.TutorialFinished = true;
		}
		base.SuccessCallback(response);
	}
}
