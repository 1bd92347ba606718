// Stand-in for the game's GameSparks server, its battles (part of GSServerStandIn): the answers that must follow
// what was sent. InitBattle opens a battle with a new id, which LoadBattle names again; the battle (its enemy mode
// and enemy or campaign level, and for a PvP battle the opponent's matchmaking data that the game sent with
// FindPVPUserById, as the lock gave it) is kept for the player. EndBattle gives the stars for the progress sent, as the
// game counts them (GameplayManager.CalcStarsForDestructionProgress): for a PvP battle the PvP score, a win adding the
// trophies that the opponent's matchmaking data names for it (TrophiesToWin) to the player's trophies; for a campaign
// level its score and, on a win, what is left of the level's reward in the init data the game downloads (gold, gems,
// exp, cards), added to the player's document and sent as its changes: a card the player finds (one he lacks or has
// no exp in, or of a higher rarity) also gives him the player exp of its rarities (the init data's xpCardCosts), as
// the game counts it out of the exp sent, and the level follows the exp (GainExp); the win that opens versus mode
// hatches the player's guardian if it is still an egg (the next stage of its dragon in that init data). The campaign
// scores are kept for GetUserCampaignScoresList. A chest stolen after a PvP win (PostBattleStealChest) goes into the
// player's first free chest slot past the first, which the game keeps for the free chest. A replay saved (SaveReplay)
// is kept with its battle (who fought it, the opponent's or the campaign level's name, the progress its end sent, when
// it was saved); GetReplaysList lists the player's kept replays, whichever side the player was on (the request's
// filters are not applied), and beside them those of a set answer (other players' battles against him).
using System;
using System.IO;
using System.Linq;
using Core.Enums;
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
		/// then the battle, its progress and its replay are still kept, and nothing else is computed; GetReplaysList's
		/// adds its replays to the kept ones.
		/// </summary>
		private static JObject BattleAnswer(string eventKey, JObject attributes, JObject player, bool setAnswer)
		{
			if (eventKey == "InitBattle")
			{
				player["battle"] = attributes.DeepClone();
				player["battle"]["battleId"] = Guid.NewGuid().ToString("N").Substring(0, 24);
				if ((string)attributes["enemyMode"] == "PvP" && player["opponent"] is JObject opponent && (string)opponent["UserId"] == (string)attributes["enemyOrCampaignId"])
				{
					player["battle"]["opponent"] = opponent;
				}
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
			else if (eventKey == "FindPVPUserById")
			{
				// The opponent as the lock gave him to the game, which sends it along to attack him.
				player["opponent"] = attributes["matchmakingData"]?["json"];
			}
			else if (eventKey == "SaveReplay" && player["battle"] is JObject)
			{
				KeepReplay(attributes, (JObject)player["battle"], player);
			}
			else if (eventKey == "GetReplaysList")
			{
				// A set answer names the other players' battles against the player (the world outside), listed beside his
				// own; a set refusal is given as it is.
				JObject set = setAnswer ? StoredAnswer(eventKey, player, attributes) : new JObject();
				if (set["error"] != null)
				{
					return null;
				}
				JArray replays = new JArray((player["replays"] as JArray ?? new JArray()).Children());
				if (set.SelectToken("scriptData.replays") is JArray others)
				{
					replays.Add(others.Children());
				}
				return Script(new JObject { ["replays"] = replays });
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
				int trophies = stars > 0 ? (int?)battle["opponent"]?["TrophiesToWin"] ?? 0 : 0;
				if (stars > 0)
				{
					user["StarsForChest"] = (int)user["StarsForChest"] + stars;
				}
				// The win and loss counts as the game keeps them from the score (GlobalResponse's PvpBattleScore).
				AddOne(user, stars > 0 ? new[] { "Wins", "WinsAttacks", "WinsAttacksInRow" } : new[] { "Loses", "LosesAttacks", "LosesAttacksInRow" });
				user[stars > 0 ? "LosesAttacksInRow" : "WinsAttacksInRow"] = 0;
				scriptData["PvpBattleScore"] = new JObject { ["stars"] = stars, ["trophies"] = trophies, ["finalTrophies"] = (int)user["Trophies"] + trophies, ["finalStarsForChest"] = user["StarsForChest"] };
				if (trophies != 0)
				{
					AddTo(user, "Trophies", trophies, "OnUserTrophiesChange", scriptData);
					user["MaxTrophies"] = Math.Max((int)user["MaxTrophies"], (int)user["Trophies"]);
				}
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
				int gold = Earn(kept, level, "goldToEarn", "earnedGold"), gems = Earn(kept, level, "gemsToEarn", "earnedGems"), exp = Earn(kept, level, "expToEarn", "earnedExp");
				if (gold > 0)
				{
					AddTo(user, "Gold", gold, "UserGold", scriptData);
				}
				if (gems > 0)
				{
					AddTo(user, "Gems", gems, "UserGems", scriptData);
				}
				JArray cards = new JArray(), exps = new JArray();
				JArray counts = (JArray)level["cardsToEarnCounts"];
				int i = 0;
				foreach (string card in level["cardsToEarn"].Values<string>())
				{
					int count = (int)counts[i++];
					JObject owned = user["Cards"][Card.CardToBaseCodeName(card)] as JObject;
					if (count <= 0 || ((JArray)kept["earnedCards"]).Values<string>().Contains(card)) continue;
					exp += FoundCardExp(owned, card);
					if (owned == null)
					{
						// A card the player lacks is added to his cards, as the game adds it.
						user["Cards"][Card.CardToBaseCodeName(card)] = owned = new JObject { ["CodeName"] = card, ["Experience"] = 0 };
					}
					owned["Experience"] = (int)owned["Experience"] + count;
					((JArray)kept["earnedCards"]).Add(card);
					cards.Add(card);
					exps.Add(count);
				}
				if (exp > 0)
				{
					GainExp(user, exp, scriptData);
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

		// The part of the level's reward not earned before, which goes to the player (0 when it was earned).
		private static int Earn(JObject kept, JObject level, string toEarn, string earned)
		{
			int more = Math.Max(0, (int)level[toEarn] - (int)kept[earned]);
			kept[earned] = (int)kept[earned] + more;
			return more;
		}

		/// <summary>
		/// The player exp that a card given to the player brings as the game counts it (LinkedCardsCache): the exp for
		/// the player of each rarity up to the card's (the init data's xpCardCosts) when he lacks the card or has no exp
		/// in it, else of each rarity above his card's up to the given card's.
		/// </summary>
		internal static int FoundCardExp(JObject owned, string card)
		{
			JObject init = InitData();
			Func<string, int> rarity = code => (int)Enum.Parse<Rarity>((string)init["gameCards"].First(c => (string)c["codeName"] == code)["rarity"]);
			int above = owned == null || (double)owned["Experience"] < 0.1 ? -1 : rarity((string)owned["CodeName"]);
			int upTo = rarity(card);
			return init["xpCardCosts"].Where(c => (int)Enum.Parse<Rarity>((string)c["rarity"]) > above && (int)Enum.Parse<Rarity>((string)c["rarity"]) <= upTo).Sum(c => (int)c["expRewardForPlayer"]);
		}

		private static void AddOne(JObject user, string[] fields)
		{
			foreach (string field in fields)
			{
				user[field] = (int)user[field] + 1;
			}
		}

		private static JObject StealChest(JObject chest, JObject player)
		{
			// The first slot is the free chest's: the game asks for the free chest while it is empty.
			JArray chests = (JArray)player["userData"]["Chests"];
			int slot = chests.IndexOf(chests.Skip(1).FirstOrDefault(c => c.Type == JTokenType.Null));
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
			replay["defenderName"] = (string)battle["enemyMode"] == "PvP" ? battle["opponent"]?["Name"] : CampaignLevel((string)battle["enemyOrCampaignId"])?["levelName"];
			replay["winProgress"] = battle["winProgress"];
			replay["endDate"] = ServerNow();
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
