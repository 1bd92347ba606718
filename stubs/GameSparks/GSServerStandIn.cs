// Stand-in for the game's GameSparks server (its cloud scripts are not part of this code and are not
// rebuilt): in process, it computes no game rules. Device authentication signs the device's player in
// (one player id per device id, NewPlayer the first time). Each LogEvent is answered by its event key:
// an answer a test set (SetAnswer), else the file data/<EventKey>.json beside this code
// ({"scriptData": {...}} and/or {"error": {...}}; "$request.<name>" in it stands for what the request sent as
// that attribute), else success with empty script data. FacebookConnect accepts the token that the Facebook
// stand-in gave its signed-in user, and links the player to that user; AddFacebookFriends answers only the
// players of its answer whose Facebook ids were sent; SetTutorialStage is answered with its file's answer for the
// stage it sent (if any). The player's document that AddUser (or a set GetUser answer) gives is kept (a plain store
// under UnityEngine.StandIn.DataFolder), with the tutorial stage that SetTutorialStage saves, and given back by
// GetUser, so a later run logs the same player in where the tutorial was left; so is the Google Play account linked
// to the player (GooglePlayConnect, AddGooglePlayIdToUser, SocialDisconnect). Every request is kept in Requests,
// so a run shows what the client sent. Answers and pushed messages reach the game on the next frame, when
// GameSparksUnity's Update calls Deliver (tests without that component call Deliver themselves).
// The battles' answers that must follow what was sent are computed in GSServerStandIn.Battles.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using GameSparks.Api.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public static partial class GSServerStandIn
	{
		/// <summary>
		/// One request as the server got it: the event key (for a built-in request, its name less
		/// "Request", e.g. "DeviceAuthentication") and its attributes.
		/// </summary>
		public class ReceivedRequest
		{
			public string EventKey { get; private set; }
			public GSData Attributes { get; private set; }

			internal ReceivedRequest(string eventKey, GSData attributes)
			{
				EventKey = eventKey;
				Attributes = attributes;
			}

			public override string ToString()
			{
				return EventKey + " " + Attributes.JSON;
			}
		}

		private const string UserIdToken = "\"$userId\"";
		private const string DisplayNameToken = "\"$displayName\"";
		private const string NowToken = "\"$now\"";
		private const string FacebookIdToken = "\"$facebookId\"";
		private static readonly Regex RequestToken = new Regex("\"\\$request\\.(\\w+)\"");
		private const int TutorialFinishStage = 34;

		private static readonly List<ReceivedRequest> requests = new List<ReceivedRequest>();
		private static readonly Dictionary<string, string> answers = new Dictionary<string, string>();
		private static readonly Dictionary<string, JObject> players = new Dictionary<string, JObject>();
		private static List<Action> pending = new List<Action>();

		public static List<ReceivedRequest> Requests
		{
			get { return requests; }
		}

		/// <summary>
		/// The folder of the answer files, by default data/ of this stand-in as copied beside the build.
		/// </summary>
		public static string AnswersFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "stubs", "GameSparks", "data");

		/// <summary>
		/// Where the players are kept: GameSparksServer/ under the Unity stand-in's data folder.
		/// </summary>
		public static string PlayersFolder
		{
			get { return Path.Combine(UnityEngine.StandIn.DataFolder, "GameSparksServer"); }
		}

		/// <summary>
		/// Answers every later request with this event key by this JSON
		/// ({"scriptData": {...}} and/or {"error": {...}}), in place of its file.
		/// </summary>
		public static void SetAnswer(string eventKey, string json)
		{
			answers[eventKey] = json;
		}

		/// <summary>
		/// A server push: on the next delivery the script message with this code and data goes to
		/// ScriptMessage.Listener.
		/// </summary>
		public static void Push(string extCode, string json)
		{
			JObject message = new JObject();
			message["extCode"] = extCode;
			message["data"] = GSData.ParseObject(json);
			Enqueue(() =>
			{
				if (ScriptMessage.Listener != null)
				{
					ScriptMessage.Listener(new ScriptMessage(new GSData(message)));
				}
			});
		}

		/// <summary>
		/// Forgets the requests, the set answers, what waits to be delivered and the session (the
		/// player files stay).
		/// </summary>
		public static void Reset()
		{
			requests.Clear();
			answers.Clear();
			players.Clear();
			pending = new List<Action>();
			GS.ResetSession();
		}

		/// <summary>
		/// Hands out the answers and messages that were waiting, in the order they came. What they
		/// cause to be sent waits for the next call.
		/// </summary>
		public static void Deliver()
		{
			List<Action> due = pending;
			pending = new List<Action>();
			foreach (Action action in due)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogError(e);
				}
			}
		}

		internal static void Enqueue(Action action)
		{
			pending.Add(action);
		}

		internal static void Receive(GSInstance instance, string requestType, GSRequestData request, Action<GSData> callback)
		{
			JObject attributes = (JObject)request.Object.DeepClone();
			string eventKey = requestType;
			if (requestType == "LogEvent")
			{
				eventKey = (string)attributes["eventKey"];
				attributes.Remove("eventKey");
			}
			requests.Add(new ReceivedRequest(eventKey, new GSData(attributes)));
			// A device authentication signs the session in when its answer arrives. Any other request is acted on as
			// the server gets it (a restart right after sending does not undo it); the game gets the answer, or a
			// timeout when its session was lost meanwhile.
			if (requestType == "DeviceAuthentication")
			{
				Enqueue(() => callback(new GSData(Answer(instance, requestType, eventKey, attributes))));
				return;
			}
			JObject answer = Answer(instance, requestType, eventKey, attributes);
			Enqueue(() => callback(new GSData(instance.Available ? answer : Error(new JObject { ["error"] = "timeout" }))));
		}

		private static JObject Answer(GSInstance instance, string requestType, string eventKey, JObject attributes)
		{
			if (!instance.Available)
			{
				return Error(new JObject { ["error"] = "timeout" });
			}
			if (requestType == "DeviceAuthentication")
			{
				return Authenticate(instance, (string)attributes["deviceId"]);
			}
			if (!instance.Authenticated)
			{
				return Error(new JObject { ["authentication"] = "NOTAUTHORIZED" });
			}

			JObject player = Player(instance.UserId);
			if (requestType == "ChangeUserDetails" && attributes["displayName"] != null && !answers.ContainsKey(eventKey))
			{
				player["displayName"] = attributes["displayName"];
				SavePlayer(player);
			}
			if (eventKey == "SetTutorialStage" && player["userData"] is JObject)
			{
				// The player's tutorial goes on from the stage saved last; its last stage (Finish) ends it.
				player["userData"]["TutorialStage"] = attributes["stage"];
				player["userData"]["TutorialFinished"] = (int)attributes["stage"] == TutorialFinishStage;
				SavePlayer(player);
				// What the server gives on reaching a stage is the file's answer for that stage (by its number), kept for the player.
				JObject stageAnswer = StoredAnswer(eventKey, player, attributes)[(string)attributes["stage"]] as JObject ?? new JObject { ["scriptData"] = new JObject() };
				KeepChanges(eventKey, player, stageAnswer);
				return stageAnswer;
			}
			if (eventKey == "GetUser" && player["userData"] is JObject)
			{
				return new JObject { ["scriptData"] = new JObject { ["userData"] = player["userData"].DeepClone() } };
			}

			if (requestType == "GooglePlayConnect" || eventKey == "AddGooglePlayIdToUser" || requestType == "SocialDisconnect")
			{
				return GooglePlayLink(instance, requestType, eventKey, attributes, player);
			}

			// A Facebook token that Facebook's stand-in gave its signed-in user links the player to that Facebook user;
			// any other token gets the file's refusal.
			Facebook.Unity.AccessToken facebook = Facebook.Unity.AccessToken.CurrentAccessToken;
			if (requestType == "FacebookConnect" && facebook != null && (string)attributes["accessToken"] == facebook.TokenString)
			{
				player["facebookId"] = facebook.UserId;
				SavePlayer(player);
				return new JObject { ["userId"] = player["userId"], ["displayName"] = player["displayName"], ["newPlayer"] = false };
			}

			bool setAnswer = answers.ContainsKey(eventKey);
			JObject computed = BattleAnswer(eventKey, attributes, player, setAnswer)
				?? PlayerAnswer(requestType, eventKey, attributes, player, setAnswer)
				?? EconomyAnswer(eventKey, attributes, player, setAnswer)
				?? GuardianAnswer(eventKey, attributes, player, setAnswer)
				?? ClanAnswer(eventKey, attributes, player, setAnswer);
			if (computed != null)
			{
				return computed;
			}

			JObject answer = StoredAnswer(eventKey, player, attributes);
			KeepChanges(eventKey, player, answer);
			// Of the players in its answer, AddFacebookFriends finds those whose Facebook ids the request sent.
			JArray facebookIds = attributes.SelectToken("facebookIds.json") as JArray;
			if (eventKey == "AddFacebookFriends" && facebookIds != null && answer.SelectToken("scriptData.users") is JArray users)
			{
				answer["scriptData"]["users"] = new JArray(users.Where(user => facebookIds.Any(id => (string)id == (string)user["FacebookId"])));
			}
			if ((eventKey == "AddUser" || eventKey == "GetUser") && answer["scriptData"] is JObject && answer["scriptData"]["userData"] is JObject)
			{
				player["userData"] = answer["scriptData"]["userData"].DeepClone();
				SavePlayer(player);
			}
			return answer;
		}

		/// <summary>
		/// The player's Google Play account: GooglePlayConnect links the account its code stands for (there is no
		/// Google server to exchange the code with: the Play Games stand-in's code names the account; an empty code
		/// is refused) and answers as an authentication of the same player; the game's AddGooglePlayIdToUser script
		/// writes the linked account into the user's document and answers it; SocialDisconnect of "GY" unlinks both.
		/// </summary>
		private static JObject GooglePlayLink(GSInstance instance, string requestType, string eventKey, JObject attributes, JObject player)
		{
			JObject userData = player["userData"] as JObject;
			if (requestType == "GooglePlayConnect")
			{
				string code = (string)attributes["code"];
				if (string.IsNullOrEmpty(code))
				{
					return Error(new JObject { ["accessToken"] = "NOTAUTHENTICATED" });
				}
				player["googlePlayId"] = code;
				SavePlayer(player);
				return new JObject { ["userId"] = instance.UserId, ["displayName"] = player["displayName"], ["newPlayer"] = false, ["authToken"] = instance.authToken };
			}
			if (requestType == "SocialDisconnect")
			{
				if ((string)attributes["systemId"] == "GY")
				{
					player.Remove("googlePlayId");
					if (userData != null) userData["GooglePlayId"] = null;
					SavePlayer(player);
				}
				return new JObject();
			}
			if (userData == null || player["googlePlayId"] == null)
			{
				return Error(new JObject { ["error"] = "no Google Play account linked" });
			}
			userData["GooglePlayId"] = player["googlePlayId"];
			SavePlayer(player);
			return new JObject { ["scriptData"] = new JObject { ["user"] = userData.DeepClone() } };
		}

		private static JObject Authenticate(GSInstance instance, string deviceId)
		{
			string userId = UserIdOf(deviceId);
			bool newPlayer = !PlayerExists(userId);
			JObject player = Player(userId);
			if (newPlayer)
			{
				player["deviceId"] = deviceId;
				SavePlayer(player);
			}
			instance.SignIn(userId, Guid.NewGuid().ToString("N"));
			JObject answer = new JObject();
			answer["userId"] = userId;
			answer["displayName"] = player["displayName"];
			answer["newPlayer"] = newPlayer;
			answer["authToken"] = instance.authToken;
			return answer;
		}

		/// <summary>
		/// The set answer, else the file, else success with empty script data. In it the strings
		/// "$userId" and "$displayName" stand for the signed-in player's, "$now" for the server's
		/// clock (UTC, ISO 8601), "$facebookId" for the Facebook user the player is linked to,
		/// "$request.&lt;name&gt;" for the request's attribute of that name (null when it sent none).
		/// </summary>
		private static JObject StoredAnswer(string eventKey, JObject player, JObject attributes)
		{
			string json;
			if (!answers.TryGetValue(eventKey, out json))
			{
				string path = Path.Combine(AnswersFolder, eventKey + ".json");
				json = File.Exists(path) ? File.ReadAllText(path) : null;
			}
			if (json == null)
			{
				return new JObject { ["scriptData"] = new JObject() };
			}
			json = json.Replace(UserIdToken, JsonConvert.ToString((string)player["userId"]))
				.Replace(DisplayNameToken, JsonConvert.ToString((string)player["displayName"] ?? string.Empty))
				.Replace(FacebookIdToken, player["facebookId"] != null ? JsonConvert.ToString((string)player["facebookId"]) : "null")
				.Replace(NowToken, JsonConvert.ToString(DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture)));
			json = RequestToken.Replace(json, m => attributes[m.Groups[1].Value] != null ? attributes[m.Groups[1].Value].ToString(Formatting.None) : "null");
			JObject answer = GSData.ParseObject(json);
			JToken error = answer["error"];
			if (error != null && error.Type != JTokenType.Object)
			{
				answer["error"] = new JObject { ["error"] = error };
			}
			return answer;
		}

		/// <summary>
		/// Adds exp to the player's total (UserExp); the level follows the init data's player levels, the highest whose
		/// expRequired the total reaches (UserLevel, when it rises). The new totals go into scriptData.
		/// </summary>
		internal static void GainExp(JObject user, int exp, JObject scriptData)
		{
			user["Experience"] = (int)user["Experience"] + exp;
			scriptData["UserExp"] = user["Experience"];
			int level = InitData()["playerLevels"].Where(l => (int)l["expRequired"] <= (int)user["Experience"]).Select(l => (int)l["level"]).DefaultIfEmpty(1).Max();
			if (level > (int)user["Level"])
			{
				user["Level"] = level;
				scriptData["UserLevel"] = level;
			}
		}

		/// <summary>
		/// Adds amount (less than 0 takes it) to the player's field (Gold, Gems, ...) and puts the new total into scriptData
		/// under change (UserGold, UserGems, ...); false, changing nothing, when the player has less than is taken.
		/// </summary>
		internal static bool AddTo(JObject user, string field, int amount, string change, JObject scriptData)
		{
			int total = (int)user[field] + amount;
			if (total < 0)
			{
				return false;
			}
			user[field] = total;
			scriptData[change] = total;
			return true;
		}

		private static JObject Error(JObject error)
		{
			return new JObject { ["error"] = error };
		}

		private static string UserIdOf(string deviceId)
		{
			using (SHA256 sha = SHA256.Create())
			{
				byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(deviceId ?? string.Empty));
				StringBuilder id = new StringBuilder(24);
				for (int i = 0; i < 12; i++)
				{
					id.Append(hash[i].ToString("x2"));
				}
				return id.ToString();
			}
		}

		private static string PlayerPath(string userId)
		{
			return Path.Combine(PlayersFolder, userId + ".json");
		}

		private static bool PlayerExists(string userId)
		{
			return players.ContainsKey(userId) || File.Exists(PlayerPath(userId));
		}

		private static JObject Player(string userId)
		{
			JObject player;
			if (!players.TryGetValue(userId, out player))
			{
				string path = PlayerPath(userId);
				player = File.Exists(path) ? GSData.ParseObject(File.ReadAllText(path)) : new JObject { ["userId"] = userId };
				players[userId] = player;
			}
			return player;
		}

		private static void SavePlayer(JObject player)
		{
			Directory.CreateDirectory(PlayersFolder);
			File.WriteAllText(PlayerPath((string)player["userId"]), player.ToString(Formatting.Indented));
		}
	}
}
