// J29 clans through the clan menu's panels from the clan button, and the rules of ClanManager that they call; J30 card
// donations; on a logged-in game at the base.
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Social
{
	[Collection("Unity stand-in")]
	public class ClanTests : IDisposable
	{
		readonly JobSession session = new JobSession();
		readonly ClanManager clans;

		public ClanTests()
		{
			clans = ClanManager.instance;
		}

		public void Dispose()
		{
			session.Dispose();
		}

		/// <summary>
		/// The local user joins a clan with these members (the local user as the first role).
		/// </summary>
		ClanData JoinClan(params ClanRoleType[] roles)
		{
			ClanData clan = new ClanData { clanId = "clan1", name = "Clan", avatar = "1#2#3#4#5#6#7", clanMaxSize = 50 };
			for (int i = 0; i < roles.Length; i++)
			{
				string id = i == 0 ? User.LocalUser.UserId : "member" + i;
				clan.clanMembers[id] = new ClanMemberData { name = id, role = roles[i] };
			}
			User.LocalUser.HandleOnUserClanUpdate(clan);
			return clan;
		}

		/// <summary>
		/// The clan button, then Create on the menu shown to a player without a clan: the clan's form.
		/// </summary>
		GUIBuildClanMenuCreateEditClanMenu OpenCreateForm()
		{
			Screens.Gui.MainMenu.ClanButtonOnClick();
			session.Wait(1f);
			Screens.Clan<GUIBuildClanMenuNoClanChooseActionMenu>().OnCreateClanButtonClick();
			return Screens.Clan<GUIBuildClanMenuCreateEditClanMenu>();
		}

		ClanData CreateClan(string name, string description)
		{
			GUIBuildClanMenuCreateEditClanMenu form = OpenCreateForm();
			Screens.Type(form, "clanName", name);
			Screens.Type(form, "clanDescription", description);
			form.OnSaveCreateButtonClick();
			session.Frames();
			return clans.LocalUserClan;
		}

		[Fact]
		public void FromTheClanButtonAClanIsCreatedAndEditedAndOtherClansAreFound()
		{
			ClanData clan = CreateClan("Wolfpack", "We hunt");

			GSData sent = session.Sent("CreateClan").Attributes;
			Assert.Equal("Wolfpack", sent.GetString("name"));
			Assert.Equal("We hunt", sent.GetString("description"));
			Assert.Equal("Wolfpack", clan.name);
			Assert.Equal(User.LocalUser.Clan, clan.clanId);
			GUIBuildClanMenuClanInfoMenu info = Screens.Clan<GUIBuildClanMenuClanInfoMenu>();
			Assert.True(info.IsVisible);
			Assert.True(info.MenuClanInfoMenuPanel.IsEditClanButtonVisible);

			info.MenuClanInfoMenuPanel.OnEditClanClick();
			GUIBuildClanMenuCreateEditClanMenu form = Screens.Clan<GUIBuildClanMenuCreateEditClanMenu>();
			Assert.False(form.IsInCreateNewClanMode);
			Screens.Type(form, "clanDescription", "We hunt at night");
			form.OnDescriptionChange();
			form.OnSaveCreateButtonClick();
			session.Frames();
			sent = session.Sent("ChangeClanFullData").Attributes;
			Assert.Equal(clan.clanId, sent.GetString("clanId"));
			Assert.Equal("We hunt at night", sent.GetString("description"));
			Assert.True(info.IsVisible);

			Screens.Gui.ClanMenu.OnClansClick();
			GUIBuildClansSearchClanPanel search = Screens.Clan<GUIBuildClansSearchClanPanel>();
			Screens.Type(search, "clanName", "Wol");
			search.OnSearchButtonClick();
			session.Wait(2f);
			Assert.Contains("\"name\":\"Wol\"", session.Sent("SearchClans").Attributes.JSON);
			Assert.Equal(new[] { "Ravens", "Wolves" }, search.GetComponentsInChildren<GUIBuildClanPanel>(false).Select(p => Screens.Text(p, "clanNameText")).ToArray());
		}

		[Fact]
		public void TheLeaderPromotesAndKicksAMemberFromHisPanel()
		{
			ClanData clan = CreateClan("Wolfpack", "We hunt");
			// Bob joins: the server tells the clan.
			GSServerStandIn.Push("AddedUserToClan", "{\"AddedUserToClan\":{\"clanMemberUid\":\"u2\",\"clanId\":\"" + clan.clanId + "\",\"clanMemberData\":{\"name\":\"Bob\",\"role\":\"Member\"}}}");
			session.Frames();
			GUIBuildClanMemberPanel bob = Screens.Clan<GUIBuildClanMenuClanInfoMenu>().GetComponentsInChildren<GUIBuildClanMemberPanel>(false).Single(p => p.userNameLabel.text == "Bob");

			bob.OnPanelClick(Screens.Tap());
			Assert.Equal(new[] { "Profile", "Promote to Leader", "Promote to CoLeader", "Promote to Elder", "Kick out" }, Screens.ContextButtons());
			Screens.PressContextButton("Promote to Elder");
			Screens.AcceptPopup();
			session.Frames();
			GSData sent = session.Sent("ChangeMemberClanRole").Attributes;
			Assert.Equal("u2", sent.GetString("userId"));
			Assert.Equal("Elder", sent.GetString("role"));

			bob.OnPanelClick(Screens.Tap());
			Screens.PressContextButton("Kick out");
			Screens.AcceptPopup();
			session.Frames();
			sent = session.Sent("RemoveUserFromClan").Attributes;
			Assert.Equal("u2", sent.GetString("userId"));
			Assert.Equal(clan.clanId, sent.GetString("clanId"));
		}

		[Fact]
		public void TheFormRefusesAMissingNameOrDescriptionAndCensorsABannedWordBeforeAnyRequest()
		{
			GUIBuildClanMenuCreateEditClanMenu form = OpenCreateForm();
			Foundation.LocalizationService texts = Foundation.LocalizationService.Instance;

			form.OnSaveCreateButtonClick();
			Assert.Equal(texts.Get("CLAN_INFO_MISSING_NAME"), FloatingText.instance.FloatingTextContent);

			Screens.Type(form, "clanName", "idiot pack");
			form.OnSaveCreateButtonClick();
			Assert.Equal(texts.Get("CLANS_FORBIDDEN_WORDS_IN_NAME"), FloatingText.instance.FloatingTextContent);
			Assert.Equal("***** pack", Screens.Text(form, "clanName"));

			Screens.Type(form, "clanName", "Wolfpack");
			form.OnSaveCreateButtonClick();
			Assert.Equal(texts.Get("CLAN_INFO_MISSING_DESCRIPTION"), FloatingText.instance.FloatingTextContent);
			session.Frames();
			Assert.Null(session.Sent("CreateClan"));
			Assert.False(clans.IsLocalUserInAnyClan);
		}

		[Fact]
		public void TheLocalUsersClanIsLoadedOnceWhenTheMenuOpens()
		{
			User.LocalUser.Clan = "c9";
			GSServerStandIn.SetAnswer("GetClan", "{\"scriptData\":{\"clan\":{\"clanId\":\"c9\",\"clanMembers\":{\"$userId\":{\"role\":\"Elder\"}}}}}");
			int loaded = 0;

			clans.CheckLocalUserClanInitialization(() => loaded++);
			session.Frames();
			clans.CheckLocalUserClanInitialization(() => loaded++);

			Assert.Equal(2, loaded);
			Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "GetClan");
			Assert.Equal("c9", clans.LocalUserClan.clanId);
			Assert.True(clans.IsLocalUserInClanAndCanPerformClanAction(ClanActionType.InviteUser));
		}

		[Fact]
		public void ASearchAsksTheServerOnceAndGivesTheClansByTrophies()
		{
			GSServerStandIn.SetAnswer("SearchClans", "{\"scriptData\":{\"clans\":[{\"clanId\":\"low\",\"clanTrophies\":10},{\"clanId\":\"high\",\"clanTrophies\":900},{\"clanId\":\"mid\",\"clanTrophies\":300}]}}");
			ClanSearchResultPage page = null;

			clans.SearchForClan(new ClanSearchParametersGUI("Wolves", null, 0, false), p => page = p);
			session.Wait(1.5f);
			Assert.Equal(new[] { "high", "mid", "low" }, page.Data.Select(c => c.clanId).ToArray());
			Assert.Contains("Wolves", session.Sent("SearchClans").Attributes.GetGSData("searchParameters").JSON);

			page = null;
			clans.SearchForClan(new ClanSearchParametersGUI("Wolves", null, 0, false), p => page = p);
			session.Wait(1.5f);
			Assert.Equal("high", page.Data[0].clanId);
			Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "SearchClans");

			bool refused = false;
			clans.SearchForClan(new ClanSearchParametersGUI("Wolves", null, -1, false), p => { }, f => refused = f == ClanManagerClanSearchFailCallbackType.LocalFail);
			Assert.True(refused);
		}

		[Fact]
		public void AcceptingAnInvitationJoinsThatClanAndNoRequestGoesOutFromInsideAClan()
		{
			GSServerStandIn.SetAnswer("AcceptMemberInvitationToClan", "{\"scriptData\":{\"clan\":{\"clanId\":\"c5\",\"clanMembers\":{\"$userId\":{\"role\":\"Member\"}}}}}");
			bool joined = false;
			clans.AcceptInvitationToClan("c5", () => joined = true);
			session.Frames();

			Assert.True(joined);
			Assert.Equal("c5", session.Sent("AcceptMemberInvitationToClan").Attributes.GetString("clanId"));
			Assert.Equal("c5", clans.LocalUserClan.clanId);
			Assert.True(clans.IsLocalUserInClanAndCanPerformClanAction(ClanActionType.LeaveClan));

			int refused = 0;
			clans.SendInviteRequestToClan("c6", () => { }, () => refused++);
			clans.AcceptInvitationToClan("c6", () => { }, () => refused++);
			Assert.Equal(2, refused);
			Assert.Null(session.Sent("SendMemberRequestToClan"));
			Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "AcceptMemberInvitationToClan");
		}

		[Fact]
		public void AMemberCannotKickTheLeaderButLeavesAndACoLeaderKicksAnElder()
		{
			JoinClan(ClanRoleType.Member, ClanRoleType.Leader, ClanRoleType.Elder);
			int refused = 0;
			clans.KickUserFromClan("member1", () => { }, () => refused++);
			clans.KickUserFromClan("member2", () => { }, () => refused++);
			Assert.Equal(2, refused);
			Assert.Null(session.Sent("RemoveUserFromClan"));

			clans.KickUserFromClan(User.LocalUser.UserId, () => { });
			Assert.Equal(User.LocalUser.UserId, session.Sent("RemoveUserFromClan").Attributes.GetString("userId"));

			User.LocalUser.CurrentClan.clanMembers[User.LocalUser.UserId].role = ClanRoleType.CoLeader;
			clans.KickUserFromClan("member1", () => { }, () => refused++);
			Assert.Equal(3, refused);
			bool kicked = false;
			clans.KickUserFromClan("member2", () => kicked = true);
			session.Frames();
			Assert.True(kicked);
			GSData sent = session.Sent("RemoveUserFromClan").Attributes;
			Assert.Equal("member2", sent.GetString("userId"));
			Assert.Equal("clan1", sent.GetString("clanId"));
		}

		[Fact]
		public void EditingKeepsTheDetailsNotGivenAndNeedsTheRight()
		{
			ClanData clan = JoinClan(ClanRoleType.Elder);
			clan.description = "old";
			clan.requiredMemberTrophies = 40;
			bool failed = false;
			clans.UpdateLocalUserClan(description: "new", failCallback: () => failed = true);
			Assert.True(failed);
			Assert.Null(session.Sent("ChangeClanFullData"));

			clan.clanMembers[User.LocalUser.UserId].role = ClanRoleType.CoLeader;
			clans.UpdateLocalUserClan(description: "new");
			GSData sent = session.Sent("ChangeClanFullData").Attributes;
			Assert.Equal("new", sent.GetString("description"));
			Assert.Equal(40, sent.GetInt("requiredMemberTrophies"));
			Assert.Equal("1#2#3#4#5#6#7", sent.GetString("avatar"));
		}

		/// <summary>
		/// member1 asks for Goblin cards; the local user owns Goblins with 7 experience (2 go to the burn cost).
		/// </summary>
		ClanCardRequestData AskForGoblins(ClanData clan)
		{
			User.LocalUser.Cards["Goblin_cCard"] = new UserGameCard { CodeName = "Goblin_cCard", Experience = 7 };
			PersistentSingleton<BackendServices>.instance.UpdateLinkedCardsCollection();
			ClanCardRequestData request = new ClanCardRequestData { requesterUid = "member1", cardCodeName = "Goblin_cCard", requiredCards = 10, donations = new Dictionary<string, int>() };
			clan.cardRequests["member1"] = request;
			return request;
		}

		[Fact]
		public void CardsAreAskedForFromTheChatsClanTabAndGivenToAMembersRequestThere()
		{
			ClanData clan = JoinClan(ClanRoleType.Member, ClanRoleType.Member);
			ClanCardRequestData request = AskForGoblins(clan);
			request.requestStartDate = DateTime.UtcNow;
			request.requestFinishDate = DateTime.UtcNow.AddHours(8);
			GUIBuildInGameChat chat = Screens.Gui.inGameChat;
			chat.OnShowHideButtonClick();
			session.Frames();
			chat.OnClanButtonClick();
			session.Frames();
			Assert.True(chat.CanRequestDonate);

			// Ask: the album opens to choose the card.
			chat.OnDonateCardButtonClick();
			session.Wait(1f);
			Screens.Gui.cardList.GetComponentsInChildren<CollectionCard>().First(c => c.linkedCard.Card.codeName == "Goblin_cCard").CardOnClick();
			session.Frames();
			Assert.Equal("Goblin_cCard", session.Sent("DonateRequestCardsClan").Attributes.GetString("cardCodeName"));

			// Give: member1's request shows in the clan's chat with its Donate button.
			chat.GetComponentInChildren<GUIMessageContentDataHelpRequest>(true).OnDonateButtonClick();
			session.Frames();
			GSData sent = session.Sent("DonateCardsClan").Attributes;
			Assert.Equal("member1", sent.GetString("memberTargetId"));
			Assert.Equal(2, sent.GetInt("countToDonate"));
			Assert.Equal(2, clan.clanMembers[User.LocalUser.UserId].givenCards);
		}

		[Fact]
		public void TheDonationIsCappedByEveryLimit()
		{
			ClanData clan = JoinClan(ClanRoleType.Member, ClanRoleType.Member);
			ClanCardRequestData request = AskForGoblins(clan);
			Assert.Equal(2, clans.GetAmountOfCardsToDonateToUser("member1").CardsAmount);

			request.donations[User.LocalUser.UserId] = 1;
			Assert.Equal(1, clans.GetAmountOfCardsToDonateToUser("member1").CardsAmount);
			request.donations[User.LocalUser.UserId] = 2;
			Assert.Equal(DonateCardException.CanNotDonateMore, clans.GetAmountOfCardsToDonateToUser("member1").DonateCardException);

			request.donations.Clear();
			request.receivedCards = 9;
			Assert.Equal(1, clans.GetAmountOfCardsToDonateToUser("member1").CardsAmount);
			request.receivedCards = 10;
			Assert.Equal(DonateCardException.NoNeedToDonate, clans.GetAmountOfCardsToDonateToUser("member1").DonateCardException);

			request.receivedCards = 0;
			clan.clanMembers[User.LocalUser.UserId].givenCardsDaily = 20;
			Assert.Equal(DonateCardException.DailyLimitExceed, clans.GetAmountOfCardsToDonateToUser("member1").DonateCardException);

			clan.clanMembers[User.LocalUser.UserId].givenCardsDaily = 0;
			User.LocalUser.Cards["Goblin_cCard"].Experience = 2;
			Assert.Equal(DonateCardException.DoNotHaveEnoughExp, clans.GetAmountOfCardsToDonateToUser("member1").DonateCardException);
			Assert.Equal(DonateCardException.TargetUserDidNoRequest, clans.GetAmountOfCardsToDonateToUser(User.LocalUser.UserId).DonateCardException);
			Assert.Equal(0, clans.GetAmountOfCardsToDonateToUser(User.LocalUser.UserId).CardsAmount);
		}
	}
}
