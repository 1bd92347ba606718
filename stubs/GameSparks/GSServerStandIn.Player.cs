// Stand-in for the game's GameSparks server (part of GSServerStandIn): the answers of its player requests that must
// follow what was sent and the player's document. What the player sets is kept in his document: the name
// (UpdateUserName), the FTUE events' stages (SetFTUEData), the decks and buildings of the settings batch
// (UpdateSettingsBatch), the achievements' stages (SetAchievementStage, given back by GetUserAchievements), the start
// hero (AddUserStartHero: the attack decks' hero, the other offered heroes' cards gone) and the heroes' items
// (UpdateInventory).
// RemoveGrowable charges the growable's removal cost that the init data names and gives its rewards, refused when the
// player lacks the cost; ClaimAchievementReward (and ClaimAchievementAllRewards) gives the reached tier's reward that
// the init data names: its gold or gems, or its chest into the first free chest slot (refused when none is free, or
// when the tier is not reached or already claimed). What an answer file's script
// data changes for the player is kept as GlobalResponse applies it (KeepChanges).
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public static partial class GSServerStandIn
	{
		/// <summary>
		/// The computed answer, or null to answer the request as any other.
		/// </summary>
		private static JObject PlayerAnswer(string requestType, string eventKey, JObject attributes, JObject player, bool setAnswer)
		{
			JObject user = player["userData"] as JObject;
			if (setAnswer || user == null)
			{
				return null;
			}
			switch (eventKey)
			{
				case "UpdateUserName":
					user["Name"] = attributes["username"];
					user["IsUserNameSet"] = true;
					break;
				case "SetFTUEData":
					if (!(user["FTUEEvents"] is JObject))
					{
						user["FTUEEvents"] = new JObject();
					}
					user["FTUEEvents"][(string)attributes["type"]] = attributes["data"]["json"];
					break;
				case "UpdateSettingsBatch":
					KeepSettings(user, (JObject)attributes["settingsBatch"]["json"]);
					break;
				case "SetAchievementStage":
					JObject achievement = Achievement(player, (string)attributes["achievementId"]);
					achievement["tierStage"] = attributes["tierStage"];
					while (((JArray)achievement["tiers"]).Count < (int)attributes["tierStage"])
					{
						((JArray)achievement["tiers"]).Add(new JObject { ["claimedReward"] = "", ["claimDate"] = "" });
					}
					break;
				case "AddUserStartHero":
					KeepStartHero(user, Card.CardToSimpleCodeName((string)attributes["heroCardCodeName"]));
					break;
				case "UpdateInventory":
					KeepInventory(user, (JObject)attributes["changelog"]["json"]);
					break;
				case "GetUserAchievements":
					return Script(new JObject { ["achievements"] = player["achievements"]?.DeepClone() ?? new JObject() });
				case "RemoveGrowable":
					return RemoveGrowable(user, (int)attributes["growableListId"], player);
				case "ClaimAchievementReward":
				case "ClaimAchievementAllRewards":
					return ClaimAchievement(player, (string)attributes["achievementId"], (int?)attributes["tierStage"]);
				default:
					return null;
			}
			SavePlayer(player);
			return null;
		}

		/// <summary>
		/// The batch's attack settings (Deck&lt;n&gt; is AttackSettings&lt;n&gt;), defend decks and used deck, and the defend
		/// entities: the whole list when sent, else each updated instance's place, rotation and arming.
		/// </summary>
		private static void KeepSettings(JObject user, JObject batch)
		{
			JObject defend = (JObject)user["DefendSettings"];
			if (batch["attackSettings"] is JObject attack)
			{
				foreach (JProperty deck in attack.Properties())
				{
					user["AttackSettings" + deck.Name.Substring("Deck".Length)] = deck.Value;
				}
			}
			if (batch["deckPackageNames"] is JObject decks)
			{
				foreach (JProperty deck in decks.Properties())
				{
					defend[deck.Name] = deck.Value;
				}
			}
			if ((int?)batch["deckId"] >= 0)
			{
				defend["UsedDeckId"] = batch["deckId"];
			}
			if (batch["defendSettingsEntities"] is JArray entities)
			{
				defend["Entities"] = entities;
			}
			else if (batch["entityInstancesUpdates"] is JObject updates)
			{
				foreach (JProperty update in updates.Properties())
				{
					JToken entity = defend["Entities"][int.Parse(update.Name.Substring("Instance".Length), CultureInfo.InvariantCulture)];
					entity["Position2D"] = update.Value["Position2D"];
					entity["Rotation"] = update.Value["Rotation"];
					entity["IsArmed"] = update.Value["IsArmed"];
				}
			}
		}

		/// <summary>
		/// The chosen start hero leads every attack deck; the other heroes offered to choose from (the init data's
		/// heroSelectionList) leave the player's cards, as the game's hero selection removes them on its side. The chosen
		/// hero's card is the answer file's.
		/// </summary>
		private static void KeepStartHero(JObject user, string hero)
		{
			foreach (string other in InitData()["gameSettings"]["heroSelectionList"].Values<string>().Where(h => h != hero))
			{
				((JObject)user["Cards"]).Remove(Card.CardToBaseCodeName(other));
			}
			foreach (JObject attack in user.Properties().Where(p => p.Name.StartsWith("AttackSettings", StringComparison.Ordinal)).Select(p => p.Value).OfType<JObject>())
			{
				attack["HeroId"] = hero;
			}
		}

		/// <summary>
		/// Each changed slot of the changelog's heroes holds the added item's code name, or is emptied, as the game's
		/// HandleHeroInventoryChanged does.
		/// </summary>
		private static void KeepInventory(JObject user, JObject changelog)
		{
			JObject heroes = (JObject)user["Inventory"]["heroPackageNameToInventory"];
			foreach (JProperty hero in changelog.Properties())
			{
				if (!(heroes[hero.Name] is JObject))
				{
					heroes[hero.Name] = new JObject { ["slotTypeToItemCodeName"] = new JObject() };
				}
				foreach (JProperty slot in ((JObject)hero.Value).Properties())
				{
					heroes[hero.Name]["slotTypeToItemCodeName"][slot.Name] = (string)slot.Value["actionType"] == "Add" ? (string)slot.Value["itemCodeName"] : "";
				}
			}
		}

		private static JObject RemoveGrowable(JObject user, int listId, JObject player)
		{
			JArray growables = (JArray)user["DefendSettings"]["Growables"];
			if (listId < 0 || listId >= growables.Count)
			{
				return Error(new JObject { ["error"] = "no such growable" });
			}
			JToken growable = InitData()["growables"].First(g => (string)g["codeName"] == (string)growables[listId]["CodeName"]);
			if ((int)user["Gold"] < (int)growable["removeCostInGold"] || (int)user["Gems"] < (int)growable["removeCostInGems"])
			{
				return Error(new JObject { ["error"] = "not enough gold or gems" });
			}
			JObject scriptData = new JObject();
			AddTo(user, "Gold", (int)growable["goldReward"] - (int)growable["removeCostInGold"], "UserGold", scriptData);
			AddTo(user, "Gems", (int)growable["gemsReward"] - (int)growable["removeCostInGems"], "UserGems", scriptData);
			if ((int)growable["expReward"] > 0)
			{
				GainExp(user, (int)growable["expReward"], scriptData);
			}
			growables.RemoveAt(listId);
			SavePlayer(player);
			return Script(scriptData);
		}

		/// <summary>
		/// The player's kept achievement (a new one at stage 0 when he has none).
		/// </summary>
		private static JObject Achievement(JObject player, string achievementId)
		{
			if (!(player["achievements"] is JObject))
			{
				player["achievements"] = new JObject();
			}
			if (!(player["achievements"][achievementId] is JObject))
			{
				player["achievements"][achievementId] = new JObject { ["achievementId"] = achievementId, ["tierStage"] = 0, ["tiers"] = new JArray() };
			}
			return (JObject)player["achievements"][achievementId];
		}

		/// <summary>
		/// The tier's reward (all reached tiers not claimed yet when tierStage is null); nothing is given when one of them
		/// is refused.
		/// </summary>
		private static JObject ClaimAchievement(JObject player, string achievementId, int? tierStage)
		{
			JObject achievement = Achievement(player, achievementId);
			JToken initData = InitData()["achievements"].FirstOrDefault(a => (string)a["achievementId"] == achievementId);
			if (initData == null)
			{
				return Error(new JObject { ["error"] = "no such achievement" });
			}
			JArray tiers = (JArray)achievement["tiers"];
			int[] stages = tierStage.HasValue ? new[] { tierStage.Value }
				: Enumerable.Range(1, (int)achievement["tierStage"]).Where(s => string.IsNullOrEmpty((string)tiers[s - 1]["claimedReward"])).ToArray();
			JObject user = (JObject)player["userData"];
			JObject before = (JObject)user.DeepClone();
			JObject scriptData = new JObject();
			foreach (int stage in stages)
			{
				if (stage < 1 || stage > (int)achievement["tierStage"] || !string.IsNullOrEmpty((string)tiers[stage - 1]["claimedReward"])
					|| !GiveReward(user, (string)initData["tiers"][stage - 1]["chestReward"], scriptData))
				{
					player["userData"] = before;
					return Error(new JObject { ["error"] = "reward not claimable" });
				}
			}
			foreach (int stage in stages)
			{
				tiers[stage - 1]["claimedReward"] = initData["tiers"][stage - 1]["chestReward"];
				tiers[stage - 1]["claimDate"] = ServerNow();
			}
			SavePlayer(player);
			return Script(scriptData);
		}

		/// <summary>
		/// The reward of the init data's chests by its code name: a gold or gems reward adds its amount, a chest goes into
		/// the first free chest slot (false when none is free).
		/// </summary>
		private static bool GiveReward(JObject user, string chestCodeName, JObject scriptData)
		{
			JObject chest = ChestDefinition(chestCodeName);
			if ((string)chest["chestType"] == "Gold" || (string)chest["chestType"] == "Gems")
			{
				AddTo(user, "Gold", (int)chest["goldMin"], "UserGold", scriptData);
				AddTo(user, "Gems", (int)chest["gemsMin"], "UserGems", scriptData);
				return true;
			}
			JArray slots = (JArray)user["Chests"];
			int slot = slots.IndexOf(slots.FirstOrDefault(c => c.Type == JTokenType.Null));
			if (slot < 0)
			{
				return false;
			}
			JObject given = NewChest(chest);
			slots[slot] = given;
			if (!(scriptData["UserAddChest"] is JObject))
			{
				scriptData["UserAddChest"] = new JObject { ["chests"] = new JArray(), ["chestsIds"] = new JArray() };
			}
			((JArray)scriptData["UserAddChest"]["chests"]).Add(given.DeepClone());
			((JArray)scriptData["UserAddChest"]["chestsIds"]).Add(slot);
			return true;
		}

		/// <summary>
		/// Keeps in the player's document what an answer file's script data changes for the player, as GlobalResponse
		/// applies each key (matched without regard to case; a key it cannot apply is passed over).
		/// </summary>
		private static void KeepChanges(string eventKey, JObject player, JObject answer)
		{
			JObject user = player["userData"] as JObject;
			JObject scriptData = answer["scriptData"] as JObject;
			if (user == null || scriptData == null)
			{
				return;
			}
			bool kept = false;
			foreach (JProperty change in scriptData.Properties())
			{
				try
				{
					kept |= KeepChange(user, change.Name.ToLowerInvariant(), change.Value);
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogWarning("The player's document does not take " + eventKey + "'s " + change.Name + ": " + e.Message);
				}
			}
			if (kept)
			{
				SavePlayer(player);
			}
		}

		private static bool KeepChange(JObject user, string key, JToken value)
		{
			JObject cards = (JObject)user["Cards"];
			switch (key)
			{
				case "userexp":
					user["Experience"] = (int)value;
					break;
				case "userlevel":
					user["Level"] = (int)value;
					break;
				case "usergold":
					user["Gold"] = (int)value;
					break;
				case "usergems":
					user["Gems"] = (int)value;
					break;
				case "userdailyrewardstickets":
					user["DailyRewardsTickets"] = (int)value;
					break;
				case "userpvpshield":
					user["ProtectedTill"] = (string)value;
					break;
				case "onusertrophieschange":
					user["Trophies"] = (int)value;
					user["MaxTrophies"] = Math.Max((int)value, (int)user["MaxTrophies"]);
					break;
				case "usercardexpchange":
					for (int i = 0; i < value["codeNames"].Count(); i++)
					{
						string codeName = (string)value["codeNames"][i];
						JObject card = cards[Card.CardToBaseCodeName(codeName)] as JObject;
						if (card == null)
						{
							cards[Card.CardToBaseCodeName(codeName)] = new JObject { ["CodeName"] = codeName, ["Experience"] = (int)value["exps"][i] };
							user["UniqueCardsCount"] = (int)user["UniqueCardsCount"] + 1;
						}
						else
						{
							card["Experience"] = (int)card["Experience"] + (int)value["exps"][i];
						}
					}
					break;
				case "usercardraritychange":
					foreach (JToken rarityChange in value)
					{
						KeepRarityChange(user, (string)rarityChange["oldCardCodeName"], (int)rarityChange["newRarity"]);
					}
					break;
				case "usercardremove":
					foreach (string codeName in value["codeNames"].Values<string>())
					{
						cards.Remove(Card.CardToBaseCodeName(codeName));
					}
					break;
				case "usercardlevel":
					for (int i = 0; i < value["codeNames"].Count(); i++)
					{
						JToken card = cards.Properties().Select(p => p.Value).FirstOrDefault(c => (string)c["CodeName"] == (string)value["codeNames"][i]);
						if (card != null) card["EntityLevel"] = value["levels"][i];
					}
					break;
				case "defendsettingscardremove":
					JArray entities = (JArray)user["DefendSettings"]["Entities"];
					foreach (string codeName in value["codeNames"].Values<string>())
					{
						foreach (JToken entity in entities.Where(e => e.Type != JTokenType.Null && (string)e["CodeName"] == Card.CardToSimpleCodeName(codeName)).ToList())
						{
							entity.Remove();
						}
					}
					break;
				case "useraddchest":
					JArray chests = (JArray)user["Chests"];
					for (int i = 0; i < value["chests"].Count(); i++)
					{
						if (value["chests"][i].Type == JTokenType.Null) continue;
						int id = (int)value["chestsIds"][i];
						while (chests.Count < id + 1)
						{
							chests.Add(null);
						}
						chests[id] = value["chests"][i].DeepClone();
					}
					break;
				case "useraddchestgoblin":
					((JArray)user["ChestGoblins"]).Add(new JObject { ["workingAtChest"] = -1 });
					break;
				case "userdragonlevelup":
					JToken dragon = user["Dragons"].Children<JProperty>().Select(d => d.Value).First(d => (int)d["dragonCategory"] == (int)value["dragonCategory"]);
					foreach (string field in new[] { "codeName", "isStunned", "stage", "level", "lastFeedDate" })
					{
						dragon[field] = value[field];
					}
					dragon["happinessPoints"] = 0;
					dragon["feedPoints"] = 0;
					dragon["trainingPoints"] = 0;
					break;
				case "userdragonadd":
					user["Dragons"][((global::Core.Enums.DragonCategory)(int)value["dragonCategory"]).ToString()] = value.DeepClone();
					break;
				case "triggeredreward":
					if (!(user["TriggeredRewards"] is JObject))
					{
						user["TriggeredRewards"] = new JObject();
					}
					user["TriggeredRewards"][(string)value["rewardId"]] = value.DeepClone();
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// The card gets the new rarity's code name (its base name, "_", the rarity's first letter), and so do the attack
		/// decks (hero or card) and the defend entities that held the old one.
		/// </summary>
		private static void KeepRarityChange(JObject user, string oldCodeName, int newRarity)
		{
			string baseName = Card.CardToBaseCodeName(oldCodeName);
			JObject card = user["Cards"][baseName] as JObject;
			if (card == null)
			{
				return;
			}
			string rarity = ((global::Core.Enums.Rarity)newRarity).ToString().ToLowerInvariant();
			card["CodeName"] = Card.SimpleToCardCodeName(baseName + "_" + rarity[0]);
			string newCodeName = (string)card["CodeName"];
			foreach (JObject attack in user.Properties().Where(p => p.Name.StartsWith("AttackSettings", StringComparison.Ordinal)).Select(p => p.Value).OfType<JObject>())
			{
				if ((string)attack["HeroId"] != null && Card.SimpleToCardCodeName((string)attack["HeroId"]) == oldCodeName)
				{
					attack["HeroId"] = Card.CardToSimpleCodeName(newCodeName);
				}
				else if (attack["Deck"] is JArray deck && deck.FirstOrDefault(c => (string)c == oldCodeName) is JToken slot)
				{
					slot.Replace(newCodeName);
				}
			}
			foreach (JToken entity in user["DefendSettings"]["Entities"].Where(e => e.Type != JTokenType.Null && (string)e["CodeName"] == Card.CardToSimpleCodeName(oldCodeName)))
			{
				entity["CodeName"] = Card.CardToSimpleCodeName(newCodeName);
			}
		}
	}
}
