// J32 friends and Facebook (the Facebook stand-in is not signed in), J33 a player's profile, J34 the rankings, on a
// logged-in game at the base.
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

		[Fact]
		public void ThePlayersTabAsksForTheTopRanksOnceEveryFiveMinutes()
		{
			GUIBuildRankingMenuPlayersTab tab = session.Add<GUIBuildRankingMenuPlayersTab>();
			tab.UpdateView();
			session.Frames();
			tab.UpdateView();

			GSData sent = Assert.Single(GSServerStandIn.Requests, r => r.EventKey == "GetTrophiesRanking").Attributes;
			Assert.Equal(1, sent.GetInt("rank"));
			Assert.Equal(25, sent.GetInt("entriesCount"));
			Assert.True(sent.GetBoolean("addUserRankingData").Value);

			session.Wait(301);
			tab.UpdateView();
			Assert.Equal(2, GSServerStandIn.Requests.Count(r => r.EventKey == "GetTrophiesRanking"));
		}
	}
}
