using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetNews": the news to show to this user.
/// </summary>
public class GetNewsRequest : RequestWithOutput<List<News>>
{
	public GetNewsRequest() : base("GetNews")
	{
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<News> Response(LogEventResponse response)
	{
		List<News> result = new List<News>();
		List<GSData> items = response.ScriptData.GetGSDataList("news");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<News>(item.JSON));
			}
		}
		return result;
	}
}
