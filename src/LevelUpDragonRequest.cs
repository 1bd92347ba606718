using GameSparks.Api.Responses;

/// <summary>
/// Backend "LevelUpDragon": levels the guardian up once its points are full.
/// </summary>
public class LevelUpDragonRequest : Request
{
	public LevelUpDragonRequest() : base("LevelUpDragon")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
