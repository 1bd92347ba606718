using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "GetProjectionOfUserData": only the named fields of a player's document, and the
/// player's data as a member of a clan (null when not in one).
/// </summary>
public class GetProjectionOfUserDataRequest : Request
{
	private Action<User, ClanMemberData> projectionCallback;

	public GetProjectionOfUserDataRequest(string userId, List<string> fields) : base("GetProjectionOfUserData")
	{
		AddAttribute("userId", userId);
		AddAttribute("fields", fields);
	}

	public void Send(Action<User, ClanMemberData> successCallback, Action failCallback = null)
	{
		projectionCallback = successCallback;
		base.Send(null, failCallback);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		base.SuccessCallback(response);
		GSData gsUser = response.ScriptData.GetGSData("user");
		GSData gsClanMember = response.ScriptData.GetGSData("clanMember");
		User user = gsUser != null ? JsonConvert.DeserializeObject<User>(gsUser.JSON) : null;
		ClanMemberData clanMember = gsClanMember != null ? JsonConvert.DeserializeObject<ClanMemberData>(gsClanMember.JSON) : null;
		if (projectionCallback != null)
		{
			projectionCallback(user, clanMember);
		}
	}
}
