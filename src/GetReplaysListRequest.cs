using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetReplaysList": the user's battle log: battles the user attacked in, defended in, or
/// both, optionally only those of the current game data version.
/// </summary>
public class GetReplaysListRequest : RequestWithOutput<List<DBReplayData>>
{
	public GetReplaysListRequest(bool useCurrentInitDataVersion, bool attackerIsMe, bool defenderIsMe) : base("GetReplaysList")
	{
		AddAttribute("useCurrentInitDataVersion", useCurrentInitDataVersion);
		AddAttribute("attackerIsMe", attackerIsMe);
		AddAttribute("defenderIsMe", defenderIsMe);
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<DBReplayData> Response(LogEventResponse response)
	{
		List<DBReplayData> result = new List<DBReplayData>();
		List<GSData> items = response.ScriptData.GetGSDataList("replays");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<DBReplayData>(item.JSON));
			}
		}
		return result;
	}
}
