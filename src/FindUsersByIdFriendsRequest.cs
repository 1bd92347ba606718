using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "FindUsersByIdFriends": the users with these ids, as friends see them.
/// </summary>
public class FindUsersByIdFriendsRequest : RequestWithOutput<User[]>
{
	public FindUsersByIdFriendsRequest(string[] userIds) : base("FindUsersByIdFriends")
	{
		AddJson("userIds", "json", JsonConvert.SerializeObject(userIds));
	}

	/// <summary>
	/// An answer without the list gives an empty array.
	/// </summary>
	protected override User[] Response(LogEventResponse response)
	{
		List<User> result = new List<User>();
		List<GSData> gsUsers = response.ScriptData.GetGSDataList("users");
		if (gsUsers != null)
		{
			foreach (GSData gsUser in gsUsers)
			{
				result.Add(JsonConvert.DeserializeObject<User>(gsUser.JSON));
			}
		}
		return result.ToArray();
	}
}
