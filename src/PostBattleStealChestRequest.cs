using GameSparks.Api.Responses;
using Newtonsoft.Json;

/// <summary>
/// Backend "PostBattleStealChest": takes the defender's chest after a won PvP battle.
/// </summary>
public class PostBattleStealChestRequest : Request
{
	public PostBattleStealChestRequest(int chestId, UserChest chest) : base("PostBattleStealChest")
	{
		AddAttribute("chestId", chestId);
		AddJson("chest", "json", JsonConvert.SerializeObject(chest));
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
