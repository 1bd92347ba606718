// J32 friends and Facebook, J33 a player's profile, J34 the rankings, from the base's buttons on a logged-in game.
using System;
using System.Linq;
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

		[Fact]
		public void FacebookLoginFailsWithoutLinkingAndFriendsInvitesAndRewardsComeFromTheServer()
		{
			FriendsManager friends = FriendsManager.instance;
			bool? loggedIn = null;
			friends.FBLogIn(ok => loggedIn = ok);
			session.Frames();
			Assert.False(loggedIn);
			Assert.False(friends.FBLoggedIn);
			Assert.Null(session.Sent("FacebookConnect"));

			GSServerStandIn.SetAnswer("GetInvites", "{\"scriptData\":{\"invites\":[{\"recommended\":\"u2\",\"state\":\"Invitation_RewardAchived\",\"reward\":\"gems\"},"
				+ "{\"recommended\":\"u3\",\"state\":\"Invitation_RewardAchived\",\"reward\":\"levelReward5\"},{\"recommended\":\"u4\",\"state\":\"Invitation_Sent\"}]}}");
			GSServerStandIn.SetAnswer("GetFriends", "{\"scriptData\":{\"users\":[{\"UserId\":\"u2\",\"Name\":\"Bob\",\"Level\":3,\"Trophies\":40}]}}");
			friends.GSGetInvites();
			friends.GSGetFriendsList();
			session.Frames();
			Assert.Equal(1, friends.PendingInvitesCount);
			Assert.Equal(1, friends.AchievedRewardsCount);
			Assert.Equal("Bob", friends.PlayingFriends.Single().NickName);

			bool claimed = false;
			friends.GSClaimInviteReward("u2", () => claimed = true);
			session.Frames();
			Assert.True(claimed);
			Assert.Equal("u2", session.Sent("InviteRewardCollect").Attributes.GetString("inviteId"));
			Assert.Equal(0, friends.AchievedRewardsCount);
		}

		[Fact]
		public void AProfileIsAskedForOnceWhileFreshAndTheLocalUsersNever()
		{
			GSServerStandIn.SetAnswer("GetProjectionOfUserData", "{\"scriptData\":{\"user\":{\"Name\":\"Bob\",\"Trophies\":120},\"clanMember\":{\"role\":\"Elder\"}}}");
			UserProfile profile = null;

			UserProfileManager.instance.GetUserProfile("u2", p => profile = p);
			session.Frames();
			UserProfileManager.instance.GetUserProfile("u2", p => profile = p);
			UserProfileManager.instance.GetUserProfile(User.LocalUser.UserId, p => profile = null);

			GSData sent = Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "GetProjectionOfUserData").Attributes;
			Assert.Equal("u2", sent.GetString("userId"));
			Assert.Contains("Name", sent.GetStringList("fields"));
			Assert.Equal("u2", profile.User.UserId);
			Assert.Equal("Bob", profile.User.Name);
			Assert.Equal(120, profile.User.Trophies);
			Assert.Equal(Core.Enums.ClanRoleType.Elder, profile.ClanMemberData.role);
		}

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
			Assert.Equal(1, sent.GetInt("rank"));
			Assert.Equal(25, sent.GetInt("entriesCount"));
			Assert.Equal(new[] { "Bob", User.LocalUser.Name }, ranking.GetComponentsInChildren<GUIBuildRankingPanel>(false).Select(p => p.userNameLabel.text).ToArray());

			ranking.OnClansButtonClick();
			session.Frames();
			Assert.NotNull(session.Sent("GetClanTrophiesRanking"));
			Assert.False(ranking.GetComponentInChildren<GUIBuildRankingMenuPlayersTab>(true).IsVisible);
			Assert.Equal(new[] { "Ravens", "Wolves" }, ranking.GetComponentsInChildren<GUIBuildRankingMenuClanPanel>(false).Select(p => p.clanNameLabel.text).ToArray());

			ranking.OnLeagueButtonClick();
			Assert.True(ranking.GetComponentInChildren<GUIBuildRankingMenuLeagueTab>(true).IsVisible);
			Assert.False(ranking.GetComponentInChildren<GUIBuildRankingMenuClansTab>(true).IsVisible);
		}

		[Fact]
		public void APlayersProfileOpensFromHisRankingEntry()
		{
			GUIBuildRankingPanel bob = OpenRanking().GetComponentsInChildren<GUIBuildRankingPanel>(false).First();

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
			GUIBuildRankingMenu ranking = OpenRanking();
			ranking.OnPlayersButtonClick();
			Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "GetTrophiesRanking");

			session.Wait(301);
			ranking.OnPlayersButtonClick();
			Assert.Equal(2, GSServerStandIn.Requests.Count(r => r.EventKey == "GetTrophiesRanking"));
		}
	}
}
