using GameSparks.Api.Responses;

/// <summary>
/// Backend "TrainingDragon": trains the guardian.
/// </summary>
public class TrainingDragonRequest : Request
{
	public TrainingDragonRequest() : base("TrainingDragon")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
