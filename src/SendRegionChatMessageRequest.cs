using System;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Backend "SendRegionChatMessage": posts a message to a region's chat and yields it as stored. A
/// refusal gives the fail callback the user's chat ban, or null when the failure is another one.
/// </summary>
public class SendRegionChatMessageRequest : RequestWithOutput<ChatMessage>
{
	private readonly Action<ChatBannedData> bannedFailCallback;

	public SendRegionChatMessageRequest(int region, string text, Action<ChatBannedData> failCallback) : base("SendRegionChatMessage")
	{
		bannedFailCallback = failCallback;
		AddAttribute("region", region);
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
