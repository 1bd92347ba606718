// Stand-in for the game's GameSparks server, its battles (part of GSServerStandIn): the answers that must follow
// what was sent. InitBattle opens a battle with a new id, which LoadBattle names again; the battle (its enemy mode
// and enemy or campaign level) is kept for the player. EndBattle gives the stars for the progress sent, as the game
// counts them (GameplayManager.CalcStarsForDestructionProgress): for a PvP battle the PvP score, for a campaign level
// its score and, on a win, what is left of the level's reward in the init data the game downloads (gold, gems, exp,
// cards), added to the player's document and sent as its changes; the win that opens versus mode hatches the player's
// guardian if it is still an egg (the next stage of its dragon in that init data). The campaign scores are kept for
// GetUserCampaignScoresList. A chest stolen after a PvP win (PostBattleStealChest) goes into the player's first free
// chest slot. A replay saved (SaveReplay) is kept with its battle (who fought it, the progress its end sent, when it
// was saved); GetReplaysList lists the player's kept replays, whichever side the player was on (the request's
// filters are not applied).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public static partial class GSServerStandIn
	{
		/// <summary>
		/// The init data the server's scripts read: the file the game downloads, under the Unity stand-in's web folder.
		/// </summary>
		private static readonly string[] InitDataPath = { "cdn.game-assets.example", "initData", "standin_p", "InitData_1" };

		/// <summary>
		/// The computed answer to a battle's request, or null to answer it as any other. A set answer (setAnswer) wins:
		/// then the battle, its progress and its replay are still kept, and nothing else is computed.
		/// </summary>
		private static JObject BattleAnswer(string eventKey, JObject attributes, JObject player, bool setAnswer)
		{
			if (eventKey == "InitBattle")
			{
				player["battle"] = attributes.DeepClone();
				player["battle"]["battleId"] = Guid.NewGuid().ToString("N").Substring(0, 24);
				return setAnswer ? null : Script(new JObject { ["battleId"] = player["battle"]["battleId"] });
			}
			else if (eventKey == "LoadBattle" && !setAnswer && player["battle"] is JObject)
			{
				return Script(new JObject { ["battleId"] = player["battle"]["battleId"] });
			}
			else if (eventKey == "EndBattle" && player["battle"] is JObject)
			{
				float winProgress = (float)attributes["endBattleData"]["json"]["winProgress"];
				player["battle"]["winProgress"] = winProgress;
				if (!setAnswer && player["userData"] is JObject)
				{
					return EndBattle((JObject)player["battle"], winProgress, player);
				}
			}
			else if (eventKey == "SaveReplay" && player["battle"] is JObject)
			{
				KeepReplay(attributes, (JObject)player["battle"], player);
			}
			else if (eventKey == "GetReplaysList" && !setAnswer)
			{
				return Script(new JObject { ["replays"] = player["replays"] ?? new JArray() });
			}
			else if (eventKey == "PostBattleStealChest" && !setAnswer && player["userData"] is JObject)
			{
				return StealChest((JObject)attributes["chest"]["json"], player);
			}
			else if (eventKey == "GetUserCampaignScoresList" && !setAnswer)
			{
				return Script(new JObject { ["campaignScores"] = player["campaignScores"] ?? new JArray() });
			}
			return null;
		}

		private static JObject EndBattle(JObject battle, float winProgress, JObject player)
		{
			int stars = global::Core.GameplayManager.CalcStarsForDestructionProgress(winProgress);
			JObject user = (JObject)player["userData"];
			JObject scriptData = new JObject();
			if ((string)battle["enemyMode"] == "PvP")
			{
				if (stars > 0)
				{
					user["StarsForChest"] = (int)user["StarsForChest"] + stars;
				}
				scriptData["PvpBattleScore"] = new JObject { ["stars"] = stars, ["trophies"] = 0, ["finalTrophies"] = user["Trophies"], ["finalStarsForChest"] = user["StarsForChest"] };
			}
			else
			{
				scriptData["campaignScore"] = CampaignScore((string)battle["enemyOrCampaignId"], stars, player, scriptData);
			}
			SavePlayer(player);
			return Script(scriptData);
		}

		/// <summary>
		/// The level's score for this battle; on a win the kept score takes the level's whole reward and the player what
		/// was not earned before (its changes go into scriptData).
		/// </summary>
		private static JObject CampaignScore(string campaignId, int stars, JObject player, JObject scriptData)
		{
			if (!(player["campaignScores"] is JArray))
			{
				player["campaignScores"] = new JArray();
			}
			JArray scores = (JArray)player["campaignScores"];
			JObject kept = scores.Children<JObject>().FirstOrDefault(s => (string)s["campaignId"] == campaignId);
			if (kept == null)
			{
				kept = new JObject { ["campaignId"] = campaignId, ["earnedGold"] = 0, ["earnedGems"] = 0, ["earnedExp"] = 0, ["earnedCards"] = new JArray(), ["stars"] = 0 };
				scores.Add(kept);
			}
			JObject level = stars > 0 ? CampaignLevel(campaignId) : null;
			if (level != null)
			{
				JObject user = (JObject)player["userData"];
				Earn(user, kept, level, "goldToEarn", "earnedGold", "Gold", "UserGold", scriptData);
				Earn(user, kept, level, "gemsToEarn", "earnedGems", "Gems", "UserGems", scriptData);
				Earn(user, kept, level, "expToEarn", "earnedExp", "Experience", "UserExp", scriptData);
				JArray cards = new JArray(), exps = new JArray();
				JArray counts = (JArray)level["cardsToEarnCounts"];
				int i = 0;
				foreach (string card in level["cardsToEarn"].Values<string>())
				{
					int count = (int)counts[i++];
					JObject owned = user["Cards"][Card.CardToBaseCodeName(card)] as JObject;
					if (count <= 0 || ((JArray)kept["earnedCards"]).Values<string>().Contains(card) || owned == null) continue;
					owned["Experience"] = (int)owned["Experience"] + count;
					((JArray)kept["earnedCards"]).Add(card);
					cards.Add(card);
					exps.Add(count);
				}
				if (cards.Count > 0)
				{
					scriptData["UserCardExpChange"] = new JObject { ["codeNames"] = cards, ["exps"] = exps };
				}
				user["CampaignStars"] = (int)user["CampaignStars"] + Math.Max(0, stars - (int)kept["stars"]);
				int stageBefore = (int)user["CampaignStage"];
				user["CampaignStage"] = Math.Max(stageBefore, (int)level["stage"] + 1);
				int versus = (int)InitData()["gameSettings"]["campaignIdFinishedForPVP"] + 1;
				if (stageBefore < versus && (int)user["CampaignStage"] >= versus)
				{
					HatchGuardian(user, scriptData);
				}
				kept["stars"] = Math.Max(stars, (int)kept["stars"]);
			}
			JObject score = (JObject)kept.DeepClone();
			score["stars"] = stars;
			return score;
		}

		// The part of the level's reward not earned before goes to the player.
		private static void Earn(JObject user, JObject kept, JObject level, string toEarn, string earned, string userField, string change, JObject scriptData)
		{
			int more = (int)level[toEarn] - (int)kept[earned];
			if (more <= 0) return;
			kept[earned] = (int)level[toEarn];
			user[userField] = (int)user[userField] + more;
			scriptData[change] = user[userField];
		}

		private static JObject StealChest(JObject chest, JObject player)
		{
			JArray chests = (JArray)player["userData"]["Chests"];
			int slot = chests.IndexOf(chests.FirstOrDefault(c => c.Type == JTokenType.Null));
			if (slot < 0)
			{
				return Script(new JObject());
			}
			chests[slot] = chest;
			SavePlayer(player);
			return Script(new JObject { ["UserAddChest"] = new JObject { ["chests"] = new JArray(chest.DeepClone()), ["chestsIds"] = new JArray(slot) } });
		}

		private static void KeepReplay(JObject saved, JObject battle, JObject player)
		{
			JObject replay = (JObject)saved.DeepClone();
			replay["attackerId"] = player["userId"];
			replay["attackerName"] = player["userData"] != null ? player["userData"]["Name"] : null;
			replay["defenderId"] = battle["enemyOrCampaignId"];
			replay["winProgress"] = battle["winProgress"];
			replay["endDate"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
			if (!(player["replays"] is JArray))
			{
				player["replays"] = new JArray();
			}
			((JArray)player["replays"]).Add(replay);
			SavePlayer(player);
		}

		/// <summary>
		/// The win that opens versus mode hatches the player's guardian if it is still an egg: it takes the first level of
		/// the init data's dragonLevels past the egg's stage, sent as the guardian's level-up. As after the game's own
		/// hatch, the player's first-time hint of the hatch is done (FTUEEvents, as SetFTUEData keeps it).
		/// </summary>
		private static void HatchGuardian(JObject user, JObject scriptData)
		{
			JObject guardian = Guardian(user);
			if (guardian == null || (int)guardian["stage"] != 1) return;
			JArray levels = (JArray)InitData()["dragonLevels"];
			RaiseGuardian(guardian, levels.IndexOf(levels.First(l => (int)l["stage"] > 1)) + 1);
			scriptData["UserDragonLevelUp"] = guardian.DeepClone();
			user["FTUEEvents"]["GuardianHatch"] = JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(new FTUEData { eventStageType = global::Core.Enums.FTUEEventStageType.Finished }));
		}

		private static JObject CampaignLevel(string campaignId)
		{
			return InitData()["campaignSettings"].Children<JObject>().FirstOrDefault(c => (string)c["levelCodeName"] == campaignId);
		}

		private static JObject InitData()
		{
			string path = Path.Combine(UnityEngine.StandIn.WebFolder, Path.Combine(InitDataPath));
			return GSData.ParseObject(File.ReadAllText(path));
		}

		private static JObject Script(JObject scriptData)
		{
			return new JObject { ["scriptData"] = scriptData };
		}
	}
}
