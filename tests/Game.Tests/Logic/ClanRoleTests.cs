// The clan's role rules as ClanManager applies them before it asks the server for a role change or a kick.
using System;
using Core.Enums;
using GameSparks.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests.Logic
{
	[Collection("Unity stand-in")]
	public class ClanRoleTests : IDisposable
	{
		/// <summary>
		/// The same User object is signed in and given the clan below, so ClanManager reads the
		/// roles these tests write into its CurrentClan.
		/// </summary>
		readonly User me = new User { UserId = "me", Clan = "clan" };
		readonly ClanManager clans;

		public ClanRoleTests()
		{
			SignedIn.As(me);
			GSServerStandIn.Reset();
			me.CurrentClan = new ClanData { clanId = "clan", name = "Clan" };
			clans = new GameObject("clans").AddComponent<ClanManager>();
		}

		public void Dispose()
		{
			StandIn.Reset();
		}

		/// <summary>
		/// Entries are overwritten by id and never removed, so a later call that passes only myRole
		/// keeps the earlier "m", "e" and "c".
		/// </summary>
		void Members(ClanRoleType myRole, params (string id, ClanRoleType role)[] others)
		{
			me.CurrentClan.clanMembers["me"] = new ClanMemberData { role = myRole };
			foreach (var other in others)
			{
				me.CurrentClan.clanMembers[other.id] = new ClanMemberData { role = other.role };
			}
		}

		[Fact]
		public void PromotionsNeedTheTargetRolesRightAndDemotionsGoOnlyToMember()
		{
			// A CoLeader may promote a Member only as far as Elder, may demote an Elder to Member,
			// and may not change another CoLeader.
			Members(ClanRoleType.CoLeader, ("m", ClanRoleType.Member), ("e", ClanRoleType.Elder), ("c", ClanRoleType.CoLeader));
			Assert.True(clans.CanChangeClanRoleOfClanMember("m", ClanRoleType.Elder));
			Assert.False(clans.CanChangeClanRoleOfClanMember("m", ClanRoleType.CoLeader));
			Assert.True(clans.CanChangeClanRoleOfClanMember("e", ClanRoleType.Member));
			Assert.False(clans.CanChangeClanRoleOfClanMember("c", ClanRoleType.Member));

			// "c" and "e" are still present from the first call; only the local user becomes
			// Leader.
			Members(ClanRoleType.Leader);
			Assert.True(clans.CanChangeClanRoleOfClanMember("c", ClanRoleType.Member));
			Assert.False(clans.CanChangeClanRoleOfClanMember("c", ClanRoleType.Elder));
			// Keeping an Elder at Elder is refused as well.
			Assert.False(clans.CanChangeClanRoleOfClanMember("e", ClanRoleType.Elder));
			Assert.True(clans.IsLocalUserInClanAndCanPerformClanAction(ClanActionType.RemoveClan));
			Assert.False(clans.IsLocalUserInClanAndCanPerformClanAction(ClanActionType.LeaveClan));
		}

		[Fact]
		public void KicksBeyondTheRoleOrWithinAnEldersKickBanAreRefusedWithoutAsking()
		{
			Members(ClanRoleType.Elder, ("m", ClanRoleType.Member), ("c", ClanRoleType.CoLeader));
			int refused = 0;

			clans.KickUserFromClan("c", () => { }, () => refused++);
			// While this kick ban lasts, the Elder is refused even for a plain Member.
			me.CurrentClan.clanMembers["me"].userKickBanEndTime = TimeManager.CurrentTime.AddHours(1);
			clans.KickUserFromClan("m", () => { }, () => refused++);

			Assert.Equal(2, refused);
			Assert.Empty(GSServerStandIn.Requests);
			DateTime? banEnd;
			Assert.False(clans.CheckIfCanKickNowAsElder(out banEnd));
			me.CurrentClan.clanMembers["me"].userKickBanEndTime = TimeManager.CurrentTime.AddMinutes(-1);
			Assert.True(clans.CheckIfCanKickNowAsElder(out banEnd));
		}
	}
}
