// Stand-in for the GameSparks SDK's responses (GameSparks.Api GSTypedResponse, GameSparks.Api.Responses):
// the server's answer to a request, read over its JSON: script data, errors, and for the
// authentication requests the signed-in player.
using GameSparks.Core;

namespace GameSparks.Api
{
	public abstract class GSTypedResponse
	{
		protected readonly GSData response;

		protected GSTypedResponse(GSData response)
		{
			this.response = response ?? new GSData();
		}

		/// <summary>
		/// The errors of a failed request, or null when it succeeded.
		/// </summary>
		public GSData Errors
		{
			get { return response.GetGSData("error"); }
		}

		public bool HasErrors
		{
			get { return Errors != null; }
		}

		public GSData ScriptData
		{
			get { return response.GetGSData("scriptData"); }
		}
	}
}

namespace GameSparks.Api.Responses
{
	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData response) : base(response)
		{
		}
	}

	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData response) : base(response)
		{
		}

		public string UserId
		{
			get { return response.GetString("userId"); }
		}

		public string DisplayName
		{
			get { return response.GetString("displayName"); }
		}

		public bool? NewPlayer
		{
			get { return response.GetBoolean("newPlayer"); }
		}
	}

	public class ChangeUserDetailsResponse : GSTypedResponse
	{
		public ChangeUserDetailsResponse(GSData response) : base(response)
		{
		}
	}

	public class SocialDisconnectResponse : GSTypedResponse
	{
		public SocialDisconnectResponse(GSData response) : base(response)
		{
		}
	}

	public class PushRegistrationResponse : GSTypedResponse
	{
		public PushRegistrationResponse(GSData response) : base(response)
		{
		}
	}
}
