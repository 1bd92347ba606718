using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "FindUserByName": the user with this name, or null when there is none.
/// </summary>
public class FindUserByNameRequest : RequestWithOutput<User>
{
	public FindUserByNameRequest() : base("FindUserByName")
	{
	}

	public FindUserByNameRequest FindUserByName(string username)
	{
		AddAttribute("username", username);
		return this;
	}

	protected override User Response(LogEventResponse response)
	{
		GSData gsUser = response.ScriptData.GetGSData("user");
		return gsUser != null ? JsonConvert.DeserializeObject<User>(gsUser.JSON) : null;
	}
}
