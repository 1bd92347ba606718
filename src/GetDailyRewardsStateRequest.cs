/*
 * Sends the request with no attributes and turns the answer's "dailyState" object into a
 * DailyState with Json.NET.
 */
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetDailyRewardsState": the user's daily reward spins state.
/// </summary>
public class GetDailyRewardsStateRequest : RequestWithOutput<DailyState>
{
	public GetDailyRewardsStateRequest() : base("GetDailyRewardsState")
	{
	}

	protected override DailyState Response(LogEventResponse response)
	{
		GSData gsData = response.ScriptData.GetGSData("dailyState");
		// An answer without "dailyState" gives null instead of throwing.
		return gsData != null ? JsonConvert.DeserializeObject<DailyState>(gsData.JSON) : null;
	}
}
