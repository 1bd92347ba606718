// Clans through the clan menu's panels from the clan button, and the rules of ClanManager that they call; card
// donations from the chat's clan tab; on a logged-in game at the base. What other players do (Bob joining, Carol
// promoting the player, Bob's card request) they send to the server stand-in as its other players.
using System;
using System.Linq;
using Core.Enums;
using GameSparks.Core;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Social
{
	/// <summary>
	/// Sharing this xUnit collection keeps these tests from running in parallel with the others in
	/// it, because they all drive the same singletons: ClanManager.instance, User.LocalUser and
	/// GSServerStandIn's request log.
	/// </summary>
	[Collection("Unity stand-in")]
	public class ClanTests : IDisposable
	{
		/// <summary>
		/// User id under which the server's other player Bob sends his requests; the tests also
		/// look him up by it in clanMembers and cardRequests.
		/// </summary>
		const string Bob = "5e00000000000000000b0b01";
		/// <summary>
		/// Id of Carol, who leads the Wolves; she promotes the player, and a Member's or
		/// co-leader's kick of her is expected to be refused.
		/// </summary>
		const string Carol = "5e00000000000000000b0b03";
		/// <summary>
		/// Clan id that JoinWolves should leave in User.LocalUser.Clan, and the clan BobJoins takes
		/// Bob out of first.
		/// </summary>
		const string Wolves = "5e00000000000000000c1a02";

		/// <summary>
		/// Owns the logged-in game for one test; Wait, Frames and Sent all go through it, and
		/// Dispose releases it.
		/// </summary>
		readonly JobSession session;
		/// <summary>
		/// Taken once in the constructor; the restart test reads ClanManager.instance afresh after
		/// starting a new GameStart instead of using this field.
		/// </summary>
		readonly ClanManager clans;

		/// <summary>
		/// xUnit builds a new instance of the class for each test, so every test starts from its
		/// own JobSession. The replace only takes effect when the user JSON holds that exact text,
		/// tabs and newline included.
		/// </summary>
		public ClanTests()
		{
			// The player owns Goblins with 7 experience (2 go to the burn cost).
			session = new JobSession(user => user.Replace("\"CodeName\": \"Goblin_cCard\",\n\t\t\t\t\t\"Experience\": 0", "\"CodeName\": \"Goblin_cCard\",\n\t\t\t\t\t\"Experience\": 7"));
			clans = ClanManager.instance;
		}

		/// <summary>
		/// xUnit calls Dispose after each test, so the session is torn down even when an assertion
		/// has failed.
		/// </summary>
		public void Dispose()
		{
			session.Dispose();
		}

		/// <summary>
		/// The clan button, then Create on the menu shown to a player without a clan: the clan's form.
		/// </summary>
		GUIBuildClanMenuCreateEditClanMenu OpenCreateForm()
		{
			// Create sits on the menu shown to a player without a clan, so this helper works only
			// before the player has a clan.
			Screens.Gui.MainMenu.ClanButtonOnClick();
			// The wait lets the clan menu come up before its no-clan submenu's button is pressed.
			session.Wait(1f);
			Screens.Clan<GUIBuildClanMenuNoClanChooseActionMenu>().OnCreateClanButtonClick();
			// Screens.Clan also searches inactive children, so the form is returned whether or not
			// it is already showing.
			return Screens.Clan<GUIBuildClanMenuCreateEditClanMenu>();
		}

		/// <summary>
		/// Fills the form's name and description fields through reflection, saves, runs frames for
		/// the answer, then returns whatever ClanManager now holds as LocalUserClan.
		/// </summary>
		ClanData CreateClan(string name, string description)
		{
			GUIBuildClanMenuCreateEditClanMenu form = OpenCreateForm();
			Screens.Type(form, "clanName", name);
			Screens.Type(form, "clanDescription", description);
			form.OnSaveCreateButtonClick();
			// Running frames lets the client handle the answer to CreateClan before LocalUserClan
			// is read.
			session.Frames();
			return clans.LocalUserClan;
		}

		string[] Search(string name)
		{
			// The clans panel is reached from a clan menu that is already open, as it is after
			// CreateClan or the clan button in JoinWolves.
			Screens.Gui.ClanMenu.OnClansClick();
			GUIBuildClansSearchClanPanel search = Screens.Clan<GUIBuildClansSearchClanPanel>();
			Screens.Type(search, "clanName", name);
			search.OnSearchButtonClick();
			// A search soon after another waits longer (ClanManager's search delays).
			session.Wait(4f);
			// Each result panel's clanNameText label is read through reflection, in panel order.
			return SearchResults(search).Select(p => Screens.Text(p, "clanNameText")).ToArray();
		}

		static GUIBuildClanPanel[] SearchResults(GUIBuildClansSearchClanPanel search)
		{
			// Passing false leaves out inactive panels, so only the results shown for this search
			// are returned.
			return search.GetComponentsInChildren<GUIBuildClanPanel>(false);
		}

		static GUIBuildClanMemberPanel[] MemberPanels()
		{
			// Only active member panels are counted, so a member who was kicked or has left no
			// longer appears.
			return Screens.Clan<GUIBuildClanMenuClanInfoMenu>().GetComponentsInChildren<GUIBuildClanMemberPanel>(false);
		}

		/// <summary>
		/// From the search, Join on the Wolves' panel (Carol leads them, Bob is an elder).
		/// </summary>
		void JoinWolves()
		{
			Screens.Gui.MainMenu.ClanButtonOnClick();
			session.Wait(1f);
			// Search's names are not used here; the result panels themselves are read again below
			// because the join button is on them.
			Search("Wol");
			// Single fails the test unless "Wol" shows exactly one clan; the join goes out from
			// that panel's button.
			SearchResults(Screens.Clan<GUIBuildClansSearchClanPanel>()).Single().OnJoinButtonClick();
			session.Frames();
		}

		/// <summary>
		/// Bob leaves the Wolves and joins this clan.
		/// </summary>
		static void BobJoins(ClanData clan)
		{
			// Bob leaves the Wolves before accepting, so he is in no clan when he joins this one.
			GSServerStandIn.RequestOf(Bob, "RemoveUserFromClan", "{\"clanId\":\"" + Wolves + "\",\"userId\":\"" + Bob + "\"}");
			// The clan id is put into the JSON by plain concatenation, with no escaping.
			GSServerStandIn.RequestOf(Bob, "AcceptMemberInvitationToClan", "{\"clanId\":\"" + clan.clanId + "\"}");
		}

		[Fact]
		public void AClanCreatedIsFoundByItsNameAndItsEditShowsAtOnceAndOnTheNextStart()
		{
			ClanData clan = CreateClan("Nightowls", "Owls");
			// The name attribute of the CreateClan request must be the name typed into the form.
			Assert.Equal("Nightowls", session.Sent("CreateClan").Attributes.GetString("name"));
			// Creating a clan also sets the player's Clan to the new clan's id.
			Assert.Equal(clan.clanId, User.LocalUser.Clan);
			GUIBuildClanMenuClanInfoMenu info = Screens.Clan<GUIBuildClanMenuClanInfoMenu>();
			Assert.True(info.IsVisible);
			// A new clan has exactly one member panel, the creator's.
			Assert.Equal(new[] { User.LocalUser.Name }, MemberPanels().Select(p => p.userNameLabel.text).ToArray());

			info.MenuClanInfoMenuPanel.OnEditClanClick();
			GUIBuildClanMenuCreateEditClanMenu form = Screens.Clan<GUIBuildClanMenuCreateEditClanMenu>();
			// Opened from Edit, the form is not in create mode, so Save sends ChangeClanFullData
			// instead of CreateClan.
			Assert.False(form.IsInCreateNewClanMode);
			Screens.Type(form, "clanDescription", "Owls who fly at dawn");
			form.OnDescriptionChange();
			form.OnSaveCreateButtonClick();
			session.Frames();
			Assert.Equal(clan.clanId, session.Sent("ChangeClanFullData").Attributes.GetString("clanId"));
			Assert.True(info.IsVisible);
			// Once saved, the info menu shows again, already holding the new description.
			Assert.Equal("Owls who fly at dawn", info.MenuClanInfoMenuPanel.ClanDescription);

			// Search matches part of a name regardless of case: "night" finds Nightowls, and "Rav"
			// finds Ravens, a clan the server already has.
			Assert.Equal(new[] { "Nightowls" }, Search("night"));
			Assert.Equal(new[] { "Ravens" }, Search("Rav"));

			// The next start loads the player's clan once, as it was left.
			GameStart again = new GameStart(StandIn.DataFolder);
			again.Launch();
			// RunUntil gets a limit of 30 * 60 * 5 = 9000; the message explains the failure if the
			// base view is not reached within it.
			Assert.True(again.RunUntil(() => GameStart.IsAtBaseView, 30 * 60 * 5), "base view not reached on the next run");
			Assert.Equal(clan.clanId, User.LocalUser.Clan);
			Assert.Equal("Nightowls", User.LocalUser.ClanName);
			int loaded = 0;
			// loaded counts callbacks: the first check may have to wait for the clan, and the
			// second, made after more steps, must call back as well.
			ClanManager.instance.CheckLocalUserClanInitialization(() => loaded++);
			// A condition that is never true makes RunUntil run exactly its three steps.
			again.RunUntil(() => false, 3);
			ClanManager.instance.CheckLocalUserClanInitialization(() => loaded++);
			Assert.Equal(2, loaded);
			// Only one GetClan is allowed in the whole log, so the second check has to reuse the
			// clan already loaded.
			Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "GetClan");
			Assert.Equal("Owls who fly at dawn", ClanManager.instance.LocalUserClan.description);
		}

		[Fact]
		public void TheClanButtonsSpinnerIsGoneOnceTheClanMenuShows()
		{
			Screens.Gui.MainMenu.ClanButtonOnClick();
			// Only the frames that follow the click run before the checks on the no-clan menu and
			// the loading throbber.
			session.Frames();
			Assert.True(Screens.Clan<GUIBuildClanMenuNoClanChooseActionMenu>().IsVisible);
			Assert.False(LoadingThrobber.instance.IsVisible);
		}

		[Fact]
		public void TheLeaderPromotesAndKicksAMemberFromHisPanel()
		{
			ClanData clan = CreateClan("Nightowls", "Owls");
			BobJoins(clan);
			// Frames let the client take in Bob's joining before his panel is looked for.
			session.Frames();
			GUIBuildClanMemberPanel bob = MemberPanels().Single(p => p.userNameLabel.text == "Bob");

			// Tap is a pointer event at a fixed screen point; tapping a member's panel opens the
			// context panel.
			bob.OnPanelClick(Screens.Tap());
			// A leader sees every promotion and the kick, in this order.
			Assert.Equal(new[] { "Profile", "Promote to Leader", "Promote to CoLeader", "Promote to Elder", "Kick out" }, Screens.ContextButtons());
			Screens.PressContextButton("Promote to Elder");
			// The promotion waits for the generic popup to be accepted before anything goes out.
			Screens.AcceptPopup();
			session.Frames();
			// The role goes out as its enum name.
			Assert.Equal("Elder", session.Sent("ChangeMemberClanRole").Attributes.GetString("role"));
			Assert.Equal(ClanRoleType.Elder, clans.LocalUserClan.clanMembers[Bob].role);
			// The panel is looked up again instead of reusing the old reference, so the check
			// reads the panel shown after the change.
			bob = MemberPanels().Single(p => p.userNameLabel.text == "Bob");
			// The role label holds localized text, so it is compared with the CLAN_ROLE_ELDER
			// entry rather than a fixed string.
			Assert.Equal(Foundation.LocalizationService.Instance.Get("CLAN_ROLE_ELDER"), bob.userRoleLabel.text);

			bob.OnPanelClick(Screens.Tap());
			Screens.PressContextButton("Kick out");
			Screens.AcceptPopup();
			session.Frames();
			Assert.Equal(Bob, session.Sent("RemoveUserFromClan").Attributes.GetString("userId"));
			// After the kick, only the leader's panel is left.
			Assert.Equal(new[] { User.LocalUser.Name }, MemberPanels().Select(p => p.userNameLabel.text).ToArray());
		}

		[Fact]
		public void ADeletedClanLeavesThePlayerFreeToMakeANewOne()
		{
			ClanData first = CreateClan("Nightowls", "Owls");
			// Removing the clan goes through the same confirmation popup before RemoveClan goes
			// out.
			Screens.Clan<GUIBuildClanMenuClanInfoMenu>().MenuClanInfoMenuPanel.OnRemoveClanClick();
			Screens.AcceptPopup();
			session.Frames();
			Assert.Equal(first.clanId, session.Sent("RemoveClan").Attributes.GetString("clanId"));
			// The removal leaves the player with no clan id and back on the no-clan menu.
			Assert.Equal(string.Empty, User.LocalUser.Clan);
			Assert.True(Screens.Clan<GUIBuildClanMenuNoClanChooseActionMenu>().IsVisible);

			Screens.Clan<GUIBuildClanMenuNoClanChooseActionMenu>().OnCreateClanButtonClick();
			GUIBuildClanMenuCreateEditClanMenu form = Screens.Clan<GUIBuildClanMenuCreateEditClanMenu>();
			// From the no-clan menu, the form opens in create mode.
			Assert.True(form.IsInCreateNewClanMode);
			Screens.Type(form, "clanName", "Larks");
			Screens.Type(form, "clanDescription", "Up early");
			form.OnSaveCreateButtonClick();
			session.Frames();
			Assert.Equal("Larks", clans.LocalUserClan.name);
			// The new clan gets its own id, different from the removed one.
			Assert.NotEqual(first.clanId, User.LocalUser.Clan);
			// The removed clan no longer turns up even when searched by its full name.
			Assert.Empty(Search("Nightowls"));
		}

		[Fact]
		public void TheFormRefusesAMissingNameOrDescriptionAndCensorsABannedWordBeforeAnyRequest()
		{
			GUIBuildClanMenuCreateEditClanMenu form = OpenCreateForm();
			Foundation.LocalizationService texts = Foundation.LocalizationService.Instance;

			// With both fields empty, the name is checked first and the missing-name message shows
			// as floating text.
			form.OnSaveCreateButtonClick();
			Assert.Equal(texts.Get("CLAN_INFO_MISSING_NAME"), FloatingText.instance.FloatingTextContent);

			Screens.Type(form, "clanName", "idiot pack");
			form.OnSaveCreateButtonClick();
			Assert.Equal(texts.Get("CLANS_FORBIDDEN_WORDS_IN_NAME"), FloatingText.instance.FloatingTextContent);
			// The banned word is replaced in the field by asterisks of the same length, "idiot"
			// becoming five, and the save stops there.
			Assert.Equal("***** pack", Screens.Text(form, "clanName"));

			Screens.Type(form, "clanName", "Wolfpack");
			form.OnSaveCreateButtonClick();
			// With an allowed name, the empty description is the next thing refused.
			Assert.Equal(texts.Get("CLAN_INFO_MISSING_DESCRIPTION"), FloatingText.instance.FloatingTextContent);
			// Frames run so that any request already sent would show up in the log; none has, and
			// the player is still in no clan.
			session.Frames();
			Assert.Null(session.Sent("CreateClan"));
			Assert.False(clans.IsLocalUserInAnyClan);
		}

		[Fact]
		public void ASearchAsksTheServerOnceAndGivesTheClansByTrophies()
		{
			ClanSearchResultPage page = null;

			// An empty name with 0 as the third parameter is accepted, and the results come back
			// with Ravens before Wolves.
			clans.SearchForClan(new ClanSearchParametersGUI("", null, 0, false), p => page = p);
			// The wait lets ClanManager's search delay pass and the answer arrive.
			session.Wait(1.5f);
			Assert.Equal(new[] { "Ravens", "Wolves" }, page.Data.Select(c => c.name).ToArray());

			page = null;
			// Repeating the same search is answered with no second SearchClans request, as the
			// Single check below shows.
			clans.SearchForClan(new ClanSearchParametersGUI("", null, 0, false), p => page = p);
			session.Wait(1.5f);
			Assert.Equal("Ravens", page.Data[0].name);
			Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "SearchClans");

			bool refused = false;
			// A -1 as the third parameter is refused on the client itself: the fail callback gets
			// LocalFail without a frame being run.
			clans.SearchForClan(new ClanSearchParametersGUI("Wolves", null, -1, false), p => { }, f => refused = f == ClanManagerClanSearchFailCallbackType.LocalFail);
			Assert.True(refused);
		}

		[Fact]
		public void ASearchedClanIsJoinedFromItsPanelAndNoOtherJoinOrRequestGoesOutFromInside()
		{
			JoinWolves();

			Assert.Equal(Wolves, session.Sent("AcceptMemberInvitationToClan").Attributes.GetString("clanId"));
			Assert.Equal(Wolves, User.LocalUser.Clan);
			Assert.True(Screens.Clan<GUIBuildClanMenuClanInfoMenu>().IsVisible);
			// Names are sorted on both sides, so the order of the member panels does not matter.
			Assert.Equal(new[] { "Bob", "Carol", User.LocalUser.Name }.OrderBy(n => n), MemberPanels().Select(p => p.userNameLabel.text).OrderBy(n => n).ToArray());
			// A player who joins from a search has the plain Member role.
			Assert.Equal(ClanRoleType.Member, clans.LocalUserClan.clanMembers[User.LocalUser.UserId].role);

			int refused = 0;
			// For a Member who already has a clan, asking to join another clan, accepting an
			// invitation and editing the clan are each refused.
			clans.SendInviteRequestToClan("5e00000000000000000c1a03", () => { }, () => refused++);
			clans.AcceptInvitationToClan("5e00000000000000000c1a03", () => { }, () => refused++);
			clans.UpdateLocalUserClan(description: "Ours now", failCallback: () => refused++);
			Assert.Equal(3, refused);
			Assert.Null(session.Sent("SendMemberRequestToClan"));
			Assert.Null(session.Sent("ChangeClanFullData"));
			// The join is the only AcceptMemberInvitationToClan in the log, so the refused accept
			// sent nothing.
			Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "AcceptMemberInvitationToClan");
		}

		[Fact]
		public void AMemberCannotKickTheLeaderOrAnElderButACoLeaderKicksAnElderAndLeaves()
		{
			JoinWolves();
			int refused = 0;
			// As a Member, the player can kick neither Carol nor Bob; both fail callbacks run and
			// no RemoveUserFromClan goes out.
			clans.KickUserFromClan(Carol, () => { }, () => refused++);
			clans.KickUserFromClan(Bob, () => { }, () => refused++);
			Assert.Equal(2, refused);
			Assert.Null(session.Sent("RemoveUserFromClan"));

			// Carol makes the player a co-leader.
			GSServerStandIn.RequestOf(Carol, "ChangeMemberClanRole", "{\"userId\":\"" + User.LocalUser.UserId + "\",\"role\":\"CoLeader\"}");
			// Frames let the client apply Carol's role change to its copy of the clan.
			session.Frames();
			Assert.Equal(ClanRoleType.CoLeader, clans.LocalUserClan.clanMembers[User.LocalUser.UserId].role);
			// Even a co-leader cannot kick Carol, who leads the clan.
			clans.KickUserFromClan(Carol, () => { }, () => refused++);
			Assert.Equal(3, refused);
			bool kicked = false;
			// Kicking Bob, an elder, succeeds; only the success callback is passed.
			clans.KickUserFromClan(Bob, () => kicked = true);
			session.Frames();
			Assert.True(kicked);
			Assert.False(clans.LocalUserClan.clanMembers.ContainsKey(Bob));

			// Leaving sends RemoveUserFromClan with the player's own id, then clears both
			// User.LocalUser.Clan and LocalUserClan.
			Screens.Clan<GUIBuildClanMenuClanInfoMenu>().MenuClanInfoMenuPanel.OnLeaveClanClick();
			Screens.AcceptPopup();
			session.Frames();
			Assert.Equal(User.LocalUser.UserId, session.Sent("RemoveUserFromClan").Attributes.GetString("userId"));
			Assert.Equal(string.Empty, User.LocalUser.Clan);
			Assert.Null(clans.LocalUserClan);
			Assert.True(Screens.Clan<GUIBuildClanMenuNoClanChooseActionMenu>().IsVisible);
		}

		/// <summary>
		/// The player's clan with Bob in it, who asks for Goblin cards; the chat opened on its clan tab.
		/// </summary>
		GUIBuildInGameChat ClanWithBobsRequest()
		{
			ClanData clan = CreateClan("Nightowls", "Owls");
			BobJoins(clan);
			// Bob asks for Goblin cards, the card whose experience the constructor raised so that
			// the player has some to give.
			GSServerStandIn.RequestOf(Bob, "DonateRequestCardsClan", "{\"cardCodeName\":\"Goblin_cCard\"}");
			session.Frames();
			GUIBuildInGameChat chat = Screens.Gui.inGameChat;
			// The chat is opened, and frames run, before its clan tab is chosen.
			chat.OnShowHideButtonClick();
			session.Frames();
			chat.OnClanButtonClick();
			session.Frames();
			return chat;
		}

		static GUIMessageContentDataHelpRequest RequestPanel(GUIBuildInGameChat chat, string requester)
		{
			// Passing true includes inactive panels; Single fails unless the requester has exactly
			// one request panel.
			return chat.GetComponentsInChildren<GUIMessageContentDataHelpRequest>(true).Single(p => p.RequesterUid == requester);
		}

		[Fact]
		public void CardsAreAskedForFromTheChatsClanTabAndGivenToAMembersRequestThere()
		{
			GUIBuildInGameChat chat = ClanWithBobsRequest();
			// Expected numbers come from the current arena, so the test holds whatever amounts the
			// init data gives.
			Core.InitData.ArenaInitData arena = User.LocalUser.GetCurrentArena();
			Assert.True(chat.CanRequestDonate);

			// Ask: the album opens to choose the card; the request shows and no other can be asked for.
			chat.OnDonateCardButtonClick();
			session.Wait(1f);
			// The wait lets the album fill; the card is then chosen by its code name among its
			// CollectionCards.
			Screens.Gui.cardList.GetComponentsInChildren<CollectionCard>().First(c => c.linkedCard.Card.codeName == "UndeadArcher_cCard").CardOnClick();
			session.Frames();
			Assert.Equal("UndeadArcher_cCard", session.Sent("DonateRequestCardsClan").Attributes.GetString("cardCodeName"));
			ClanCardRequestData mine = clans.LocalUserClan.cardRequests[User.LocalUser.UserId];
			// The request needs clanDonateCardRequestAmount cards and starts with none received,
			// shown as "0/amount".
			Assert.Equal(arena.clanDonateCardRequestAmount, mine.requiredCards);
			Assert.Equal("0/" + arena.clanDonateCardRequestAmount, Screens.Text(RequestPanel(chat, User.LocalUser.UserId), "progressText"));
			// While the player's own request is open, he cannot ask for another.
			Assert.False(chat.CanRequestDonate);

			// Give: Bob's request shows with its Donate button; the cards above the burn cost go, up to the limit.
			int exp = User.LocalUser.Experience;
			RequestPanel(chat, Bob).OnDonateButtonClick();
			session.Frames();
			int given = arena.clanDonateCardDonationAmountPerRequest;
			// With 7 experience and 2 kept for burning, the expected count is the per-request
			// limit; a limit of 3 would send 3.
			Assert.Equal(given, session.Sent("DonateCardsClan").Attributes.GetInt("countToDonate"));
			ClanCardRequestData bobs = clans.LocalUserClan.cardRequests[Bob];
			Assert.Equal(given, bobs.receivedCards);
			Assert.Equal(given + "/" + arena.clanDonateCardRequestAmount, Screens.Text(RequestPanel(chat, Bob), "progressText"));
			// Each card given costs the Goblin card one point of experience, so with 3 given it
			// goes from 7 to 4.
			Assert.Equal(7 - given, User.LocalUser.Cards["Goblin"].Experience);
			// The player earns given times clanDonateCardDonatedXp, truncated by the int cast: 3
			// cards at 1.5 would add 4.
			Assert.Equal(exp + (int)(given * arena.clanDonateCardDonatedXp), User.LocalUser.Experience);
			// The same count is added to the player's givenCards as a member.
			Assert.Equal(given, clans.LocalUserClan.clanMembers[User.LocalUser.UserId].givenCards);
		}

		[Fact]
		public void TheServerRefusesADonationPastTheRequestsLimit()
		{
			ClanWithBobsRequest();
			int limit = User.LocalUser.GetCurrentArena().clanDonateCardDonationAmountPerRequest;
			bool failed = false;

			// One card above the limit is sent; the fail callback is expected once frames have run
			// the server's answer.
			clans.DonateCardsToClanMember(Bob, limit + 1, n => { }, () => failed = true);
			session.Frames();

			Assert.True(failed);
			// A refused donation changes neither Bob's received count nor the Goblin card's
			// experience.
			Assert.Equal(0, clans.LocalUserClan.cardRequests[Bob].receivedCards);
			Assert.Equal(7, User.LocalUser.Cards["Goblin"].Experience);
		}

		[Fact]
		public void TheDonationIsCappedByEveryLimit()
		{
			ClanWithBobsRequest();
			ClanCardRequestData request = clans.LocalUserClan.cardRequests[Bob];
			Core.InitData.ArenaInitData arena = User.LocalUser.GetCurrentArena();
			int perRequest = arena.clanDonateCardDonationAmountPerRequest;
			// With nothing given yet, the amount equals the per-request limit.
			Assert.Equal(perRequest, clans.GetAmountOfCardsToDonateToUser(Bob).CardsAmount);

			// The client's data is changed in place to reach each limit without any request;
			// having already given perRequest - 1 leaves 1.
			request.donations[User.LocalUser.UserId] = perRequest - 1;
			Assert.Equal(1, clans.GetAmountOfCardsToDonateToUser(Bob).CardsAmount);
			request.donations[User.LocalUser.UserId] = perRequest;
			Assert.Equal(DonateCardException.CanNotDonateMore, clans.GetAmountOfCardsToDonateToUser(Bob).DonateCardException);

			request.donations.Clear();
			// Bob's remaining need also caps the amount: required minus received, so required - 1
			// received leaves 1.
			request.receivedCards = request.requiredCards - 1;
			Assert.Equal(1, clans.GetAmountOfCardsToDonateToUser(Bob).CardsAmount);
			request.receivedCards = request.requiredCards;
			Assert.Equal(DonateCardException.NoNeedToDonate, clans.GetAmountOfCardsToDonateToUser(Bob).DonateCardException);

			request.receivedCards = 0;
			// Reaching the daily amount blocks any donation, even to a request that has received
			// nothing.
			clans.LocalUserClan.clanMembers[User.LocalUser.UserId].givenCardsDaily = arena.clanDonateCardDonationAmountPerDay;
			Assert.Equal(DonateCardException.DailyLimitExceed, clans.GetAmountOfCardsToDonateToUser(Bob).DonateCardException);

			clans.LocalUserClan.clanMembers[User.LocalUser.UserId].givenCardsDaily = 0;
			// Goblin experience equal to the Common burn cost leaves nothing above it to give.
			User.LocalUser.Cards["Goblin"].Experience = Core.InitData.InitDataManager.instance.XpCardCosts[(int)Rarity.Common].xpForBurn;
			Assert.Equal(DonateCardException.DoNotHaveEnoughExp, clans.GetAmountOfCardsToDonateToUser(Bob).DonateCardException);
			// The player has made no request of his own, so donating to himself reports
			// TargetUserDidNoRequest.
			Assert.Equal(DonateCardException.TargetUserDidNoRequest, clans.GetAmountOfCardsToDonateToUser(User.LocalUser.UserId).DonateCardException);
		}
	}
}
