using GameSparks.Api.Responses;

/// <summary>
/// Backend "GetClanTrophiesRank": the place of the user's clan in the clans' trophies ranking.
/// </summary>
public class GetClanTrophiesRankRequest : RequestWithOutput<int>
{
	public GetClanTrophiesRankRequest() : base("GetClanTrophiesRank")
	{
	}

	protected override int Response(LogEventResponse response)
	{
		return response.ScriptData.GetInt("rank").Value;
	}
}
