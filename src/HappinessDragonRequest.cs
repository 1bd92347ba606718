using GameSparks.Api.Responses;

/// <summary>
/// Backend "HappinessDragon": plays with the guardian; its new state (the answer's "dragon") is the user's
/// before the caller's callback, which tries the level-up it may allow.
/// </summary>
public class HappinessDragonRequest : Request
{
	public HappinessDragonRequest() : base("HappinessDragon")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		User.LocalUser.HandleOnUserDragonChangeFromDB(response.ScriptData.GetGSData("dragon"));
		base.SuccessCallback(response);
	}
}
