using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// Backend "LockUserForMatchmaking": locks the first of these players that can be attacked and
/// yields its matchmaking data (null when none could be locked); isFree marks a free search.
/// </summary>
public class LockUserForMatchmakingRequest : RequestWithOutput<MatchmakingData>
{
	public LockUserForMatchmakingRequest(List<string> uidsToCheck, bool isFree) : base("LockUserForMatchmaking")
	{
		AddAttribute("uidsToCheck", uidsToCheck);
		AddAttribute("isFree", isFree);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}

	protected override MatchmakingData Response(LogEventResponse response)
	{
		GSData gsData = response.ScriptData.GetGSData("matchmakingData");
		MatchmakingData data = gsData != null ? JsonConvert.DeserializeObject<MatchmakingData>(gsData.JSON) : null;
		// Kept for the lookup of the locked player when the attack starts (FindPVPUserById).
		if (data != null)
		{
			BackendServices.instance.SetPvpLockCacheForUid(data.UserId, data);
		}
		return data;
	}
}
