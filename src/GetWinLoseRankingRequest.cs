/*
 * Requests a page of the win/lose ranking from GameSparks by start rank and entry count, and
 * converts each returned entry into LeaderboardData.
 */
using GameSparks.Core;
using System.Collections.Generic;
using UnityEngine;

public class GetWinLoseRankingRequest : RequestWithOutput<List<LeaderboardData>>
{

    public GetWinLoseRankingRequest(int startRank, int entriesCount) : base("GetWinLoseRanking")
    {
        AddAttribute("rank", startRank);
        AddAttribute("entriesCount", entriesCount);
    }

    protected override List<LeaderboardData> Response(GameSparks.Api.Responses.LogEventResponse response)
    {
        List<GSData> ranks = response.ScriptData.GetGSDataList("winLoseRanking");
		List<LeaderboardData> datas = new List<LeaderboardData>();
		
		foreach (GSData rank in ranks)
		{
			// Each entry is passed as its JSON text to Json.NET, which maps its keys onto
			// LeaderboardData members.
			LeaderboardData data = Newtonsoft.Json.JsonConvert.DeserializeObject<LeaderboardData>(rank.JSON);
			datas.Add (data);
		}
		
        // Entries keep the order the server sent them in.
        return datas;
    }
}
