using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetClanTrophiesRanking": one page of the clans' trophies ranking, from startRank on;
/// with addClanRankingData the user's clan's row comes too.
/// </summary>
public class GetClanTrophiesRankingRequest : RequestWithOutput<List<ClanLeaderboardData>>
{
	public GetClanTrophiesRankingRequest(int startRank, int entriesCount, bool addClanRankingData) : base("GetClanTrophiesRanking")
	{
		AddAttribute("rank", startRank);
		AddAttribute("entriesCount", entriesCount);
		AddAttribute("addClanRankingData", addClanRankingData);
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<ClanLeaderboardData> Response(LogEventResponse response)
	{
		List<ClanLeaderboardData> result = new List<ClanLeaderboardData>();
		List<GSData> items = response.ScriptData.GetGSDataList("clanTrophiesRanking");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<ClanLeaderboardData>(item.JSON));
			}
		}
		return result;
	}
}
