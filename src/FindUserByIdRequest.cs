using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "FindUserById": the user with this id, or null when there is none.
/// </summary>
public class FindUserByIdRequest : RequestWithOutput<User>
{
	public FindUserByIdRequest(string userId) : base("FindUserById")
	{
		AddAttribute("userId", userId);
	}

	protected override User Response(LogEventResponse response)
	{
		GSData gsUser = response.ScriptData.GetGSData("user");
		return gsUser != null ? JsonConvert.DeserializeObject<User>(gsUser.JSON) : null;
	}
}
