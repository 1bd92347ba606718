using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetClan": the clan with this id, or null.
/// </summary>
public class GetClanRequest : RequestWithOutput<ClanData>
{
	public GetClanRequest(string clanId) : base("GetClan")
	{
		AddAttribute("clanId", clanId);
	}

	protected override ClanData Response(LogEventResponse response)
	{
		GSData gsData = response.ScriptData.GetGSData("clan");
		return gsData != null ? JsonConvert.DeserializeObject<ClanData>(gsData.JSON) : null;
	}
}
