// Stand-in for the game's GameSparks server (part of GSServerStandIn): the answers of its guardian requests that must
// follow what was sent and the player's document. FeedDragon, TrainingDragon and HappinessDragon meet the guardian's
// need: its points of that need become the most its level in the init data's dragonLevels holds, the need's date the
// server's clock, and the player gets the gems that level names for it (UserGems); the guardian comes back whole
// ("dragon", which the request gives the user's dragon before its caller tries the level-up). LevelUpDragon, once
// each need with a most above 0 reaches the init data's dragonLevelUpTrigger of it, raises the guardian to its next
// level with that level's stage (a new stage is the next dragon in the init data's dragons, hungry) and its points 0,
// sent as its level-up (UserDragonLevelUp). RespawnDragon brings the stunned guardian back ("dragon"); RenameDragon
// keeps the name sent.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public static partial class GSServerStandIn
	{
		private static readonly string[] Needs = { "Feed", "Training", "Happiness" };
		private static readonly string[] GuardianRequests = { "FeedDragon", "TrainingDragon", "HappinessDragon", "LevelUpDragon", "RespawnDragon", "RenameDragon" };

		/// <summary>
		/// The computed answer, or null to answer the request as any other.
		/// </summary>
		private static JObject GuardianAnswer(string eventKey, JObject attributes, JObject player, bool setAnswer)
		{
			JObject user = player["userData"] as JObject;
			if (setAnswer || user == null || !GuardianRequests.Contains(eventKey))
			{
				return null;
			}
			JObject guardian = Guardian(user);
			JObject scriptData = new JObject();
			string need = Needs.FirstOrDefault(n => eventKey == n + "Dragon");
			if (need != null)
			{
				JObject level = DragonLevel(guardian);
				guardian[need.ToLowerInvariant() + "Points"] = level["max" + need + "Points"];
				guardian["last" + need + "Date"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
				AddTo(user, "Gems", (int)level["gemsFor" + need], "UserGems", scriptData);
				scriptData["dragon"] = guardian.DeepClone();
			}
			else if (eventKey == "LevelUpDragon")
			{
				if (!LevelUpGuardian(guardian))
				{
					return Error(new JObject { ["error"] = "the guardian's points do not reach its level-up" });
				}
				scriptData["UserDragonLevelUp"] = guardian.DeepClone();
			}
			else if (eventKey == "RespawnDragon")
			{
				guardian["isStunned"] = false;
				scriptData["dragon"] = guardian.DeepClone();
			}
			else if (eventKey == "RenameDragon")
			{
				guardian["nickName"] = attributes["nickName"];
			}
			SavePlayer(player);
			return Script(scriptData);
		}

		/// <summary>
		/// The player's guardian: his dragon of the category he uses.
		/// </summary>
		private static JObject Guardian(JObject user)
		{
			return user["Dragons"].Children<JProperty>().Select(d => (JObject)d.Value).FirstOrDefault(d => (int)d["dragonCategory"] == (int)user["UsedDragon"]);
		}

		private static JObject DragonLevel(JObject guardian)
		{
			return (JObject)InitData()["dragonLevels"][(int)guardian["level"] - 1];
		}

		/// <summary>
		/// The next level of the init data's dragonLevels, when each need the guardian's level has reaches the trigger.
		/// </summary>
		private static bool LevelUpGuardian(JObject guardian)
		{
			JObject initData = InitData();
			JObject level = DragonLevel(guardian);
			float trigger = (float)initData["gameSettings"]["dragonLevelUpTrigger"];
			if ((int)guardian["level"] >= ((JArray)initData["dragonLevels"]).Count
				|| Needs.Any(need => (int)level["max" + need + "Points"] > 0 && (int)guardian[need.ToLowerInvariant() + "Points"] < trigger * (int)level["max" + need + "Points"]))
			{
				return false;
			}
			RaiseGuardian(guardian, (int)guardian["level"] + 1);
			return true;
		}

		/// <summary>
		/// The guardian at this level of the init data's dragonLevels, with its stage and its points 0; at a new stage it
		/// is the next dragon in the init data's dragons, hungry (no feed date, which the game takes from a level-up).
		/// </summary>
		private static void RaiseGuardian(JObject guardian, int level)
		{
			JObject initData = InitData();
			int stage = (int)initData["dragonLevels"][level - 1]["stage"];
			if (stage != (int)guardian["stage"])
			{
				JArray dragons = (JArray)initData["dragons"];
				guardian["codeName"] = dragons[dragons.IndexOf(dragons.First(d => (string)d["entityCodeName"] == (string)guardian["codeName"])) + 1]["entityCodeName"];
				guardian.Remove("lastFeedDate");
			}
			guardian["stage"] = stage;
			guardian["level"] = level;
			foreach (string need in Needs)
			{
				guardian[need.ToLowerInvariant() + "Points"] = 0;
			}
		}
	}
}
