using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetTrophiesRanking": one page of the players' trophies ranking, from startRank on;
/// with addUserRankingData the user's own row comes too.
/// </summary>
public class GetTrophiesRankingRequest : RequestWithOutput<List<LeaderboardData>>
{
	public GetTrophiesRankingRequest(int startRank, int entriesCount, bool addUserRankingData) : base("GetTrophiesRanking")
	{
		AddAttribute("rank", startRank);
		AddAttribute("entriesCount", entriesCount);
		AddAttribute("addUserRankingData", addUserRankingData);
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<LeaderboardData> Response(LogEventResponse response)
	{
		List<LeaderboardData> result = new List<LeaderboardData>();
		List<GSData> items = response.ScriptData.GetGSDataList("trophiesRanking");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<LeaderboardData>(item.JSON));
			}
		}
		return result;
	}
}
