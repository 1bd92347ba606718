using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using Core.InitData;

/// <summary>
/// Backend "GetInitData": the game data (cards, arenas, chests, settings) from the database.
/// </summary>
public class GetInitDataRequest : RequestWithOutput<InitData>
{
	public GetInitDataRequest() : base("GetInitData")
	{
	}

	protected override InitData Response(LogEventResponse response)
	{
		GSData gsData = response.ScriptData.GetGSData("initData");
		return gsData != null ? JsonConvert.DeserializeObject<InitData>(gsData.JSON) : null;
	}
}
