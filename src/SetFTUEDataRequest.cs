using Core.Enums;
using GameSparks.Api.Responses;
using Newtonsoft.Json;

/// <summary>
/// Backend "SetFTUEData": the stage the user reached in one first-time hint.
/// </summary>
public class SetFTUEDataRequest : Request
{
	public SetFTUEDataRequest(FTUEEventType type, FTUEData data) : base("SetFTUEData")
	{
		AddAttribute("type", type.ToString());
		AddJson("data", "json", JsonConvert.SerializeObject(data));
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
