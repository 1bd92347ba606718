using System;
using Core.Enums;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Backend "GetUser": the signed-in player's user document (isLogin marks the login of a session).
/// A refusal gives the fail callback set by SetFailCallback the reason read from the answer's
/// errors: "error" names the reason; an attacked user's answer also holds the battle's start time
/// and the user's level.
/// </summary>
public class GetUserRequest : RequestWithOutput<User>
{
	private Action<LoginFailReasonData> loginFailCallback;

	public GetUserRequest(bool isLogin) : base("GetUser")
	{
		AddAttribute("isLogin", isLogin);
	}

	public GetUserRequest SetFailCallback(Action<LoginFailReasonData> failCallback)
	{
		loginFailCallback = failCallback;
		return this;
	}

	/// <summary>
	/// Returns null when the answer holds no user document.
	/// </summary>
	protected override User Response(LogEventResponse response)
	{
		GSData gsUser = response.ScriptData.GetGSData("userData");
		if (gsUser == null)
		{
			Debug.LogError("No user data in get user...");
			return null;
		}
		User user = JsonConvert.DeserializeObject<User>(gsUser.JSON);
		user.OnLoadedFromDB();
		return user;
	}

	protected override void FailCallback(LogEventResponse response)
	{
		base.FailCallback(response);
		if (loginFailCallback == null)
		{
			return;
		}
		LoginFailReasonData reasonData = new LoginFailReasonData();
		GSData errors = response.Errors;
		LoginFailReason reason;
		if (errors != null && Enum.TryParse(errors.GetString("error"), out reason))
		{
			reasonData.reason = reason;
		}
		if (errors != null)
		{
			reasonData.battleStartTime = errors.GetDate("battleStartTime");
			reasonData.currentUserLevel = errors.GetInt("currentUserLevel") ?? 0;
		}
		loginFailCallback(reasonData);
	}
}
