using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "FindPVPUserById": the opponent to attack, with its defence. The matchmaking data the
/// user locked the opponent with (null if none) goes along.
/// </summary>
public class FindPVPUserByIdRequest : RequestWithOutput<User>
{
	public FindPVPUserByIdRequest(string userId, MatchmakingData matchmakingData) : base("FindPVPUserById")
	{
		AddAttribute("userId", userId);
		if (matchmakingData != null)
		{
			AddJson("matchmakingData", "json", JsonConvert.SerializeObject(matchmakingData));
		}
	}

	protected override User Response(LogEventResponse response)
	{
		GSData gsUser = response.ScriptData.GetGSData("user");
		return gsUser != null ? JsonConvert.DeserializeObject<User>(gsUser.JSON) : null;
	}
}
