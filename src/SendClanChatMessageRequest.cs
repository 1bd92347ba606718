using System;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "SendClanChatMessage": posts a message to the user's clan chat and yields it as stored.
/// A refusal gives the fail callback the user's chat ban, or null when the failure is another one.
/// </summary>
public class SendClanChatMessageRequest : RequestWithOutput<ChatMessage>
{
	private readonly Action<ChatBannedData> bannedFailCallback;

	public SendClanChatMessageRequest(string text, Action<ChatBannedData> failCallback) : base("SendClanChatMessage")
	{
		bannedFailCallback = failCallback;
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
