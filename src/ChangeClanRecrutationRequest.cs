using GameSparks.Api.Responses;
using Core.Enums;

/// <summary>
/// Backend "ChangeClanRecrutation": who may join the clan and with how many trophies.
/// </summary>
public class ChangeClanRecrutationRequest : Request
{
	public ChangeClanRecrutationRequest(string clanId, ClanRecrutationType recrutationType, int requiredMemberTrophies) : base("ChangeClanRecrutation")
	{
		AddAttribute("clanId", clanId);
		AddAttribute("recrutationType", recrutationType.ToString());
		AddAttribute("requiredMemberTrophies", requiredMemberTrophies);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
