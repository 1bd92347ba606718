using System;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "SendUserChatMessage": posts a message to another player and yields it as stored. A refusal
/// gives the fail callback the user's chat ban, or null when the failure is another one.
/// </summary>
public class SendUserChatMessageRequest : RequestWithOutput<ChatMessage>
{
	private readonly Action<ChatBannedData> bannedFailCallback;

	public SendUserChatMessageRequest(string reciverId, string text, Action<ChatBannedData> failCallback) : base("SendUserChatMessage")
	{
		bannedFailCallback = failCallback;
		AddAttribute("reciverId", reciverId);
		AddAttribute("text", text);
	}

	protected override ChatMessage Response(LogEventResponse response)
	{
		GSData gsMessage = response.ScriptData.GetGSData("message");
		return gsMessage != null ? JsonConvert.DeserializeObject<ChatMessage>(gsMessage.JSON) : null;
	}

	protected override void FailCallback(LogEventResponse response)
	{
		base.FailCallback(response);
		if (bannedFailCallback != null)
		{
			GSData gsBanned = response.Errors != null ? response.Errors.GetGSData("chatBanned") : null;
			bannedFailCallback(gsBanned != null ? JsonConvert.DeserializeObject<ChatBannedData>(gsBanned.JSON) : null);
		}
	}
}
