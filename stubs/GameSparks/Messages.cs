// Stand-in for the GameSparks SDK's script message (GameSparks.Api.Messages.ScriptMessage): a message the
// server's scripts push to the player, with its code (ExtCode) and payload (Data). The SDK hands each one
// to the static Listener on the main thread; here GSServerStandIn.Push raises them.
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
	public class ScriptMessage
	{
		public static Action<ScriptMessage> Listener;

		private readonly GSData message;

		public ScriptMessage(GSData message)
		{
			this.message = message ?? new GSData();
		}

		public string ExtCode
		{
			get { return message.GetString("extCode"); }
		}

		public GSData Data
		{
			get { return message.GetGSData("data"); }
		}
	}
}
