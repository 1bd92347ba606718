using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetClan": the clan with this id, or null; the local user's own clan is kept on the user.
/// </summary>
public class GetClanRequest : RequestWithOutput<ClanData>
{
	private readonly string clanId;

	public GetClanRequest(string clanId) : base("GetClan")
	{
		AddAttribute("clanId", this.clanId = clanId);
	}

	protected override ClanData Response(LogEventResponse response)
	{
		GSData gsData = response.ScriptData.GetGSData("clan");
		ClanData clan = gsData != null ? JsonConvert.DeserializeObject<ClanData>(gsData.JSON) : null;
		// The local user's own clan is what ClanManager.LocalUserClan reads from then on.
		if (clan != null && clanId == User.LocalUser.Clan)
		{
			User.LocalUser.HandleOnUserClanUpdate(clan);
		}
		return clan;
	}
}
