using GameSparks.Api.Responses;

/// <summary>
/// Backend "UpdateSettingsBatch": the attack decks and the defence changes gathered since the last
/// batch, in one request. The batch is written when the request is made, so later changes to it
/// are not sent. A batch that blocks holds every later request until its answer has come.
/// </summary>
public class UpdateSettingsBatchRequest : Request
{
	public UpdateSettingsBatchRequest(AttackAndDefendSettingsBatch settingsBatch, bool blockOtherRequestTillResponse)
		: base("UpdateSettingsBatch", blockOtherRequestTillResponse)
	{
		AddJson("settingsBatch", "json", settingsBatch.ToJson());
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
