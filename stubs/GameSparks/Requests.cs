// Stand-in for the GameSparks SDK's requests (GameSparks.Api GSTypedRequest, GameSparks.Api.Requests):
// a fluent builder of the request's fields, sent to the in-process server stand-in (GSServerStandIn),
// whose answer comes back on a later frame to the success or the error callback.
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api
{
	public abstract class GSTypedRequest<TRequest, TResponse>
		where TRequest : GSTypedRequest<TRequest, TResponse>
		where TResponse : GSTypedResponse
	{
		protected readonly GSRequestData request = new GSRequestData();
		protected readonly GSInstance gsInstance;
		private readonly string requestType;

		protected GSTypedRequest(GSInstance gsInstance, string requestType)
		{
			this.gsInstance = gsInstance ?? GS.Instance;
			this.requestType = requestType;
		}

		protected abstract TResponse BuildResponse(GSData response);

		protected TRequest Set(string key, string value)
		{
			request.AddString(key, value);
			return (TRequest)this;
		}

		protected TRequest Set(string key, bool value)
		{
			request.AddBoolean(key, value);
			return (TRequest)this;
		}

		protected TRequest Set(string key, long value)
		{
			request.AddNumber(key, value);
			return (TRequest)this;
		}

		/// <summary>
		/// The one callback gets the answer whether it succeeded or not (see HasErrors).
		/// </summary>
		public void Send(Action<TResponse> callback)
		{
			Send(callback, callback);
		}

		public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback)
		{
			GSServerStandIn.Receive(gsInstance, requestType, request, answer =>
			{
				TResponse response = BuildResponse(answer);
				Action<TResponse> callback = response.HasErrors ? errorCallback : successCallback;
				if (callback != null)
				{
					callback(response);
				}
			});
		}

		/// <summary>
		/// The in-process server always answers, so the timeout never runs out.
		/// </summary>
		public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback, int timeoutSeconds)
		{
			// The timeout argument is dropped in this stub, so the request never ends in a timeout
			// error. The SDK, by contrast, gives up on a request once that many seconds pass
			// without an answer.
			Send(successCallback, errorCallback);
		}
	}
}

namespace GameSparks.Api.Requests
{
	public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
	{
		public LogEventRequest() : this(GS.Instance)
		{
		}

		public LogEventRequest(GSInstance instance) : base(instance, "LogEvent")
		{
		}

		protected override LogEventResponse BuildResponse(GSData response)
		{
			return new LogEventResponse(response);
		}

		public LogEventRequest SetEventKey(string eventKey)
		{
			return Set("eventKey", eventKey);
		}

		public LogEventRequest SetEventAttribute(string key, string value)
		{
			return Set(key, value);
		}

		public LogEventRequest SetEventAttribute(string key, long value)
		{
			return Set(key, value);
		}

		public LogEventRequest SetEventAttribute(string key, double value)
		{
			request.AddNumber(key, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string key, bool value)
		{
			return Set(key, value);
		}

		public LogEventRequest SetEventAttribute(string key, GSData value)
		{
			request.AddObject(key, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string key, IList<string> value)
		{
			request.AddStringList(key, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string key, IList<long> value)
		{
			request.AddNumberList(key, value);
			return this;
		}
	}

	public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
	{
		public DeviceAuthenticationRequest() : this(GS.Instance)
		{
		}

		/// <summary>
		/// The device id is this device's (GameSparksUnity.DeviceId), as the SDK fills it in.
		/// </summary>
		public DeviceAuthenticationRequest(GSInstance instance) : base(instance, "DeviceAuthentication")
		{
			request.AddString("deviceId", GameSparksUnity.GetDeviceId());
		}

		protected override AuthenticationResponse BuildResponse(GSData response)
		{
			return new AuthenticationResponse(response);
		}
	}

	public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
	{
		public ChangeUserDetailsRequest() : this(GS.Instance)
		{
		}

		public ChangeUserDetailsRequest(GSInstance instance) : base(instance, "ChangeUserDetails")
		{
		}

		protected override ChangeUserDetailsResponse BuildResponse(GSData response)
		{
			return new ChangeUserDetailsResponse(response);
		}

		public ChangeUserDetailsRequest SetDisplayName(string displayName)
		{
			return Set("displayName", displayName);
		}

		public ChangeUserDetailsRequest SetNewPassword(string newPassword)
		{
			return Set("newPassword", newPassword);
		}
	}

	public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
	{
		public FacebookConnectRequest() : this(GS.Instance)
		{
		}

		public FacebookConnectRequest(GSInstance instance) : base(instance, "FacebookConnect")
		{
		}

		protected override AuthenticationResponse BuildResponse(GSData response)
		{
			return new AuthenticationResponse(response);
		}

		public FacebookConnectRequest SetAccessToken(string accessToken)
		{
			return Set("accessToken", accessToken);
		}

		public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible)
		{
			return Set("switchIfPossible", switchIfPossible);
		}

		public FacebookConnectRequest SetErrorOnSwitch(bool errorOnSwitch)
		{
			return Set("errorOnSwitch", errorOnSwitch);
		}

		public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer)
		{
			return Set("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer);
		}
	}

	public class GooglePlayConnectRequest : GSTypedRequest<GooglePlayConnectRequest, AuthenticationResponse>
	{
		public GooglePlayConnectRequest() : this(GS.Instance)
		{
		}

		public GooglePlayConnectRequest(GSInstance instance) : base(instance, "GooglePlayConnect")
		{
		}

		protected override AuthenticationResponse BuildResponse(GSData response)
		{
			return new AuthenticationResponse(response);
		}

		public GooglePlayConnectRequest SetCode(string code)
		{
			return Set("code", code);
		}

		public GooglePlayConnectRequest SetRedirectUri(string redirectUri)
		{
			return Set("redirectUri", redirectUri);
		}

		public GooglePlayConnectRequest SetDisplayName(string displayName)
		{
			return Set("displayName", displayName);
		}

		public GooglePlayConnectRequest SetErrorOnSwitch(bool errorOnSwitch)
		{
			return Set("errorOnSwitch", errorOnSwitch);
		}

		public GooglePlayConnectRequest SetSwitchIfPossible(bool switchIfPossible)
		{
			return Set("switchIfPossible", switchIfPossible);
		}

		public GooglePlayConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer)
		{
			return Set("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer);
		}
	}

	public class GameCenterConnectRequest : GSTypedRequest<GameCenterConnectRequest, AuthenticationResponse>
	{
		public GameCenterConnectRequest() : this(GS.Instance)
		{
		}

		public GameCenterConnectRequest(GSInstance instance) : base(instance, "GameCenterConnect")
		{
		}

		protected override AuthenticationResponse BuildResponse(GSData response)
		{
			return new AuthenticationResponse(response);
		}

		public GameCenterConnectRequest SetErrorOnSwitch(bool errorOnSwitch)
		{
			return Set("errorOnSwitch", errorOnSwitch);
		}

		public GameCenterConnectRequest SetDisplayName(string displayName)
		{
			return Set("displayName", displayName);
		}

		public GameCenterConnectRequest SetExternalPlayerId(string externalPlayerId)
		{
			return Set("externalPlayerId", externalPlayerId);
		}

		public GameCenterConnectRequest SetPublicKeyUrl(string publicKeyUrl)
		{
			return Set("publicKeyUrl", publicKeyUrl);
		}

		public GameCenterConnectRequest SetSalt(string salt)
		{
			return Set("salt", salt);
		}

		public GameCenterConnectRequest SetTimestamp(long timestamp)
		{
			return Set("timestamp", timestamp);
		}

		public GameCenterConnectRequest SetSignature(string signature)
		{
			return Set("signature", signature);
		}

		public GameCenterConnectRequest SetSwitchIfPossible(bool switchIfPossible)
		{
			return Set("switchIfPossible", switchIfPossible);
		}

		public GameCenterConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer)
		{
			return Set("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer);
		}
	}

	public class SocialDisconnectRequest : GSTypedRequest<SocialDisconnectRequest, SocialDisconnectResponse>
	{
		public SocialDisconnectRequest() : this(GS.Instance)
		{
		}

		public SocialDisconnectRequest(GSInstance instance) : base(instance, "SocialDisconnect")
		{
		}

		protected override SocialDisconnectResponse BuildResponse(GSData response)
		{
			return new SocialDisconnectResponse(response);
		}

		public SocialDisconnectRequest SetSystemId(string systemId)
		{
			return Set("systemId", systemId);
		}
	}

	public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
	{
		public PushRegistrationRequest() : this(GS.Instance)
		{
		}

		public PushRegistrationRequest(GSInstance instance) : base(instance, "PushRegistration")
		{
		}

		protected override PushRegistrationResponse BuildResponse(GSData response)
		{
			return new PushRegistrationResponse(response);
		}

		public PushRegistrationRequest SetPushId(string pushId)
		{
			return Set("pushId", pushId);
		}
	}
}
