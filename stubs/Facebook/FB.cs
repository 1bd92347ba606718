// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB with Init, ActivateApp, login, log out, graph API and
// app requests, as the game calls them. Nobody is logged in: a login answers "not logged in" and the graph and app
// request calls answer the error "not logged in", unless a test signs a user in with FB.StandInLogIn. Nothing goes
// over the network; graph answers for a signed-in user come from FB.StandInGraphAnswers (set by a test).
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE,
	}

	public static class FB
	{
		const string NotLoggedIn = "not logged in";

		static string standInUserToken;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		/// <summary>Number of ActivateApp calls (app launch events the game reported).</summary>
		public static int ActivateAppCount { get; private set; }

		/// <summary>Stand-in control for tests: the next login succeeds with this token (null: logins fail).</summary>
		public static void StandInLogIn(string userId, string tokenString)
		{
			standInUserToken = tokenString;
			StandInUserId = userId;
		}

		public static string StandInUserId { get; private set; }

		/// <summary>Stand-in control for tests: graph answers for a signed-in user, by query.</summary>
		public static readonly Dictionary<string, Dictionary<string, object>> StandInGraphAnswers = new Dictionary<string, Dictionary<string, object>>();

		/// <summary>Stand-in control for tests: forgets the user, the answers and the init state.</summary>
		public static void StandInReset()
		{
			standInUserToken = null;
			StandInUserId = null;
			StandInGraphAnswers.Clear();
			AccessToken.CurrentAccessToken = null;
			IsInitialized = false;
			ActivateAppCount = 0;
		}

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
			}
			ActivateAppCount++;
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LoginResult result;
			if (standInUserToken != null)
			{
				AccessToken.CurrentAccessToken = new AccessToken(standInUserToken, StandInUserId);
				result = new LoginResult(null, false, AccessToken.CurrentAccessToken);
			}
			else
			{
				result = new LoginResult(NotLoggedIn, true, null);
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			GraphResult result;
			Dictionary<string, object> answer;
			if (!IsLoggedIn)
			{
				result = new GraphResult(NotLoggedIn, null);
			}
			else if (StandInGraphAnswers.TryGetValue(query, out answer))
			{
				result = new GraphResult(null, answer);
			}
			else
			{
				result = new GraphResult("no answer for " + query, null);
			}
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
			int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			AppRequestResult result;
			if (!IsLoggedIn)
			{
				result = new AppRequestResult(NotLoggedIn, null);
			}
			else
			{
				// The request goes to the chosen friends: the answer lists them as the SDK does, comma separated.
				var dict = new Dictionary<string, object>();
				dict["request"] = Guid.NewGuid().ToString("N");
				dict["to"] = to == null ? string.Empty : string.Join(",", to);
				result = new AppRequestResult(null, dict);
			}
			if (callback != null)
			{
				callback(result);
			}
		}
	}
}
