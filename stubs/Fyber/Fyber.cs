// Stand-in for the Fyber SDK for Unity (namespace FyberPlugin) as AdManager and GUIBuildWatchAdPopup call it:
// starting the SDK, requesting a rewarded video, the callbacks, and the virtual-currency answers. No ad is ever
// available: a request answers RequestFail ("No ad available"), unless a test offers one with
// RewardedVideoRequester.StandInAdAvailable; a started video never completes unless a test ends it with
// Ad.StandInFinishPlaying. Nothing is shown, nothing goes over the network.
using System;

namespace FyberPlugin
{
	public enum AdFormat
	{
		UNKNOWN,
		OFFER_WALL,
		REWARDED_VIDEO,
		INTERSTITIAL,
		BANNER,
	}

	public enum AdStatus
	{
		OK,
		Error,
	}

	/// <summary>The SDK entry: Fyber.With(appId)...Start().</summary>
	public class Fyber
	{
		readonly string appId;
		string userId;
		string securityToken;

		Fyber(string appId)
		{
			this.appId = appId;
		}

		/// <summary>The settings of the last Start, null before any.</summary>
		public static Settings Started { get; private set; }

		public static Fyber With(string appId)
		{
			return new Fyber(appId);
		}

		public Fyber WithUserId(string userId)
		{
			this.userId = userId;
			return this;
		}

		public Fyber WithSecurityToken(string securityToken)
		{
			this.securityToken = securityToken;
			return this;
		}

		public Settings Start()
		{
			Started = new Settings(appId, userId, securityToken);
			return Started;
		}

		/// <summary>Stand-in control for tests: not started, no ad offered, nothing playing.</summary>
		public static void StandInReset()
		{
			Started = null;
			RewardedVideoRequester.StandInAdAvailable = false;
			Ad.Playing = null;
		}
	}

	public class Settings
	{
		internal Settings(string appId, string userId, string securityToken)
		{
			AppId = appId;
			UserId = userId;
			SecurityToken = securityToken;
		}

		public string AppId { get; private set; }

		public string UserId { get; private set; }

		public string SecurityToken { get; private set; }
	}

	public static class FyberCallback
	{
		public static event Action<Ad> AdAvailable;

		public static event Action<RequestError> RequestFail;

		public static event Action<Ad> AdStarted;

		public static event Action<AdResult> AdFinished;

		public static event Action<VirtualCurrencyResponse> VirtualCurrencySuccess;

		public static event Action<VirtualCurrencyErrorResponse> VirtualCurrencyError;

		internal static void OnAdAvailable(Ad ad)
		{
			if (AdAvailable != null) AdAvailable(ad);
		}

		internal static void OnRequestFail(RequestError error)
		{
			if (RequestFail != null) RequestFail(error);
		}

		internal static void OnAdStarted(Ad ad)
		{
			if (AdStarted != null) AdStarted(ad);
		}

		internal static void OnAdFinished(AdResult result)
		{
			if (AdFinished != null) AdFinished(result);
		}

		internal static void OnVirtualCurrencySuccess(VirtualCurrencyResponse response)
		{
			if (VirtualCurrencySuccess != null) VirtualCurrencySuccess(response);
		}
	}

	public class RequestError
	{
		internal RequestError(string description)
		{
			Description = description;
		}

		public string Description { get; private set; }
	}

	public class RewardedVideoRequester
	{
		bool notifyUserOnCompletion = true;
		VirtualCurrencyRequester virtualCurrencyRequester;

		/// <summary>Stand-in control for tests: when true, a request is answered with an available video.</summary>
		public static bool StandInAdAvailable { get; set; }

		public static RewardedVideoRequester Create()
		{
			return new RewardedVideoRequester();
		}

		public RewardedVideoRequester NotifyUserOnCompletion(bool notifyUserOnCompletion)
		{
			this.notifyUserOnCompletion = notifyUserOnCompletion;
			return this;
		}

		public RewardedVideoRequester WithVirtualCurrencyRequester(VirtualCurrencyRequester virtualCurrencyRequester)
		{
			this.virtualCurrencyRequester = virtualCurrencyRequester;
			return this;
		}

		public void Request()
		{
			if (Fyber.Started == null)
			{
				FyberCallback.OnRequestFail(new RequestError("Fyber SDK not started"));
			}
			else if (!StandInAdAvailable)
			{
				FyberCallback.OnRequestFail(new RequestError("No ad available"));
			}
			else
			{
				FyberCallback.OnAdAvailable(new Ad(AdFormat.REWARDED_VIDEO, virtualCurrencyRequester));
			}
		}
	}

	public class VirtualCurrencyRequester
	{
		bool notifyUserOnReward = true;

		public static VirtualCurrencyRequester Create()
		{
			return new VirtualCurrencyRequester();
		}

		public VirtualCurrencyRequester NotifyUserOnReward(bool notifyUserOnReward)
		{
			this.notifyUserOnReward = notifyUserOnReward;
			return this;
		}
	}

	public class Ad
	{
		readonly VirtualCurrencyRequester virtualCurrencyRequester;

		internal Ad(AdFormat adFormat, VirtualCurrencyRequester virtualCurrencyRequester)
		{
			AdFormat = adFormat;
			this.virtualCurrencyRequester = virtualCurrencyRequester;
		}

		/// <summary>The ad now playing (started and not finished), null when none.</summary>
		public static Ad Playing { get; internal set; }

		public AdFormat AdFormat { get; private set; }

		/// <summary>Starts playing the ad; it plays until a test ends it with StandInFinishPlaying.</summary>
		public void Start()
		{
			Playing = this;
			FyberCallback.OnAdStarted(this);
		}

		/// <summary>
		/// Stand-in control for tests: the playing ad closes with this message ("CLOSE_FINISHED", "CLOSE_ABORTED" or
		/// "ERROR"). A finished rewarded video with a currency requester then pays out the given coins.
		/// </summary>
		public static void StandInFinishPlaying(string message, double deltaOfCoins)
		{
			var ad = Playing;
			if (ad == null)
			{
				return;
			}
			Playing = null;
			FyberCallback.OnAdFinished(new AdResult(ad.AdFormat, message == "ERROR" ? AdStatus.Error : AdStatus.OK, message));
			if (message == "CLOSE_FINISHED" && ad.virtualCurrencyRequester != null)
			{
				FyberCallback.OnVirtualCurrencySuccess(new VirtualCurrencyResponse(deltaOfCoins, Guid.NewGuid().ToString("N"), "coins", "coins"));
			}
		}
	}

	public class AdResult
	{
		internal AdResult(AdFormat adFormat, AdStatus status, string message)
		{
			AdFormat = adFormat;
			Status = status;
			Message = message;
		}

		public AdFormat AdFormat { get; private set; }

		public AdStatus Status { get; private set; }

		public string Message { get; private set; }
	}

	public class VirtualCurrencyResponse
	{
		internal VirtualCurrencyResponse(double deltaOfCoins, string latestTransactionId, string currencyId, string currencyName)
		{
			DeltaOfCoins = deltaOfCoins;
			LatestTransactionId = latestTransactionId;
			CurrencyId = currencyId;
			CurrencyName = currencyName;
		}

		public double DeltaOfCoins { get; private set; }

		public string LatestTransactionId { get; private set; }

		public string CurrencyId { get; private set; }

		public string CurrencyName { get; private set; }
	}

	public class VirtualCurrencyErrorResponse
	{
		internal VirtualCurrencyErrorResponse(string type, string code, string message)
		{
			Type = type;
			Code = code;
			Message = message;
		}

		public string Type { get; private set; }

		public string Code { get; private set; }

		public string Message { get; private set; }
	}
}
