/*
 * Sends the acceptance with the clan id and logs an analytics event on success before the base
 * handling. The response's "clan" script data is deserialized and handed to the local user before
 * being returned.
 */
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "AcceptMemberInvitationToClan": joins the clan that invited the user and yields it.
/// </summary>
public class AcceptMemberInvitationToClanRequest : RequestWithOutput<ClanData>
{
	public AcceptMemberInvitationToClanRequest(string clanId) : base("AcceptMemberInvitationToClan")
	{
		AddAttribute("clanId", clanId);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}

	protected override ClanData Response(LogEventResponse response)
	{
		GSData gsData = response.ScriptData.GetGSData("clan");
		// A response without "clan" yields null, and the local user is then left unchanged.
		ClanData clan = gsData != null ? JsonConvert.DeserializeObject<ClanData>(gsData.JSON) : null;
		if (clan != null)
		{
			User.LocalUser.HandleOnUserClanUpdate(clan);
		}
		return clan;
	}
}
