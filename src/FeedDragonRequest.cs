using GameSparks.Api.Responses;

/// <summary>
/// Backend "FeedDragon": feeds the guardian (or its egg).
/// </summary>
public class FeedDragonRequest : Request
{
	public FeedDragonRequest() : base("FeedDragon")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
