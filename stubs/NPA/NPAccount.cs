// Stand-in for the NPA (TOY) account SDK (namespace NPA) as CyletixTOYManager, CustomerSupportManager and
// CyletixMAPWrapper call it: entering TOY, login, user info, push registration, the customer-support plate and the
// MAP analytics calls. Nobody is logged in: EnterToy and GetUserInfo answer an invalid session, a login answers
// "not logged in", unless a test signs a user in with NPAccount.StandInSignIn. Answers go to the listener at once.
// MAP calls are accepted and the last events kept. No device, no network.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using SimpleJSON;

namespace NPA
{
	public class NPAccount
	{
		/// <summary>Error code of a call that needs a session when there is none (an auth crash error).</summary>
		public const int ErrorSessionInvalid = -2;

		/// <summary>Error code of a login that did not log anyone in.</summary>
		public const int ErrorNotLoggedIn = -1;

		const int KeptEvents = 100;

		static NPAccount instance;

		string standInNpsn;
		string standInNpToken;
		bool loggedIn;

		public static NPAccount Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new NPAccount();
				}
				return instance;
			}
		}

		/// <summary>Lines written through ToyDebugLog.</summary>
		public static readonly List<string> DebugLog = new List<string>();

		public string MapStage { get; private set; }

		public bool MapLogEnabled { get; private set; }

		public string MapLogLevel { get; private set; }

		public readonly Dictionary<string, object> MapGlobalDefaultValues = new Dictionary<string, object>();

		/// <summary>The last MAP events reported: name and the data given with it.</summary>
		public readonly List<KeyValuePair<string, Dictionary<string, object>>> MapEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

		/// <summary>The customer-support info last handed to ShowPlate or ShowCustomerService.</summary>
		public NPCSInfo LastCSInfo { get; private set; }

		public INPGCMListener PushListener { get; private set; }

		/// <summary>Stand-in control for tests: the account has this user, so TOY entry, login and user info succeed.</summary>
		public static void StandInSignIn(string npsn, string npToken)
		{
			Instance.standInNpsn = npsn;
			Instance.standInNpToken = npToken;
		}

		/// <summary>Stand-in control for tests: a new account object with no user and no state.</summary>
		public static void StandInReset()
		{
			instance = null;
			DebugLog.Clear();
		}

		public static void ToyDebugLog(string message)
		{
			DebugLog.Add(message);
			UnityEngine.Debug.Log(message);
		}

		public bool isAuthCrashError(int errorCode)
		{
			return errorCode == ErrorSessionInvalid;
		}

		public void EnterToy(INPListener listener)
		{
			loggedIn = standInNpsn != null;
			Answer(listener, NPRequestTypeTag.NPRequestTypeEnterToy, loggedIn ? 0 : ErrorSessionInvalid, "no session", null);
		}

		public void Login(INPListener listener)
		{
			Login(NPRequestTypeTag.NPRequestTypeLogin, listener);
		}

		public void Login(NPLoginType type, INPListener listener)
		{
			Login(type == NPLoginType.NPLoginTypeGuest ? NPRequestTypeTag.NPRequestTypeLoginWithGuest : NPRequestTypeTag.NPRequestTypeLogin, listener);
		}

		void Login(NPRequestTypeTag tag, INPListener listener)
		{
			loggedIn = standInNpsn != null;
			Answer(listener, tag, loggedIn ? 0 : ErrorNotLoggedIn, "not logged in", null);
		}

		public void GetUserInfo(INPListener listener)
		{
			if (!loggedIn)
			{
				Answer(listener, NPRequestTypeTag.NPRequestTypeGetUserInfo, ErrorSessionInvalid, "no session", null);
				return;
			}
			var result = new JObject();
			result["npsn"] = standInNpsn;
			result["npToken"] = standInNpToken;
			Answer(listener, NPRequestTypeTag.NPRequestTypeGetUserInfo, 0, null, result);
		}

		/// <summary>Push needs a logged-in user: the listener hears 0 then, else the not-logged-in code.</summary>
		public void RegisterPush(INPGCMListener listener)
		{
			PushListener = listener;
			if (listener != null)
			{
				listener.OnGCMResult(loggedIn ? 0 : ErrorNotLoggedIn);
			}
		}

		/// <summary>
		/// Opens the support plate. Without a logged-in user it answers "not logged in" at once; with one the plate
		/// stays open (nobody presses its buttons).
		/// </summary>
		public void ShowPlate(int plateType, NPCSInfo csInfo, INPPlateListener listener)
		{
			LastCSInfo = csInfo;
			if (!loggedIn && listener != null)
			{
				listener.OnActionPerformedResult(MakeResult(NPRequestTypeTag.NPRequestTypePlateButtonClick, ErrorNotLoggedIn, "not logged in", null));
			}
		}

		public void ShowCustomerService(NPCSInfo csInfo)
		{
			LastCSInfo = csInfo;
		}

		public void MapInit(string stage)
		{
			MapStage = stage;
		}

		public void MapSetOptions(bool logEnabled, string logLevel)
		{
			MapLogEnabled = logEnabled;
			MapLogLevel = logLevel;
		}

		public void MapSetGlobalDefaultValues(Dictionary<string, object> values)
		{
			MapGlobalDefaultValues.Clear();
			if (values != null)
			{
				foreach (var pair in values)
				{
					MapGlobalDefaultValues[pair.Key] = pair.Value;
				}
			}
		}

		public void MapReportCustomEvent(string eventName, Dictionary<string, object> data)
		{
			MapEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName,
				data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data)));
			if (MapEvents.Count > KeptEvents)
			{
				MapEvents.RemoveAt(0);
			}
		}

		static void Answer(INPListener listener, NPRequestTypeTag tag, int errorCode, string errorText, JToken result)
		{
			if (listener != null)
			{
				listener.OnResult(MakeResult(tag, errorCode, errorText, result));
			}
		}

		static NPResult MakeResult(NPRequestTypeTag tag, int errorCode, string errorText, JToken result)
		{
			var json = new JObject();
			json["errorCode"] = errorCode;
			if (errorCode != 0)
			{
				json["errorText"] = errorText;
			}
			if (result != null)
			{
				json["result"] = result;
			}
			return new NPResult(tag, JSONNode.Parse(json.ToString()));
		}
	}
}
