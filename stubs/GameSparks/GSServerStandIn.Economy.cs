// Stand-in for the game's GameSparks server (part of GSServerStandIn): the answers of its economy requests that must
// follow what was sent and the player's document. Gold bought for gems (BuyGold) is the gold sent for the gems sent,
// refused when those gems are fewer than the game's price for that gold (gemsToGoldMultiplier) or than the player
// holds. A shop item (BuyShopItem) costs its price in the shop list this stand-in serves (GetShopItemsList) and gives
// what the init data's shop item names: its resource, its card's experience, or its chest opened at once. A reroll
// costs the init data's cardsRerollCostInGems. A price paid counts toward the player's tier-spending events of its
// currency. A chest in a slot of the document unlocks from when StartChestUnlocking sets its date, its goblin working
// on it till FinishChestUnlocking; opened (OpenChest) it gives its own gold, gems and exp and the cards of its chest in
// the init data, and the slot is emptied (for gems, the time left at timeToOpenChestToGemsCost a second is taken first,
// free at the tutorial's speed-up as in the game). A chest opened from the data (bought, redeemed, the star chest)
// gives its least gold, gems and exp; a chest's exp includes the player exp its cards bring when found (new to the
// player or of a higher rarity, as the game counts it). A chest's cards: for each of its raritiesCounts, as many as its
// draws, the first cards of its cardWeights of that rarity in turn, each its countMin of experience. The free chest
// comes into the first slot once freeChestSpawnInterval has passed since the last was opened; the star chest is the
// arena's, and resets the stars and the date. A daily spin gives the reward its answer file names, the chest's most
// times the friends' multiplier, as the wheel shows it; the spins and tickets are kept for GetDailyRewardsState. A tier
// redeemed gives its reward chest; a triggered reward puts its chest into the first free slot after the free chest's.
// An evolve takes the card to the next rarity the init data holds a card of, for that rarity's xpCardCosts gold,
// refused when the card's experience is short of it or the gold is.
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public static partial class GSServerStandIn
	{
		private const string NoDate = "2000-01-01T00:00:00.000Z";

		/// <summary>
		/// The computed answer, or null to answer the request as any other.
		/// </summary>
		private static JObject EconomyAnswer(string eventKey, JObject attributes, JObject player, bool setAnswer)
		{
			JObject user = player["userData"] as JObject;
			if (setAnswer || user == null)
			{
				return null;
			}
			JObject scriptData = new JObject();
			string refusal;
			switch (eventKey)
			{
				case "BuyGold": refusal = BuyGold(attributes, user, scriptData); break;
				case "BuyShopItem": refusal = BuyShopItem((string)attributes["itemId"], player, scriptData); break;
				case "RerollCards": refusal = AddTo(user, "Gems", -(int)Math.Ceiling((float)InitData()["gameSettings"]["cardsRerollCostInGems"]), "UserGems", scriptData) ? null : "notEnoughGems"; break;
				case "StartChestUnlocking": refusal = StartChestUnlocking((int)attributes["chestId"], user, scriptData); break;
				case "FinishChestUnlocking": refusal = FreeGoblin(user, (int)attributes["chestId"]); break;
				case "OpenChest": refusal = OpenChest((int)attributes["chestId"], (bool)attributes["forceOpenByGems"], user, scriptData); break;
				case "OpenStarChest": refusal = OpenStarChest(user, scriptData); break;
				case "CheckIfShouldGetFreeChest": refusal = FreeChest(player, scriptData); break;
				case "GetDailyRewardsState":
					if (!(player["dailyState"] is JObject)) return null;
					scriptData["dailyState"] = DailyState(player);
					refusal = null;
					break;
				case "UseFreeTickets":
				case "UsePaidTickets": refusal = Spin(eventKey, attributes, player, scriptData); break;
				case "RedeemTier": refusal = RedeemTier((string)attributes["tierSpendingId"], (int)attributes["tierId"], user, scriptData); break;
				case "TriggerReceiveReward": refusal = TriggerReward((string)attributes["triggeredRewardId"], user, scriptData); break;
				case "EvolveUserGameCard": refusal = Evolve((string)attributes["cardCodeName"], user, scriptData); break;
				default: return null;
			}
			if (refusal != null)
			{
				return Error(new JObject { ["error"] = refusal });
			}
			SavePlayer(player);
			return Script(scriptData);
		}

		private static string BuyGold(JObject attributes, JObject user, JObject scriptData)
		{
			int gems = (int)attributes["gemsToSpent"], gold = (int)attributes["expectedGold"];
			if (gems < (int)Math.Ceiling(gold / (float)InitData()["gameSettings"]["gemsToGoldMultiplier"]) || !AddTo(user, "Gems", -gems, "UserGems", scriptData))
			{
				return "notEnoughGems";
			}
			AddTo(user, "Gold", gold, "UserGold", scriptData);
			return null;
		}

		private static string BuyShopItem(string itemId, JObject player, JObject scriptData)
		{
			JObject user = (JObject)player["userData"];
			JObject price = StoredAnswer("GetShopItemsList", player, new JObject()).SelectToken("scriptData.shopItems").Children<JObject>().FirstOrDefault(i => (string)i["itemId"] == itemId);
			JObject item = InitData()["shopItems"].Children<JObject>().FirstOrDefault(i => (string)i["itemId"] == itemId);
			if (price == null || item == null || ((string)price["priceCurrency"] != "Gold" && (string)price["priceCurrency"] != "Gems"))
			{
				return "noSuchItem";
			}
			string currency = (string)price["priceCurrency"];
			if (!AddTo(user, currency, -(int)price["price"], "User" + currency, scriptData))
			{
				return "notEnough" + currency;
			}
			CountSpending(user, currency, (int)price["price"], scriptData);
			switch ((string)item["itemType"])
			{
				case "Resource":
					string resource = (string)item["resourceCurrency"];
					AddTo(user, resource == "Tickets" ? "DailyRewardsTickets" : resource, (int)item["resourceValue"], resource == "Tickets" ? "UserDailyRewardsTickets" : "User" + resource, scriptData);
					break;
				case "Card":
					GiveCardExp(user, new[] { (string)item["cardCodeName"] }, new[] { (int)item["cardCount"] }, scriptData);
					break;
				case "Chest":
					GiveChest(ChestDefinition((string)item["chestCodeName"]), null, user, scriptData);
					break;
			}
			return null;
		}

		/// <summary>
		/// What is spent counts toward the player's tier-spending events of that currency; the tiers it reaches unlock.
		/// </summary>
		private static void CountSpending(JObject user, string currency, int spent, JObject scriptData)
		{
			int type = (int)Enum.Parse(typeof(global::Core.Enums.CurrencyType), currency);
			foreach (JObject spending in user["TierSpendings"].Children<JObject>().Where(t => (int)Enum.Parse(typeof(global::Core.Enums.CurrencyType), (string)t["currencyType"]) == type))
			{
				spending["exp"] = (int)spending["exp"] + spent;
				foreach (JObject tier in spending["tiers"].Children<JObject>().Where(t => (int)t["trigger"] <= (int)spending["exp"]))
				{
					tier["isUnlocked"] = true;
				}
				scriptData["TierSpendingExpAdds"] = new JArray(new JObject { ["value"] = spent, ["currencyType"] = type });
			}
		}

		private static string StartChestUnlocking(int slot, JObject user, JObject scriptData)
		{
			JObject chest = user["Chests"][slot] as JObject;
			JObject goblin = user["ChestGoblins"].Children<JObject>().FirstOrDefault(g => (int)g["workingAtChest"] == -1);
			if (chest == null || goblin == null)
			{
				return chest == null ? "noChest" : "noFreeGoblin";
			}
			chest["startUnlockDate"] = scriptData["startUnlockDate"] = ServerNow();
			goblin["workingAtChest"] = slot;
			return null;
		}

		private static string FreeGoblin(JObject user, int slot)
		{
			foreach (JObject goblin in user["ChestGoblins"].Children<JObject>().Where(g => (int)g["workingAtChest"] == slot))
			{
				goblin["workingAtChest"] = -1;
			}
			return null;
		}

		/// <summary>
		/// The chest in the slot: for gems, what is left of its unlock time is paid first (as the chest window counts it).
		/// </summary>
		private static string OpenChest(int slot, bool byGems, JObject user, JObject scriptData)
		{
			JObject chest = user["Chests"][slot] as JObject;
			if (chest == null)
			{
				return "noChest";
			}
			if (byGems && !((int)user["TutorialStage"] == (int)global::Core.Enums.TutorialStageType.BaseChestSpeedUp && !(bool)user["TutorialFinished"]))
			{
				string started = (string)chest["startUnlockDate"];
				double unlocked = started == null ? 0 : (DateTime.UtcNow - DateTime.Parse(started, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal)).TotalSeconds;
				int cost = (int)Math.Ceiling(Math.Max(0, (float)chest["openTime"] - unlocked) * (float)InitData()["gameSettings"]["timeToOpenChestToGemsCost"]);
				if (!AddTo(user, "Gems", -cost, "UserGems", scriptData))
				{
					return "notEnoughGems";
				}
			}
			GiveChest(ChestDefinition((string)chest["chestCodeName"]), chest, user, scriptData);
			user["Chests"][slot] = null;
			FreeGoblin(user, slot);
			if (slot == 0)
			{
				user["LastFreeChestOpenDate"] = ServerNow();
			}
			return null;
		}

		private static string OpenStarChest(JObject user, JObject scriptData)
		{
			JObject arena = InitData()["arenas"].Children<JObject>().Where(a => (int)a["minTrophies"] <= (int)user["Trophies"]).LastOrDefault();
			GiveChest(ChestDefinition((string)arena["starPointsChestCodeName"]), null, user, scriptData);
			user["StarsForChest"] = 0;
			user["LastStarChestOpenDate"] = ServerNow();
			return null;
		}

		/// <summary>
		/// The free chest of the answer file, into the first slot when it is empty and the interval since the last free
		/// chest was opened has passed; else nothing.
		/// </summary>
		private static string FreeChest(JObject player, JObject scriptData)
		{
			JObject user = (JObject)player["userData"];
			DateTime last = DateTime.Parse((string)user["LastFreeChestOpenDate"] ?? NoDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
			if (user["Chests"][0].Type != JTokenType.Null || (DateTime.UtcNow - last).TotalSeconds < (float)InitData()["gameSettings"]["freeChestSpawnInterval"])
			{
				return null;
			}
			JObject answer = StoredAnswer("CheckIfShouldGetFreeChest", player, new JObject());
			scriptData["UserAddChest"] = answer["scriptData"]["UserAddChest"];
			user["Chests"][0] = scriptData["UserAddChest"]["chests"][0].DeepClone();
			return null;
		}

		/// <summary>
		/// The daily state kept: a free spin again from the day after the last one.
		/// </summary>
		private static JObject DailyState(JObject player)
		{
			JObject state = (JObject)player["dailyState"].DeepClone();
			state["hasFreeSpin"] = DateTime.Parse((string)state["lastFreeSpin"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).Date < DateTime.UtcNow.Date;
			state["tickets"] = player["userData"]["DailyRewardsTickets"];
			return state;
		}

		/// <summary>
		/// A spin lands on the reward its answer file names; the free spin is used, or the tickets sent are taken.
		/// </summary>
		private static string Spin(string eventKey, JObject attributes, JObject player, JObject scriptData)
		{
			JObject user = (JObject)player["userData"];
			if (!(player["dailyState"] is JObject))
			{
				player["dailyState"] = StoredAnswer("GetDailyRewardsState", player, new JObject())["scriptData"]["dailyState"];
			}
			JObject state = DailyState(player);
			if (eventKey == "UseFreeTickets" ? !(bool)state["hasFreeSpin"] : !AddTo(user, "DailyRewardsTickets", -(int)attributes["tickets"], "UserDailyRewardsTickets", scriptData))
			{
				return eventKey == "UseFreeTickets" ? "noFreeSpin" : "notEnoughTickets";
			}
			player["dailyState"][eventKey == "UseFreeTickets" ? "lastFreeSpin" : "lastPaidSpin"] = ServerNow();
			string rewardName = (string)StoredAnswer(eventKey, player, attributes)["scriptData"]["rewardName"];
			JObject reward = InitData()["dailyRewards"].Children<JObject>().First(r => (string)r["rewardName"] == rewardName);
			JObject chest = ChestDefinition((string)reward["chestId"]);
			int multiplier = InitData()["dailyRewardFriends"].Children<JObject>().Where(f => (int)state["friendsCount"] >= (int)f["numberOfFriends"]).Select(f => (int)f["bonusMultiplier"]).LastOrDefault();
			multiplier = Math.Max(1, multiplier);
			switch ((string)reward["rewardCategory"])
			{
				case "Gold": AddTo(user, "Gold", (int)chest["goldMax"] * multiplier, "UserGold", scriptData); break;
				case "Gems": AddTo(user, "Gems", (int)chest["gemsMax"] * multiplier, "UserGems", scriptData); break;
				case "Tickets": AddTo(user, "DailyRewardsTickets", (int)chest["ticketsMax"] * multiplier, "UserDailyRewardsTickets", scriptData); break;
			}
			scriptData["rewardName"] = rewardName;
			scriptData["dailyState"] = DailyState(player);
			return null;
		}

		private static string RedeemTier(string tierSpendingId, int tierId, JObject user, JObject scriptData)
		{
			JObject spending = user["TierSpendings"].Children<JObject>().FirstOrDefault(t => (string)t["tierSpendingId"] == tierSpendingId);
			JObject tier = spending != null && tierId >= 0 && tierId < ((JArray)spending["tiers"]).Count ? (JObject)spending["tiers"][tierId] : null;
			if (tier == null || (bool?)tier["isRedeemed"] == true || (int)spending["exp"] < (int)tier["trigger"])
			{
				return "tierNotReached";
			}
			tier["isRedeemed"] = true;
			GiveChest(ChestDefinition((string)tier["reward"]), null, user, scriptData);
			return null;
		}

		/// <summary>
		/// The reward's chest goes into the first free slot after the free chest's.
		/// </summary>
		private static string TriggerReward(string rewardId, JObject user, JObject scriptData)
		{
			JObject reward = InitData()["triggeredRewards"].Children<JObject>().FirstOrDefault(r => (string)r["rewardId"] == rewardId);
			JArray chests = (JArray)user["Chests"];
			int slot = Enumerable.Range(1, chests.Count - 1).Where(i => chests[i].Type == JTokenType.Null).DefaultIfEmpty(-1).First();
			if (reward == null || slot < 0)
			{
				return reward == null ? "noSuchReward" : "noFreeSlot";
			}
			JObject definition = ChestDefinition((string)reward["chestReward"]);
			chests[slot] = NewChest(definition);
			if (!(user["TriggeredRewards"] is JObject))
			{
				user["TriggeredRewards"] = new JObject();
			}
			user["TriggeredRewards"][rewardId] = scriptData["TriggeredReward"] = new JObject { ["rewardId"] = rewardId, ["chestRewardCodeName"] = reward["chestReward"], ["triggeredDate"] = ServerNow() };
			scriptData["UserAddChest"] = new JObject { ["chests"] = new JArray(chests[slot].DeepClone()), ["chestsIds"] = new JArray(slot) };
			return null;
		}

		/// <summary>
		/// The card's next rarity that the init data holds a card of, for that rarity's gold once the card has its
		/// experience; the decks and defend entities that held the card take its new code name, as the game renames them.
		/// </summary>
		private static string Evolve(string cardCodeName, JObject user, JObject scriptData)
		{
			string baseCodeName = Card.CardToBaseCodeName(cardCodeName);
			JObject owned = user["Cards"][baseCodeName] as JObject;
			JObject data = InitData();
			Func<JObject, int> rarity = gameCard => (int)Enum.Parse(typeof(global::Core.Enums.Rarity), (string)gameCard["rarity"]);
			JObject card = data["gameCards"].Children<JObject>().FirstOrDefault(c => (string)c["codeName"] == cardCodeName);
			JObject next = card == null ? null : data["gameCards"].Children<JObject>()
				.Where(c => Card.CardToBaseCodeName((string)c["codeName"]) == baseCodeName && rarity(c) > rarity(card)).OrderBy(rarity).FirstOrDefault();
			if (owned == null || (string)owned["CodeName"] != cardCodeName || next == null)
			{
				return "noNextRarity";
			}
			JObject cost = data["xpCardCosts"].Children<JObject>().First(c => (string)c["rarity"] == (string)next["rarity"]);
			if ((int)owned["Experience"] < (int)cost["xpEvolveCost"])
			{
				return "notEnoughExperience";
			}
			if (!AddTo(user, "Gold", -(int)cost["evolveGoldCost"], "UserGold", scriptData))
			{
				return "notEnoughGold";
			}
			KeepRarityChange(user, cardCodeName, rarity(next));
			user["EvolveCardCount"] = (int)(user["EvolveCardCount"] ?? 0) + 1;
			scriptData["UserCardRarityChange"] = new JArray(new JObject { ["oldCardCodeName"] = cardCodeName, ["newRarity"] = rarity(next) });
			return null;
		}

		private static string ServerNow()
		{
			return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
		}

		private static JObject ChestDefinition(string chestCodeName)
		{
			return InitData()["chests"].Children<JObject>().First(c => (string)c["chestCodeName"] == chestCodeName);
		}

		/// <summary>
		/// A chest of the init data as a slot holds it when given: the definition's least gold, gems and exp, locked.
		/// </summary>
		private static JObject NewChest(JObject definition)
		{
			return new JObject
			{
				["chestCodeName"] = definition["chestCodeName"], ["chestRarity"] = (int)Enum.Parse(typeof(global::Core.Enums.Rarity), (string)definition["chestRarity"]),
				["gold"] = definition["goldMin"], ["gems"] = definition["gemsMin"], ["exp"] = definition["expMin"], ["openTime"] = definition["openTime"],
				["createDate"] = ServerNow(), ["startUnlockDate"] = null
			};
		}

		/// <summary>
		/// What a chest gives: the chest's own gold, gems and exp (a chest not held, the definition's least), and the
		/// cards of its definition.
		/// </summary>
		private static void GiveChest(JObject definition, JObject chest, JObject user, JObject scriptData)
		{
			int gold = chest != null ? (int)(chest["gold"] ?? 0) : (int)definition["goldMin"];
			int gems = chest != null ? (int)(chest["gems"] ?? 0) : (int)definition["gemsMin"];
			int exp = chest != null ? (int)(chest["exp"] ?? 0) : (int)definition["expMin"];
			if (gold != 0) AddTo(user, "Gold", gold, "UserGold", scriptData);
			if (gems != 0) AddTo(user, "Gems", gems, "UserGems", scriptData);
			JObject[] cards = definition["cardWeights"].Children<JObject>().Select(w => InitData()["gameCards"].Children<JObject>().FirstOrDefault(c => (string)c["codeName"] == (string)w["cardCodeName"])).Where(c => c != null).ToArray();
			var given = definition["raritiesCounts"].Children<JObject>().SelectMany(count =>
			{
				JObject[] ofRarity = cards.Where(c => (string)c["rarity"] == (string)count["rarity"]).ToArray();
				return Enumerable.Range(0, ofRarity.Length == 0 ? 0 : (int)count["draws"]).Select(draw => new { card = (string)ofRarity[draw % ofRarity.Length]["codeName"], exp = (int)count["countMin"] });
			}).ToArray();
			if (given.Length > 0)
			{
				exp += GiveCardExp(user, given.Select(g => g.card).ToArray(), given.Select(g => g.exp).ToArray(), scriptData);
			}
			if (exp != 0) GainExp(user, exp, scriptData);
		}

		/// <summary>
		/// Adds the experience to each card the player holds of that kind (a card not held is his then), sent as the
		/// cards' change; gives back the player exp that the cards found bring (FoundCardExp), which a chest's exp
		/// includes as the game counts it.
		/// </summary>
		private static int GiveCardExp(JObject user, string[] codeNames, int[] exps, JObject scriptData)
		{
			int found = 0;
			for (int i = 0; i < codeNames.Length; i++)
			{
				string baseCodeName = Card.CardToBaseCodeName(codeNames[i]);
				found += FoundCardExp(user["Cards"][baseCodeName] as JObject, codeNames[i]);
				if (user["Cards"][baseCodeName] is JObject owned)
				{
					owned["Experience"] = (int)owned["Experience"] + exps[i];
				}
				else
				{
					user["Cards"][baseCodeName] = new JObject { ["CodeName"] = codeNames[i], ["Experience"] = exps[i] };
					user["UniqueCardsCount"] = (int)(user["UniqueCardsCount"] ?? 0) + 1;
				}
			}
			scriptData["UserCardExpChange"] = new JObject { ["codeNames"] = new JArray(codeNames), ["exps"] = new JArray(exps) };
			return found;
		}
	}
}
