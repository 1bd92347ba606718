using GameSparks.Api.Responses;

/// <summary>
/// Backend "RemoveClan": deletes the user's clan.
/// </summary>
public class RemoveClanRequest : Request
{
	public RemoveClanRequest(string clanId) : base("RemoveClan")
	{
		AddAttribute("clanId", clanId);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
