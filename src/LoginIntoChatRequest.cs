using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "LoginIntoChat": joins the chat and yields the latest messages.
/// </summary>
public class LoginIntoChatRequest : RequestWithOutput<List<ChatMessage>>
{
	public LoginIntoChatRequest() : base("LoginIntoChat")
	{
	}

	/// <summary>
	/// An answer without the list gives an empty one.
	/// </summary>
	protected override List<ChatMessage> Response(LogEventResponse response)
	{
		List<ChatMessage> result = new List<ChatMessage>();
		List<GSData> items = response.ScriptData.GetGSDataList("messages");
		if (items != null)
		{
			foreach (GSData item in items)
			{
				result.Add(JsonConvert.DeserializeObject<ChatMessage>(item.JSON));
			}
		}
		return result;
	}
}
