// Stand-in for the game's GameSparks server (its cloud scripts are not part of this code and are not
// rebuilt): in process, it computes no game rules. Device authentication signs the device's player in
// (one player id per device id, NewPlayer the first time). Each LogEvent is answered by its event key:
// an answer a test set (SetAnswer), else the file data/<EventKey>.json beside this code
// ({"scriptData": {...}} and/or {"error": {...}}), else success with empty script data. The player's
// document that AddUser answers is kept (a plain store under UnityEngine.StandIn.DataFolder), with the
// tutorial stage that SetTutorialStage saves, and given back by GetUser, so a later run logs the same
// player in where the tutorial was left. Every request is kept in Requests, so a run
// shows what the client sent. Answers and pushed messages reach the game on the next frame, when
// GameSparksUnity's Update calls Deliver (tests without that component call Deliver themselves).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using GameSparks.Api.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public static class GSServerStandIn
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
			Enqueue(() => callback(new GSData(Answer(instance, requestType, eventKey, attributes))));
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
			if (requestType == "ChangeUserDetails" && attributes["displayName"] != null)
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
			}
			if (eventKey == "GetUser" && player["userData"] is JObject)
			{
				return new JObject { ["scriptData"] = new JObject { ["userData"] = player["userData"].DeepClone() } };
			}

			JObject answer = StoredAnswer(eventKey, player);
			if (eventKey == "AddUser" && answer["scriptData"] is JObject && answer["scriptData"]["userData"] is JObject)
			{
				player["userData"] = answer["scriptData"]["userData"].DeepClone();
				SavePlayer(player);
			}
			return answer;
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
		/// clock (UTC, ISO 8601).
		/// </summary>
		private static JObject StoredAnswer(string eventKey, JObject player)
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
				.Replace(NowToken, JsonConvert.ToString(DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture)));
			JObject answer = GSData.ParseObject(json);
			JToken error = answer["error"];
			if (error != null && error.Type != JTokenType.Object)
			{
				answer["error"] = new JObject { ["error"] = error };
			}
			return answer;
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
