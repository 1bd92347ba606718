using GameSparks.Api.Responses;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetAllVersionsOfDataFromDB": the versions of the game data, campaign and tutorial files
/// to download. A version the answer leaves out stays unknown (-1 or empty).
/// </summary>
public class GetAllVersionsOfDataFromDBRequest : RequestWithOutput<VersionsDataFromDB>
{
	public GetAllVersionsOfDataFromDBRequest() : base("GetAllVersionsOfDataFromDB")
	{
	}

	protected override VersionsDataFromDB Response(LogEventResponse response)
	{
		return JsonConvert.DeserializeObject<VersionsDataFromDB>(response.ScriptData.JSON);
	}
}
