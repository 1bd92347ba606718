using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "LockPvpBotForTutorial": locks the bot the tutorial's first PvP battle is fought
/// against and yields its matchmaking data.
/// </summary>
public class LockPvpBotForTutorialRequest : RequestWithOutput<MatchmakingData>
{
	public LockPvpBotForTutorialRequest() : base("LockPvpBotForTutorial")
	{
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
