using GameSparks.Api.Responses;

/// <summary>
/// Backend "FeedDragon": feeds the guardian (or its egg); its new state (the answer's "dragon") is the user's
/// before the caller's callback, which tries the level-up it may allow.
/// </summary>
public class FeedDragonRequest : Request
{
	public FeedDragonRequest() : base("FeedDragon")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		User.LocalUser.HandleOnUserDragonChangeFromDB(response.ScriptData.GetGSData("dragon"));
		base.SuccessCallback(response);
	}
}
