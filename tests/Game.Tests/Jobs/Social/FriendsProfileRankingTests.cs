// Friends and Facebook, a player's profile, the rankings, from the base's buttons on a logged-in game.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GameSparks.Core;
using Xunit;

namespace Game.Tests.Jobs.Social
{
	[Collection("Unity stand-in")]
	public class FriendsProfileRankingTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Dispose();
		}

		/// <summary>
		/// Clicks the main menu's friends button, then lets one second of session time pass before
		/// reading the menu, so that the work the click starts (the GetFriends request the first
		/// test checks) has run before the caller looks at the panels.
		/// </summary>
		GUIBuildFriendsMenu OpenFriends()
		{
			Screens.Gui.MainMenu.OnFriendsButtonClick();
			session.Wait(1f);
			return Screens.Gui.FriendsMenu;
		}

		/// <summary>
		/// Passing true includes inactive children, so panels that are hidden still count in the
		/// names and lookups below.
		/// </summary>
		static GUIFriendDataPanel[] Panels(GUIBuildFriendsMenu menu)
		{
			return menu.GetComponentsInChildren<GUIFriendDataPanel>(true);
		}

		[Fact]
		public void TheFriendsMenuListsTheFriendsAndTheRewardOfAnInvitedOneIsClaimed()
		{
			GUIBuildFriendsMenu menu = OpenFriends();
			Assert.NotNull(session.Sent("GetFriends"));
			// The order is checked as well as the names: Bob, then Ann, then Carol.
			Assert.Equal(new[] { "Bob", "Ann", "Carol" }, Panels(menu).Select(p => p.UserData.NickName).ToArray());

			// Ann came by the player's invite: her panel shows the reward's claim, the gems of the referral reward's chest.
			GUIFriendDataPanel ann = Panels(menu).Single(p => p.UserData.NickName == "Ann");
			// One achieved reward before the claim. The assertion after the claim expects zero,
			// which shows the claim used up exactly this reward.
			Assert.Equal(1, FriendsManager.instance.AchievedRewardsCount);
			Core.InitData.InitDataManager data = Core.InitData.InitDataManager.instance;
			// The expected gain is the gemsMax of the chest whose id is the game settings'
			// referralLevelRewardId. The balance is read before the click so the exact sum can be
			// checked.
			int reward = data.ChestsDict[data.GameSettings.referralLevelRewardId].gemsMax;
			int gems = User.LocalUser.Gems;
			ann.OnClaimButtonClick();
			session.Frames();
			// The claim must send InviteRewardCollect carrying the same inviteId that the second
			// claim below passes directly.
			Assert.Equal("5e00000000000000000b0b02", session.Sent("InviteRewardCollect").Attributes.GetString("inviteId"));
			Assert.Equal(gems + reward, User.LocalUser.Gems);
			Assert.Equal(0, FriendsManager.instance.AchievedRewardsCount);

			// Collected once: a second claim is refused.
			FriendsManager.instance.GSClaimInviteReward("5e00000000000000000b0b02", () => { });
			session.Frames();
			// The balance is still gems + reward, so the direct second call adds nothing.
			Assert.Equal(gems + reward, User.LocalUser.Gems);
		}

		[Fact]
		public void ConnectLinksTheSignedInFacebookUserAddsHisFriendsOnceAndInvitesTheChosenOnes()
		{
			// Sets up Facebook user 10001 with token-1. The finally block resets Facebook even
			// when an assertion fails, because WithoutAFacebookUserConnectSendsNothing expects no
			// signed-in user.
			LogInWithAFriendAndAnInvitableFriend();
			try
			{
				GUIBuildFriendsMenu menu = OpenFriends();
				menu.OnConnectButtonClick();
				// Several frames give the connect chain time to send FacebookConnect,
				// AddFacebookIdToUser and AddFacebookFriends before anything is checked.
				session.Frames(4);

				Assert.Equal("token-1", session.Sent("FacebookConnect").Attributes.GetString("accessToken"));
				Assert.NotNull(session.Sent("AddFacebookIdToUser"));
				Assert.Equal("10001", User.LocalUser.FacebookId);
				Assert.True(FriendsManager.instance.FBLoggedIn);
				Assert.True(menu.FacebookConnectionStatus);
				// Carol, a friend on Facebook, already is one in the game.
				Assert.Empty(session.Sent("AddFacebookFriends").Attributes.GetGSData("facebookIds").GetStringList("json"));
				// The playing friends are read right after connecting and again one second later.
				// Seeing the same three names both times shows Carol was not added a second time.
				Assert.Equal(new[] { "Bob", "Ann", "Carol" }, FriendsManager.instance.PlayingFriends.Select(f => f.NickName).ToArray());
				session.Wait(1f);
				Assert.Equal(new[] { "Bob", "Ann", "Carol" }, FriendsManager.instance.PlayingFriends.Select(f => f.NickName).ToArray());

				// Opens the invitable list, whose only entry is Dave (10004), and invites it. The
				// request's JSON must then hold his quoted id.
				menu.OnInviteFriendsButtonClick();
				menu.OnInviteButtonClick();
				session.Frames();
				Assert.Contains("\"10004\"", session.Sent("InviteFacebookFriends").Attributes.JSON);
			}
			finally
			{
				FB.StandInReset();
			}
		}

		[Fact]
		public void AnInviteTheServerKeepsFailingIsResentOnceAMinute()
		{
			LogInWithAFriendAndAnInvitableFriend();
			// Every InviteFacebookFriends request now gets an error answer, so the invite never
			// succeeds and keeps being resent.
			GSServerStandIn.SetAnswer("InviteFacebookFriends", "{\"error\":{\"error\":\"unavailable\"}}");
			try
			{
				GUIBuildFriendsMenu menu = OpenFriends();
				menu.OnConnectButtonClick();
				session.Frames(4);
				menu.OnInviteFriendsButtonClick();
				menu.OnInviteButtonClick();

				// Sent, resent at once, then by the retry loop every minute: one resend between 1.5 and 2.5 minutes.
				session.Wait(90f);
				// Counting from 90 s leaves out the first send and its immediate resend. The
				// following 60 s window must then hold exactly one more request: a loop that
				// retries faster or not at all fails the assertion.
				int sent = GSServerStandIn.Requests.Count(r => r.EventKey == "InviteFacebookFriends");
				session.Wait(60f);
				Assert.Equal(sent + 1, GSServerStandIn.Requests.Count(r => r.EventKey == "InviteFacebookFriends"));
			}
			finally
			{
				FB.StandInReset();
			}
		}

		[Fact]
		public void WithoutAFacebookUserConnectSendsNothing()
		{
			// LogInWithAFriendAndAnInvitableFriend is not called here, so Facebook has no
			// signed-in user. Connect must send nothing and leave both flags false.
			GUIBuildFriendsMenu menu = OpenFriends();
			menu.OnConnectButtonClick();
			session.Frames();
			Assert.Null(session.Sent("FacebookConnect"));
			Assert.False(FriendsManager.instance.FBLoggedIn);
			Assert.False(menu.FacebookConnectionStatus);
		}

		[Fact]
		public void InvitesCountThePendingOnesAndTheRewardsLeavingLevelRewardsOut()
		{
			FriendsManager friends = FriendsManager.instance;
			// Three invites: u2 rewarded with gems, u3 rewarded with levelReward5, and u4 only
			// sent. Pending is 1 (u4). Achieved rewards is 1 (u2), because the level reward of u3
			// is not counted.
			GSServerStandIn.SetAnswer("GetInvites", "{\"scriptData\":{\"invites\":[{\"recommended\":\"u2\",\"state\":\"Invitation_RewardAchived\",\"reward\":\"gems\"},"
				+ "{\"recommended\":\"u3\",\"state\":\"Invitation_RewardAchived\",\"reward\":\"levelReward5\"},{\"recommended\":\"u4\",\"state\":\"Invitation_Sent\"}]}}");
			friends.GSGetInvites();
			session.Frames();
			Assert.Equal(1, friends.PendingInvitesCount);
			Assert.Equal(1, friends.AchievedRewardsCount);
		}

		[Fact]
		public void AProfileShowsThePlayerAskedForAndIsAskedForOnceWhileFreshAndTheLocalUsersNever()
		{
			const string Ann = "5e00000000000000000b0b02";
			UserProfile profile = null;

			UserProfileManager.instance.GetUserProfile(Ann, p => profile = p);
			session.Frames();
			// The second request for Ann comes after a frame, when her profile has already
			// arrived. The request for the local user comes last; its callback would set profile
			// to null.
			UserProfileManager.instance.GetUserProfile(Ann, p => profile = p);
			UserProfileManager.instance.GetUserProfile(User.LocalUser.UserId, p => profile = null);

			// Assert.Single requires exactly one GetProjectionOfUserData across all three calls.
			// Neither the repeated request for Ann nor the one for the local user may send
			// anything.
			GSData sent = Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "GetProjectionOfUserData").Attributes;
			Assert.Equal(Ann, sent.GetString("userId"));
			Assert.Contains("Name", sent.GetStringList("fields"));
			Assert.Equal(Ann, profile.User.UserId);
			Assert.Equal("Ann", profile.User.Name);
			Assert.Equal(120, profile.User.Trophies);
			Assert.Equal("Ravens", profile.User.ClanName);
			Assert.Equal(Core.Enums.ClanRoleType.Leader, profile.ClanMemberData.role);
		}

		/// <summary>
		/// Like OpenFriends, it waits one second after the click. It then looks the ranking menu up
		/// among all children of the main menu controller, inactive ones included.
		/// </summary>
		GUIBuildRankingMenu OpenRanking()
		{
			Screens.Gui.MainMenu.RankingButtonOnClick();
			session.Wait(1f);
			return Screens.Gui.MainMenuController.GetComponentInChildren<GUIBuildRankingMenu>(true);
		}

		[Fact]
		public void TheRankingButtonShowsThePlayersRankingAndTheClansTabTheClansRanking()
		{
			GUIBuildRankingMenu ranking = OpenRanking();

			GSData sent = session.Sent("GetTrophiesRanking").Attributes;
			// The players ranking is asked for from rank 1 with 25 entries.
			Assert.Equal(1, sent.GetInt("rank"));
			Assert.Equal(25, sent.GetInt("entriesCount"));
			// Passing false keeps only active panels: Bob, then the local user.
			Assert.Equal(new[] { "Bob", User.LocalUser.Name }, ranking.GetComponentsInChildren<GUIBuildRankingPanel>(false).Select(p => p.userNameLabel.text).ToArray());

			ranking.OnClansButtonClick();
			session.Frames();
			Assert.NotNull(session.Sent("GetClanTrophiesRanking"));
			// Switching to clans hides the players tab and fills the clan panels with Ravens, then
			// Wolves.
			Assert.False(ranking.GetComponentInChildren<GUIBuildRankingMenuPlayersTab>(true).IsVisible);
			Assert.Equal(new[] { "Ravens", "Wolves" }, ranking.GetComponentsInChildren<GUIBuildRankingMenuClanPanel>(false).Select(p => p.clanNameLabel.text).ToArray());

			// The league tab is checked with no frame run, so the switch between tabs has to
			// happen within the click itself.
			ranking.OnLeagueButtonClick();
			Assert.True(ranking.GetComponentInChildren<GUIBuildRankingMenuLeagueTab>(true).IsVisible);
			Assert.False(ranking.GetComponentInChildren<GUIBuildRankingMenuClansTab>(true).IsVisible);
		}

		[Fact]
		public void APlayersProfileOpensFromHisRankingEntry()
		{
			// The first active panel is Bob's, as the ranking test above shows.
			GUIBuildRankingPanel bob = OpenRanking().GetComponentsInChildren<GUIBuildRankingPanel>(false).First();

			// The tap opens the context panel with Profile and Invite to Clan. Pressing Profile
			// asks the server for Bob's data and switches the main menu to the clan menu's profile
			// view.
			bob.OnPlayerClick(Screens.Tap());
			Assert.Equal(new[] { "Profile", "Invite to Clan" }, Screens.ContextButtons());
			Screens.PressContextButton("Profile");
			session.Frames();

			Assert.Equal("5e00000000000000000b0b01", session.Sent("GetProjectionOfUserData").Attributes.GetString("userId"));
			Assert.Equal((int)GUIBuildViewModelType.ClanMenu, Screens.Gui.MainMenuController.CurrentType);
			GUIBuildClanMenuPlayerProfileMenu profile = Screens.Clan<GUIBuildClanMenuPlayerProfileMenu>();
			Assert.True(profile.IsVisible);
			Assert.Equal("Bob", profile.PlayerNameText);
			Assert.True(profile.IsPlayerInClan);
		}

		[Fact]
		public void ThePlayersTabAsksForTheTopRanksOnceEveryFiveMinutes()
		{
			// Opening the ranking already sent one GetTrophiesRanking. Clicking the players tab at
			// once must not send another.
			GUIBuildRankingMenu ranking = OpenRanking();
			ranking.OnPlayersButtonClick();
			Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "GetTrophiesRanking");

			// 301 s is just past five minutes (300 s), so the next click asks again: two requests
			// in all.
			session.Wait(301);
			ranking.OnPlayersButtonClick();
			Assert.Equal(2, GSServerStandIn.Requests.Count(r => r.EventKey == "GetTrophiesRanking"));
		}

		/// <summary>
		/// The Facebook user 10001 signed in, with the friend Carol (10003) and the invitable friend Dave (10004).
		/// </summary>
		static void LogInWithAFriendAndAnInvitableFriend()
		{
			// Each graph answer is keyed by its query path. Carol (10003) appears in the friends
			// list with her id only, and her name comes from her own lookup. Dave (10004) appears
			// only among the invitable friends.
			FB.StandInLogIn("10001", "token-1");
			FB.StandInGraphAnswers["me/friends?fields=id"] = Graph(Person("10003"));
			FB.StandInGraphAnswers["me/invitable_friends?fields=id,first_name,middle_name,last_name,picture"] = Graph(Person("10004", "Dave"));
			FB.StandInGraphAnswers["10003?fields=first_name,middle_name,last_name,picture,gender,location"] = Person("10003", "Carol");
		}

		/// <summary>
		/// A person as the graph API gives one.
		/// </summary>
		static Dictionary<string, object> Person(string id, string firstName = null)
		{
			Dictionary<string, object> person = new Dictionary<string, object> { { "id", id } };
			// The first_name key is only added when a name is given, which matches the id-only
			// friends entry.
			if (firstName != null) person["first_name"] = firstName;
			return person;
		}

		static Dictionary<string, object> Graph(params Dictionary<string, object>[] people)
		{
			// The people are wrapped in a list under "data", cast to object because the answer
			// holds a list of objects.
			return new Dictionary<string, object> { { "data", people.Cast<object>().ToList() } };
		}
	}
}
