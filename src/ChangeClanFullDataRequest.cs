/*
 * Sends the clan's recruitment type and location as their enum names, together with the required
 * trophies, description and avatar, in one backend event.
 */
using GameSparks.Api.Responses;
using Core.Enums;

/// <summary>
/// Backend "ChangeClanFullData": the clan's recruitment, description, avatar and location at once.
/// </summary>
public class ChangeClanFullDataRequest : Request
{
	public ChangeClanFullDataRequest(string clanId, ClanRecrutationType recrutationType, int requiredMemberTrophies, string description, string avatar, ClanLocationType location) : base("ChangeClanFullData")
	{
		AddAttribute("clanId", clanId);
		AddAttribute("recrutationType", recrutationType.ToString());
		AddAttribute("requiredMemberTrophies", requiredMemberTrophies);
		AddAttribute("description", description);
		AddAttribute("avatar", avatar);
		AddAttribute("location", location.ToString());
	}

	/// <summary>
	/// On success the analytics event for this request's key is registered before the base handling
	/// runs.
	/// </summary>
	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
