using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetPromotionsList": the promotions open to this user; their trigger conditions come as
/// expressions or trees (TriggerConditionConverter).
/// </summary>
public class GetPromotionsListRequest : RequestWithOutput<List<PromotionData>>
{
	public GetPromotionsListRequest() : base("GetPromotionsList")
	{
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<PromotionData> Response(LogEventResponse response)
	{
		List<PromotionData> result = new List<PromotionData>();
		List<GSData> items = response.ScriptData.GetGSDataList("promotions");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<PromotionData>(item.JSON, new TriggerConditionConverter()));
			}
		}
		return result;
	}
}
