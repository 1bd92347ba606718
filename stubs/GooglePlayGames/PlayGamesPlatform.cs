// Stand-in for the Google Play Games plugin for Unity (GooglePlayGames, the 0.9 API the game calls):
// PlayGamesPlatform (once activated, Unity's Social.Active: Social.localUser is its signed-in player),
// PlayGamesClientConfiguration and its Builder, BasicApi.CommonStatusCodes and OurUtils.PlayGamesHelperObject.
// Nobody is signed in: Authenticate answers false and the auth code, access token and display name are empty,
// unless a test signs a player in with PlayGamesPlatform.StandInSignIn. No device, no network: there is no Google
// server to exchange a server auth code with, so the code handed out names the signed-in player (the game's
// server stand-in reads it so).
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform instance;

		static string standInPlayerId;
		static string standInDisplayName;
		static string standInAccessToken;

		PlayGamesClientConfiguration configuration;
		bool authenticated;
		readonly PlayGamesLocalUser player;

		/// <summary>Achievements reported through ReportProgress while signed in: id to progress.</summary>
		public readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();

		PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			this.configuration = configuration;
			player = new PlayGamesLocalUser(this);
		}

		public static bool DebugLogEnabled { get; set; }

		/// <summary>True once Activate made this the active social platform.</summary>
		public static bool IsActive { get; private set; }

		public ILocalUser localUser
		{
			get { return player; }
		}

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
			Social.Active = Instance;
			return Instance;
		}

		/// <summary>Stand-in control for tests: the next Authenticate signs this player in.</summary>
		public static void StandInSignIn(string playerId, string displayName, string accessToken)
		{
			standInPlayerId = playerId;
			standInDisplayName = displayName;
			standInAccessToken = accessToken;
		}

		/// <summary>Stand-in control for tests: no player, no instance, not active (Unity's own platform again).</summary>
		public static void StandInReset()
		{
			standInPlayerId = null;
			standInDisplayName = null;
			standInAccessToken = null;
			if (Social.Active is PlayGamesPlatform)
			{
				Social.Active = null;
			}
			instance = null;
			IsActive = false;
		}

		public void Authenticate(Action<bool> callback)
		{
			authenticated = standInPlayerId != null;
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
				callback(CommonStatusCodes.Success, standInPlayerId);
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

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(authenticated && !string.IsNullOrEmpty(board));
			}
		}

		// The signed-in player's UI: nothing is drawn.
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }

		/// <summary>
		/// The platform's player as Social.localUser: signed in when the platform is.
		/// </summary>
		class PlayGamesLocalUser : ILocalUser
		{
			readonly PlayGamesPlatform platform;

			public PlayGamesLocalUser(PlayGamesPlatform platform)
			{
				this.platform = platform;
			}

			public string userName { get { return platform.GetUserDisplayName(); } }
			public string id { get { return platform.authenticated ? standInPlayerId : string.Empty; } }
			public bool isFriend { get { return false; } }
			public UserState state { get { return platform.authenticated ? UserState.Online : UserState.Offline; } }
			public IUserProfile[] friends { get { return new IUserProfile[0]; } }
			public bool authenticated { get { return platform.authenticated; } }
			public bool underage { get { return false; } }

			public void Authenticate(Action<bool> callback)
			{
				platform.Authenticate(callback);
			}

			public void Authenticate(Action<bool, string> callback)
			{
				platform.Authenticate(success =>
				{
					if (callback != null) callback(success, success ? null : "not signed in");
				});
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
