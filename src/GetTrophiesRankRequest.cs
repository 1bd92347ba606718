using GameSparks.Api.Responses;

/// <summary>
/// Backend "GetTrophiesRank": the user's place in the players' trophies ranking.
/// </summary>
public class GetTrophiesRankRequest : RequestWithOutput<int>
{
	public GetTrophiesRankRequest() : base("GetTrophiesRank")
	{
	}

	protected override int Response(LogEventResponse response)
	{
		return response.ScriptData.GetInt("rank").Value;
	}
}
