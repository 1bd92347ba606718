// Stand-in for the game's GameSparks server (part of GSServerStandIn): the answers of its clans requests that must
// follow what was sent and what it keeps, and of the requests about the other players it knows.
// The clans players made are kept (GameSparksServer/clans.json beside the players); with the clans of SearchClans.json
// they are the clans it knows: CreateClan, ChangeClanFullData, ChangeMemberClanRole, RemoveUserFromClan, RemoveClan,
// AcceptMemberInvitationToClan (a join), DonateRequestCardsClan and DonateCardsClan change them, and the player's
// document (Clan, ClanName, ClanAvatar, his cards, exp and gold) follows; the clan's members get the push that the game's
// GlobalMessage reads for the change (ClanRoleChanges, RemovedUserFromClan, RemovedClan, AddedUserToClan,
// ClanCardDonateRequest, ClanCardDonate) when the signed-in player is one of them. A card request and a donation
// follow the player's arena in the init data (the cards asked, the limits per request and per day, the times, the exp
// per card given); a card is given only above its rarity's burn cost (xpCardCosts). GetClan and SearchClans (by name)
// answer from the clans it knows.
// The players it knows are the registered ones and those of its files (the opponents of FindPVPUserById.json, the
// players of GetProjectionOfUserData.json): GetProjectionOfUserData and FindPVPUserById answer the one asked for (his
// clan is the one he is a member of), FindUserMatchmakingList lists its file's opponents and the registered players
// past the tutorial, LockUserForMatchmaking locks the first of those sent that it knows (with the trophies its entry names for a win or a loss) and takes the price of a paid
// lock (the arena's matchmakingLockPrices) from the player's gold. InviteRewardCollect adds to the player's gems the
// gems the game shows for an invite's reward (gemsMax of the referral reward's chest), once for each invite of
// GetInvites.json that achieved its reward; GetInvites leaves the collected ones out.
// RequestOf lets another player it knows send a clan request (the world outside a run: a member joining, his card
// request).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
	public static partial class GSServerStandIn
	{
		/// <summary>
		/// The requests of a member about his clan.
		/// </summary>
		private static readonly string[] ClanEvents = { "ChangeClanFullData", "ChangeMemberClanRole", "RemoveUserFromClan", "RemoveClan", "DonateRequestCardsClan", "DonateCardsClan" };

		/// <summary>
		/// The other requests answered here.
		/// </summary>
		private static readonly string[] OtherEvents = { "GetProjectionOfUserData", "FindPVPUserById", "FindUserMatchmakingList", "LockUserForMatchmaking",
			"InviteRewardCollect", "GetInvites", "GetClan", "SearchClans", "CreateClan", "AcceptMemberInvitationToClan" };

		private static string ClansPath
		{
			get { return Path.Combine(PlayersFolder, "clans.json"); }
		}

		/// <summary>
		/// Another player the server knows sends this clan request (its attributes as JSON): it is acted on as the
		/// player's own, and its pushes reach the signed-in player when his clan is concerned.
		/// </summary>
		public static void RequestOf(string userId, string eventKey, string attributesJson)
		{
			JObject player = PlayerExists(userId) ? Player(userId) : new JObject { ["userId"] = userId, ["userData"] = KnownUser(userId).DeepClone() };
			ClanAnswer(eventKey, GSData.ParseObject(attributesJson), player, false);
		}

		/// <summary>
		/// The computed answer, or null to answer the request as any other.
		/// </summary>
		private static JObject ClanAnswer(string eventKey, JObject attributes, JObject player, bool setAnswer)
		{
			JObject user = player["userData"] as JObject;
			if (setAnswer || user == null || !(ClanEvents.Contains(eventKey) || OtherEvents.Contains(eventKey)))
			{
				return null;
			}
			JObject clans = Clans();
			string userId = (string)player["userId"];
			// A player of a file is in the clan that names him a member.
			JObject clan = FindClan(clans, (string)user["Clan"]) ?? KnownClans(clans).FirstOrDefault(c => !PlayerExists(userId) && c["clanMembers"]?[userId] != null);
			switch (eventKey)
			{
				case "GetProjectionOfUserData":
					return Projection((string)attributes["userId"], attributes["fields"] as JArray, clans);
				case "FindPVPUserById":
					JObject found = KnownUser((string)attributes["userId"]);
					return found != null ? Script(new JObject { ["user"] = found.DeepClone() }) : Error(new JObject { ["userId"] = "NOTFOUND" });
				case "FindUserMatchmakingList":
					return MatchmakingList(attributes, userId);
				case "LockUserForMatchmaking":
					return LockForMatchmaking(attributes, player);
				case "InviteRewardCollect":
					return CollectInviteReward((string)attributes["inviteId"], player);
				case "GetInvites":
					JArray collected = player["collectedInvites"] as JArray ?? new JArray();
					JArray invites = new JArray(FileInvites().Where(i => !collected.Values<string>().Contains((string)i["recommended"])));
					return Script(new JObject { ["invites"] = invites });
				case "GetClan":
					JObject asked = FindClan(clans, (string)attributes["clanId"]);
					return asked != null ? Script(new JObject { ["clan"] = asked }) : Error(new JObject { ["clanId"] = "NOTFOUND" });
				case "SearchClans":
					return Script(new JObject { ["clans"] = SearchClans((JObject)attributes["searchParameters"]["json"], clans, (string)user["Clan"]) });
				case "CreateClan":
					if (clan != null)
					{
						return Error(new JObject { ["clan"] = "ALREADY_IN_CLAN" });
					}
					clan = new JObject
					{
						["clanId"] = Guid.NewGuid().ToString("N").Substring(0, 24),
						["name"] = attributes["name"],
						["avatar"] = attributes["avatar"],
						["location"] = attributes["location"],
						["description"] = attributes["description"],
						["recrutationType"] = attributes["recrutationType"],
						["requiredMemberTrophies"] = attributes["requiredMemberTrophies"],
						["clanTrophies"] = 0,
						["clanMaxSize"] = InitData()["clanSettings"]["maxClanSize"],
						["clanSize"] = 1,
						["clanMembers"] = new JObject { [userId] = Member(user, ClanRoleType.Leader) },
						["cardRequests"] = new JObject(),
						["memberRequests"] = new JObject(),
						["memberInvitations"] = new JObject()
					};
					return Joined(clans, clan, player);
				case "AcceptMemberInvitationToClan":
					JObject joined = FindClan(clans, (string)attributes["clanId"]);
					if (clan != null || joined == null || Members(joined).Count >= (int)joined["clanMaxSize"])
					{
						return Error(new JObject { ["clan"] = "CANNOT_JOIN" });
					}
					Tell(joined, "AddedUserToClan", new JObject { ["clanMemberUid"] = userId, ["clanId"] = joined["clanId"], ["clanMemberData"] = Member(user, ClanRoleType.Member) });
					Members(joined)[userId] = Member(user, ClanRoleType.Member);
					joined["clanSize"] = (int)joined["clanSize"] + 1;
					return Joined(clans, joined, player);
			}
			JObject me = clan != null ? Members(clan)[userId] as JObject : null;
			if (me == null || (attributes["clanId"] != null && (string)attributes["clanId"] != (string)clan["clanId"]))
			{
				return Error(new JObject { ["clan"] = "NOT_IN_CLAN" });
			}
			JObject scriptData = new JObject();
			switch (eventKey)
			{
				case "ChangeClanFullData":
					foreach (string field in new[] { "recrutationType", "requiredMemberTrophies", "description", "avatar", "location" })
					{
						clan[field] = attributes[field];
					}
					user["ClanAvatar"] = clan["avatar"];
					break;
				case "ChangeMemberClanRole":
					JObject member = Members(clan)[(string)attributes["userId"]] as JObject;
					if (member == null)
					{
						return Error(new JObject { ["userId"] = "NOT_IN_CLAN" });
					}
					ClanRoleType role = (ClanRoleType)Enum.Parse(typeof(ClanRoleType), (string)attributes["role"]);
					JArray ids = new JArray(attributes["userId"]), roles = new JArray((int)role);
					member["role"] = role.ToString();
					// A clan has one leader: the one who hands it on becomes a co-leader.
					if (role == ClanRoleType.Leader)
					{
						me["role"] = ClanRoleType.CoLeader.ToString();
						ids.Add(userId);
						roles.Add((int)ClanRoleType.CoLeader);
					}
					Tell(clan, "ClanRoleChanges", new JObject { ["memberIds"] = ids, ["roles"] = roles });
					break;
				case "RemoveUserFromClan":
					string removed = (string)attributes["userId"];
					if (Members(clan)[removed] == null)
					{
						return Error(new JObject { ["userId"] = "NOT_IN_CLAN" });
					}
					Tell(clan, "RemovedUserFromClan", new JObject { ["clanMemberUid"] = removed, ["clanRemoveMemberReason"] = (int)(removed == userId ? ClanRemoveMemberReason.Leave : ClanRemoveMemberReason.Kick) });
					Members(clan).Remove(removed);
					((JObject)clan["cardRequests"])?.Remove(removed);
					clan["clanSize"] = (int)clan["clanSize"] - 1;
					LeaveClan(removed == userId ? player : null, removed);
					if (Members(clan).Count == 0)
					{
						clans.Remove((string)clan["clanId"]);
						SaveClans(clans);
						return Script(scriptData);
					}
					break;
				case "RemoveClan":
					if ((string)me["role"] != ClanRoleType.Leader.ToString())
					{
						return Error(new JObject { ["clan"] = "NOT_LEADER" });
					}
					Tell(clan, "RemovedClan", new JObject());
					foreach (JProperty gone in Members(clan).Properties())
					{
						LeaveClan(gone.Name == userId ? player : null, gone.Name);
					}
					clans.Remove((string)clan["clanId"]);
					SaveClans(clans);
					return Script(scriptData);
				case "DonateRequestCardsClan":
					return RequestCards(clans, clan, (string)attributes["cardCodeName"], player);
				case "DonateCardsClan":
					return DonateCards(clans, clan, (string)attributes["memberTargetId"], (int)attributes["countToDonate"], player);
			}
			clans[(string)clan["clanId"]] = clan;
			SaveClans(clans);
			Keep(player);
			return Script(scriptData);
		}

		/// <summary>
		/// The player's card request: the arena's count of his card, open for its active time; a new one waits for the
		/// arena's request time.
		/// </summary>
		private static JObject RequestCards(JObject clans, JObject clan, string cardCodeName, JObject player)
		{
			string userId = (string)player["userId"];
			JObject arena = Arena((JObject)player["userData"]);
			DateTime now = DateTime.UtcNow;
			if (clan["cardRequests"] is JObject requests && requests[userId] is JObject last && Date(last["requestAvailableDate"]) > now)
			{
				return Error(new JObject { ["request"] = "NOT_AVAILABLE_YET" });
			}
			JObject request = new JObject
			{
				["requesterUid"] = userId,
				["cardCodeName"] = cardCodeName,
				["receivedCards"] = 0,
				["requiredCards"] = arena["clanDonateCardRequestAmount"],
				["requestStartDate"] = now,
				["requestFinishDate"] = now.AddSeconds((int)arena["clanDonateCardRequestActiveTime"]),
				["requestAvailableDate"] = now.AddSeconds((int)arena["clanDonateCardRequestTime"]),
				["donations"] = new JObject()
			};
			if (!(clan["cardRequests"] is JObject))
			{
				clan["cardRequests"] = new JObject();
			}
			clan["cardRequests"][userId] = request;
			clans[(string)clan["clanId"]] = clan;
			SaveClans(clans);
			Tell(clan, "ClanCardDonateRequest", new JObject { ["request"] = request.DeepClone(), ["user"] = new JObject { ["UserId"] = userId, ["Name"] = player["userData"]["Name"] } });
			return Script(new JObject());
		}

		/// <summary>
		/// The player gives count cards to a member's open request: no more than it still needs, than the arena lets him
		/// give to one request and in a day, and than his card holds above its burn cost. His card loses them, his exp
		/// grows by the arena's exp per card, the request and the member (a registered one's card too) get them.
		/// </summary>
		private static JObject DonateCards(JObject clans, JObject clan, string targetId, int count, JObject player)
		{
			string userId = (string)player["userId"];
			JObject user = (JObject)player["userData"];
			JObject arena = Arena(user);
			JObject me = (JObject)Members(clan)[userId];
			JObject target = Members(clan)[targetId] as JObject;
			JObject request = clan["cardRequests"]?[targetId] as JObject;
			if (target == null || request == null || Date(request["requestFinishDate"]) < DateTime.UtcNow)
			{
				return Error(new JObject { ["request"] = "NOT_FOUND" });
			}
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			if ((string)me["givenCardsDay"] != today)
			{
				me["givenCardsDay"] = today;
				me["givenCardsDaily"] = 0;
			}
			JObject card = user["Cards"][Card.CardToBaseCodeName((string)request["cardCodeName"])] as JObject;
			string rarity = card == null ? null : (string)InitData()["gameCards"].First(c => (string)c["codeName"] == (string)card["CodeName"])["rarity"];
			int spare = card == null ? 0 : (int)card["Experience"] - (int)InitData()["xpCardCosts"].First(c => (string)c["rarity"] == rarity)["xpForBurn"];
			int allowed = new[]
			{
				(int)request["requiredCards"] - (int)request["receivedCards"],
				(int)arena["clanDonateCardDonationAmountPerRequest"] - ((int?)request["donations"][userId] ?? 0),
				(int)arena["clanDonateCardDonationAmountPerDay"] - ((int?)me["givenCardsDaily"] ?? 0),
				spare
			}.Min();
			if (count <= 0 || count > allowed)
			{
				return Error(new JObject { ["countToDonate"] = "TOO_MANY" });
			}
			request["receivedCards"] = (int)request["receivedCards"] + count;
			request["donations"][userId] = ((int?)request["donations"][userId] ?? 0) + count;
			me["givenCards"] = ((int?)me["givenCards"] ?? 0) + count;
			me["givenCardsDaily"] = (int)me["givenCardsDaily"] + count;
			target["receivedCards"] = ((int?)target["receivedCards"] ?? 0) + count;
			if (PlayerExists(targetId) && Player(targetId).SelectToken("userData.Cards." + Card.CardToBaseCodeName((string)request["cardCodeName"])) is JObject theirs)
			{
				theirs["Experience"] = (int)theirs["Experience"] + count;
				SavePlayer(Player(targetId));
			}
			card["Experience"] = (int)card["Experience"] - count;
			JObject scriptData = new JObject { ["donatedCards"] = count };
			scriptData["UserCardExpChange"] = new JObject { ["codeNames"] = new JArray(card["CodeName"]), ["exps"] = new JArray(-count) };
			GainExp(user, (int)Math.Round(count * (float)arena["clanDonateCardDonatedXp"]), scriptData);
			clans[(string)clan["clanId"]] = clan;
			SaveClans(clans);
			Keep(player);
			// The push carries this donation, which the game adds to the request it holds.
			JObject given = (JObject)request.DeepClone();
			given["receivedCards"] = count;
			given["donations"] = new JObject { [userId] = count };
			Tell(clan, "ClanCardDonate", new JObject { ["request"] = given, ["user"] = new JObject { ["UserId"] = targetId, ["Name"] = target["name"] } });
			return Script(scriptData);
		}

		/// <summary>
		/// The player is now in this clan: it is kept, his document names it, and the answer holds it.
		/// </summary>
		private static JObject Joined(JObject clans, JObject clan, JObject player)
		{
			clans[(string)clan["clanId"]] = clan;
			SaveClans(clans);
			player["userData"]["Clan"] = clan["clanId"];
			player["userData"]["ClanName"] = clan["name"];
			player["userData"]["ClanAvatar"] = clan["avatar"];
			Keep(player);
			return Script(new JObject { ["clan"] = clan });
		}

		/// <summary>
		/// The document of the player (or of the registered one of that id) no longer names a clan.
		/// </summary>
		private static void LeaveClan(JObject player, string userId)
		{
			player = player ?? (PlayerExists(userId) ? Player(userId) : null);
			if (player?["userData"] is JObject user)
			{
				user["Clan"] = null;
				user["ClanName"] = null;
				user["ClanAvatar"] = null;
				Keep(player);
			}
		}

		private static JObject Member(JObject user, ClanRoleType role)
		{
			return new JObject { ["name"] = user["Name"], ["level"] = user["Level"], ["trophies"] = user["Trophies"], ["role"] = role.ToString(), ["givenCards"] = 0, ["receivedCards"] = 0, ["givenCardsDaily"] = 0 };
		}

		private static JObject Members(JObject clan)
		{
			if (!(clan["clanMembers"] is JObject))
			{
				clan["clanMembers"] = new JObject();
			}
			return (JObject)clan["clanMembers"];
		}

		/// <summary>
		/// A push to the clan's members: it reaches the signed-in player when he is one of them.
		/// </summary>
		private static void Tell(JObject clan, string extCode, JObject data)
		{
			if (GS.Instance.UserId != null && Members(clan)[GS.Instance.UserId] != null)
			{
				Push(extCode, new JObject { [extCode] = data }.ToString(Formatting.None));
			}
		}

		/// <summary>
		/// The clans players made, by id.
		/// </summary>
		private static JObject Clans()
		{
			return File.Exists(ClansPath) ? GSData.ParseObject(File.ReadAllText(ClansPath)) : new JObject();
		}

		private static void SaveClans(JObject clans)
		{
			Directory.CreateDirectory(PlayersFolder);
			File.WriteAllText(ClansPath, clans.ToString(Formatting.Indented));
		}

		/// <summary>
		/// The clans it knows: those kept, then those of SearchClans.json (a copy, kept once changed).
		/// </summary>
		private static IEnumerable<JObject> KnownClans(JObject clans)
		{
			JObject file = GSData.ParseObject(File.ReadAllText(Path.Combine(AnswersFolder, "SearchClans.json")));
			return clans.Properties().Select(p => (JObject)p.Value)
				.Concat(file["scriptData"]["clans"].Children<JObject>().Where(c => clans[(string)c["clanId"]] == null));
		}

		private static JObject FindClan(JObject clans, string clanId)
		{
			return string.IsNullOrEmpty(clanId) ? null : KnownClans(clans).FirstOrDefault(c => (string)c["clanId"] == clanId);
		}

		/// <summary>
		/// The clans whose name holds the name searched (any case), less the player's own when asked so, a page of them.
		/// </summary>
		private static JArray SearchClans(JObject search, JObject clans, string ownClan)
		{
			string name = (string)search["name"] ?? string.Empty;
			IEnumerable<JObject> found = KnownClans(clans)
				.Where(c => ((string)c["name"] ?? string.Empty).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
				.Where(c => search["clanId"]?.Type != JTokenType.String || (string)c["clanId"] == (string)search["clanId"])
				.Where(c => (bool?)search["excludeMyClan"] != true || (string)c["clanId"] != ownClan)
				.Skip((int?)search["skip"] ?? 0);
			int limit = (int?)search["limit"] ?? 0;
			return new JArray(limit > 0 ? found.Take(limit) : found);
		}

		/// <summary>
		/// The document of a player it knows: a registered player's, else the one of FindPVPUserById.json's opponents or
		/// GetProjectionOfUserData.json's players with that id (null when none).
		/// </summary>
		private static JObject KnownUser(string userId)
		{
			if (string.IsNullOrEmpty(userId))
			{
				return null;
			}
			if (PlayerExists(userId) && Player(userId)["userData"] is JObject registered)
			{
				return registered;
			}
			return FileUsers("FindPVPUserById").Concat(FileUsers("GetProjectionOfUserData")).FirstOrDefault(u => (string)u["UserId"] == userId);
		}

		private static IEnumerable<JObject> FileUsers(string file)
		{
			JObject answer = StoredAnswer(file, new JObject(), new JObject());
			return (answer["users"] as JArray ?? new JArray()).Children<JObject>();
		}

		/// <summary>
		/// The fields asked of a player it knows, with his clan (the clan he is a member of) and his place in it.
		/// </summary>
		private static JObject Projection(string userId, JArray fields, JObject clans)
		{
			JObject known = KnownUser(userId);
			if (known == null)
			{
				return Error(new JObject { ["userId"] = "NOTFOUND" });
			}
			JObject user = new JObject { ["UserId"] = userId };
			foreach (string field in (fields ?? new JArray()).Values<string>().Where(f => known[f] != null))
			{
				user[field] = known[field];
			}
			JObject clan = KnownClans(clans).FirstOrDefault(c => c["clanMembers"]?[userId] != null);
			user["Clan"] = clan?["clanId"];
			user["ClanName"] = clan?["name"];
			user["ClanAvatar"] = clan?["avatar"];
			return Script(new JObject { ["user"] = user, ["clanMember"] = clan?["clanMembers"][userId] });
		}

		/// <summary>
		/// The file's opponents and the registered players past the tutorial, less the player and those to ignore.
		/// </summary>
		private static JObject MatchmakingList(JObject attributes, string userId)
		{
			List<string> ignored = (attributes["uidsToIgnore"] as JArray ?? new JArray()).Values<string>().ToList();
			IEnumerable<string> registered = Directory.Exists(PlayersFolder)
				? Directory.GetFiles(PlayersFolder, "*.json").Select(Path.GetFileNameWithoutExtension).Where(id => id != "clans" && (bool?)Player(id).SelectToken("userData.TutorialFinished") == true)
				: Enumerable.Empty<string>();
			IEnumerable<string> ids = StoredAnswer("FindUserMatchmakingList", new JObject(), attributes)["scriptData"]["matchmakingList"].Select(m => (string)m["UserId"])
				.Concat(registered).Distinct().Where(id => id != userId && !ignored.Contains(id)).Take((int?)attributes["entriesCount"] ?? 10);
			return Script(new JObject { ["matchmakingList"] = new JArray(ids.Select(id => new JObject { ["UserId"] = id })) });
		}

		/// <summary>
		/// Locks the first player sent that it knows (not the player himself), with what the choose-player menu shows of
		/// him; a paid lock takes its price from the player's gold (refused when he has less).
		/// </summary>
		private static JObject LockForMatchmaking(JObject attributes, JObject player)
		{
			JObject user = (JObject)player["userData"];
			JObject scriptData = new JObject();
			if ((bool?)attributes["isFree"] == false)
			{
				int price = (int)InitData()["gameSettings"]["matchmakingLockPrices"][(int)Arena(user)["level"] - 1];
				if (!AddTo(user, "Gold", -price, "UserGold", scriptData))
				{
					return Error(new JObject { ["gold"] = "NOT_ENOUGH" });
				}
				Keep(player);
			}
			JObject locked = (attributes["uidsToCheck"] as JArray ?? new JArray()).Values<string>()
				.Where(id => id != (string)player["userId"]).Select(KnownUser).FirstOrDefault(u => u != null);
			if (locked != null)
			{
				JObject defence = locked["DefendSettings"] as JObject ?? new JObject();
				JArray chests = locked["Chests"] as JArray ?? new JArray();
				JObject buildings = new JObject();
				foreach (IGrouping<string, string> kind in (defence["Entities"] as JArray ?? new JArray()).Select(e => (string)e["CodeName"]).GroupBy(c => c))
				{
					buildings[kind.Key] = kind.Count();
				}
				scriptData["matchmakingData"] = new JObject
				{
					["UserId"] = locked["UserId"], ["Name"] = locked["Name"], ["Gold"] = locked["Gold"], ["Level"] = locked["Level"],
					["Trophies"] = locked["Trophies"], ["TrophiesToWin"] = locked["TrophiesToWin"], ["TrophiesToLose"] = locked["TrophiesToLose"], ["Wins"] = locked["Wins"], ["WinsAttacks"] = locked["WinsAttacks"], ["Clan"] = locked["ClanName"],
					["BuildingsCounts"] = buildings, ["ChestCount"] = chests.Count(c => c.Type != JTokenType.Null), ["Chests"] = chests.DeepClone(),
					["DefendDeck"] = defence["Deck" + ((int?)defence["UsedDeckId"] ?? 0)]?.DeepClone() ?? new JArray()
				};
			}
			return Script(scriptData);
		}

		/// <summary>
		/// The gems of an invite's reward (the referral reward chest's gemsMax, which the friends' panel shows) for an
		/// invite that achieved its reward and was not collected yet.
		/// </summary>
		private static JObject CollectInviteReward(string inviteId, JObject player)
		{
			JArray collected = player["collectedInvites"] as JArray ?? new JArray();
			bool achieved = FileInvites().Any(i => (string)i["recommended"] == inviteId && (string)i["state"] == InvitationState.Invitation_RewardAchived.ToString());
			if (!achieved || collected.Values<string>().Contains(inviteId))
			{
				return Error(new JObject { ["inviteId"] = "NO_REWARD" });
			}
			JObject init = InitData();
			string chest = (string)init["gameSettings"]["referralLevelRewardId"];
			JObject scriptData = new JObject();
			AddTo((JObject)player["userData"], "Gems", (int)init["chests"].First(c => (string)c["chestCodeName"] == chest)["gemsMax"], "UserGems", scriptData);
			collected.Add(inviteId);
			player["collectedInvites"] = collected;
			Keep(player);
			return Script(scriptData);
		}

		private static IEnumerable<JObject> FileInvites()
		{
			string path = Path.Combine(AnswersFolder, "GetInvites.json");
			return GSData.ParseObject(File.ReadAllText(path))["scriptData"]["invites"].Children<JObject>();
		}

		/// <summary>
		/// The init data's arena of the player's trophies.
		/// </summary>
		private static JObject Arena(JObject user)
		{
			return InitData()["arenas"].Children<JObject>().Where(a => (int)a["minTrophies"] <= ((int?)user["Trophies"] ?? 0)).DefaultIfEmpty(InitData()["arenas"].Children<JObject>().First()).Last();
		}

		private static DateTime Date(JToken date)
		{
			return ((DateTime)date).ToUniversalTime();
		}

		/// <summary>
		/// Saves the player's document when he is registered (another player of a file is not).
		/// </summary>
		private static void Keep(JObject player)
		{
			if (PlayerExists((string)player["userId"]))
			{
				SavePlayer(player);
			}
		}
	}
}
