using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using Core.Enums;

/// <summary>
/// Backend "CreateClan": founds a clan led by the user and yields it.
/// </summary>
public class CreateClanRequest : RequestWithOutput<ClanData>
{
	public CreateClanRequest(string name, string avatar, ClanLocationType location, string description, ClanRecrutationType recrutationType, int requiredMemberTrophies) : base("CreateClan")
	{
		AddAttribute("name", name);
		AddAttribute("avatar", avatar);
		AddAttribute("location", location.ToString());
		AddAttribute("description", description);
		AddAttribute("recrutationType", recrutationType.ToString());
		AddAttribute("requiredMemberTrophies", requiredMemberTrophies);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}

	protected override ClanData Response(LogEventResponse response)
	{
		GSData gsData = response.ScriptData.GetGSData("clan");
		ClanData clan = gsData != null ? JsonConvert.DeserializeObject<ClanData>(gsData.JSON) : null;
		// The founder is in the new clan at once: the clan menu opens it as the local user's clan.
		if (clan != null)
		{
			User.LocalUser.HandleOnUserClanUpdate(clan);
		}
		return clan;
	}
}
