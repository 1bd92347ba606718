using System.Collections.Generic;
using GameSparks.Api.Responses;
using Newtonsoft.Json;

/// <summary>
/// Backend "InviteFacebookFriends": records invites of these Facebook friends and yields the ids
/// that were invited (an empty array when the answer names none).
/// </summary>
public class InviteFacebookFriendsRequest : RequestWithOutput<string[]>
{
	public InviteFacebookFriendsRequest(string[] facebookIds) : base("InviteFacebookFriends")
	{
		AddJson("facebookIds", "json", JsonConvert.SerializeObject(facebookIds));
	}

	protected override string[] Response(LogEventResponse response)
	{
		List<string> invited = response.ScriptData.GetStringList("invitedIds");
		return invited != null ? invited.ToArray() : new string[0];
	}
}
