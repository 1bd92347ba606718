using GameSparks.Api.Responses;
using Newtonsoft.Json;

/// <summary>
/// Backend "EndBattle": the result of the user's last battle (LastBattleId); the scores and
/// rewards come back as changes of the user.
/// </summary>
public class EndBattleRequest : Request
{
	public EndBattleRequest(User user, EndBattleData endBattleData) : base("EndBattle")
	{
		AddAttribute("battleId", user.LastBattleId);
		AddJson("endBattleData", "json", JsonConvert.SerializeObject(endBattleData));
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
