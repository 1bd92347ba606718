using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "UseFreeTickets": spends the free daily spin; yields the new daily rewards state and the
/// name of the reward the spin landed on.
/// </summary>
public class UseFreeTicketsRequest : RequestWithOutput<Pair<DailyState, string>>
{
	public UseFreeTicketsRequest() : base("UseFreeTickets")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}

	protected override Pair<DailyState, string> Response(LogEventResponse response)
	{
		GSData gsState = response.ScriptData.GetGSData("dailyState");
		DailyState state = gsState != null ? JsonConvert.DeserializeObject<DailyState>(gsState.JSON) : null;
		return new Pair<DailyState, string>(state, response.ScriptData.GetString("rewardName"));
	}
}
