using GameSparks.Api.Responses;

/// <summary>
/// Backend "RespawnDragon": brings a stunned guardian back.
/// </summary>
public class RespawnDragonRequest : Request
{
	public RespawnDragonRequest() : base("RespawnDragon")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
