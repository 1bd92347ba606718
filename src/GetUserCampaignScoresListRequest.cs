using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetUserCampaignScoresList": the user's score of every campaign level played.
/// </summary>
public class GetUserCampaignScoresListRequest : RequestWithOutput<List<CampaignScore>>
{
	public GetUserCampaignScoresListRequest() : base("GetUserCampaignScoresList")
	{
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<CampaignScore> Response(LogEventResponse response)
	{
		List<CampaignScore> result = new List<CampaignScore>();
		List<GSData> items = response.ScriptData.GetGSDataList("campaignScores");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<CampaignScore>(item.JSON));
			}
		}
		return result;
	}
}
