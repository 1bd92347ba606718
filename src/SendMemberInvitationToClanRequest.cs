using GameSparks.Api.Responses;

/// <summary>
/// Backend "SendMemberInvitationToClan": invites a player into the clan.
/// </summary>
public class SendMemberInvitationToClanRequest : Request
{
	public SendMemberInvitationToClanRequest(string clanId, string userId) : base("SendMemberInvitationToClan")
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
