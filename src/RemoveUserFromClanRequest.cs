using GameSparks.Api.Responses;

/// <summary>
/// Backend "RemoveUserFromClan": removes a member (or the user) from the clan.
/// </summary>
public class RemoveUserFromClanRequest : Request
{
	public RemoveUserFromClanRequest(string clanId, string userId) : base("RemoveUserFromClan")
	{
		AddAttribute("clanId", clanId);
		AddAttribute("userId", userId);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
