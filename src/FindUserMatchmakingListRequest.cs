using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "FindUserMatchmakingList": opponents the user may attack, leaving out those already
/// seen; isPaid marks a search the user paid for.
/// </summary>
public class FindUserMatchmakingListRequest : RequestWithOutput<List<MatchmakingDataShort>>
{
	public FindUserMatchmakingListRequest(int entriesCount, List<string> uidsToIgnore, bool isPaid) : base("FindUserMatchmakingList")
	{
		AddAttribute("entriesCount", entriesCount);
		AddAttribute("uidsToIgnore", uidsToIgnore);
		AddAttribute("isPaid", isPaid);
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<MatchmakingDataShort> Response(LogEventResponse response)
	{
		List<MatchmakingDataShort> result = new List<MatchmakingDataShort>();
		List<GSData> items = response.ScriptData.GetGSDataList("matchmakingList");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<MatchmakingDataShort>(item.JSON));
			}
		}
		return result;
	}
}
