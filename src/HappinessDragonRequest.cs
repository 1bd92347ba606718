using GameSparks.Api.Responses;

/// <summary>
/// Backend "HappinessDragon": plays with the guardian; its new state comes back as a dragon change
/// of the user.
/// </summary>
public class HappinessDragonRequest : Request
{
	public HappinessDragonRequest() : base("HappinessDragon")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
