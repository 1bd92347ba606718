using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "SearchClans": the clans that match the search parameters.
/// </summary>
public class SearchClansRequest : RequestWithOutput<List<ClanData>>
{
	public SearchClansRequest(ClanSearchParameters searchParameters) : base("SearchClans")
	{
		AddJson("searchParameters", "json", JsonConvert.SerializeObject(searchParameters));
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<ClanData> Response(LogEventResponse response)
	{
		List<ClanData> result = new List<ClanData>();
		List<GSData> items = response.ScriptData.GetGSDataList("clans");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<ClanData>(item.JSON));
			}
		}
		return result;
	}
}
