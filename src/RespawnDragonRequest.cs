using GameSparks.Api.Responses;

/// <summary>
/// Backend "RespawnDragon": brings a stunned guardian back (the answer's "dragon" is the user's).
/// </summary>
public class RespawnDragonRequest : Request
{
	public RespawnDragonRequest() : base("RespawnDragon")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		User.LocalUser.HandleOnUserDragonChangeFromDB(response.ScriptData.GetGSData("dragon"));
		base.SuccessCallback(response);
	}
}
