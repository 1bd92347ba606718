using GameSparks.Api.Responses;

/// <summary>
/// Backend "SendMemberRequestToClan": asks to join the clan.
/// </summary>
public class SendMemberRequestToClanRequest : Request
{
	public SendMemberRequestToClanRequest(string clanId) : base("SendMemberRequestToClan")
	{
		AddAttribute("clanId", clanId);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
