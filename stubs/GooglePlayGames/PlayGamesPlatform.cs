// Stand-in for the Google Play Games plugin for Unity (GooglePlayGames, the 0.9 API the game calls):
// PlayGamesPlatform, PlayGamesClientConfiguration and its Builder, BasicApi.CommonStatusCodes and
// OurUtils.PlayGamesHelperObject. Nobody is signed in: Authenticate answers false and the auth code, access token
// and display name are empty, unless a test signs a player in with PlayGamesPlatform.StandInSignIn. No device, no
// network.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		static string standInDisplayName;
		static string standInAuthCode;
		static string standInAccessToken;

		PlayGamesClientConfiguration configuration;
		bool authenticated;

		/// <summary>Achievements reported through ReportProgress while signed in: id to progress.</summary>
		public readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			this.configuration = configuration;
		}

		public static bool DebugLogEnabled { get; set; }

		/// <summary>True once Activate made this the active social platform.</summary>
		public static bool IsActive { get; private set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
				}
				return instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			instance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			IsActive = true;
			return Instance;
		}

		/// <summary>Stand-in control for tests: the next Authenticate signs this player in.</summary>
		public static void StandInSignIn(string displayName, string serverAuthCode, string accessToken)
		{
			standInDisplayName = displayName;
			standInAuthCode = serverAuthCode;
			standInAccessToken = accessToken;
		}

		/// <summary>Stand-in control for tests: no player, no instance, not active.</summary>
		public static void StandInReset()
		{
			standInDisplayName = null;
			standInAuthCode = null;
			standInAccessToken = null;
			instance = null;
			IsActive = false;
		}

		public void Authenticate(Action<bool> callback)
		{
			authenticated = standInDisplayName != null;
			if (callback != null)
			{
				callback(authenticated);
			}
		}

		public bool IsAuthenticated()
		{
			return authenticated;
		}

		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
		{
			if (callback == null)
			{
				return;
			}
			if (authenticated)
			{
				callback(CommonStatusCodes.Success, standInAuthCode ?? string.Empty);
			}
			else
			{
				callback(CommonStatusCodes.SignInRequired, null);
			}
		}

		public string GetAccessToken()
		{
			return authenticated ? standInAccessToken : null;
		}

		public string GetUserDisplayName()
		{
			return authenticated ? standInDisplayName : string.Empty;
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool success = authenticated && !string.IsNullOrEmpty(achievementID);
			if (success)
			{
				ReportedProgress[achievementID] = progress;
			}
			if (callback != null)
			{
				callback(success);
			}
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum CommonStatusCodes
	{
		SuccessCached = -1,
		Success = 0,
		SignInRequired = 4,
		NetworkError = 7,
		InternalError = 8,
		Error = 13,
		Timeout = 15,
		Canceled = 16,
	}

	public struct PlayGamesClientConfiguration
	{
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames.OurUtils
{
	public class PlayGamesHelperObject
	{
		/// <summary>
		/// Runs the action on the game thread. The stand-in has only the game thread, so the action runs now.
		/// </summary>
		public static void RunOnGameThread(Action action)
		{
			if (action == null)
			{
				throw new ArgumentNullException("action");
			}
			action();
		}
	}
}
