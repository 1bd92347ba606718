using System;
using Core.Enums;

/// <summary>
/// A member of a clan as the server keeps it in ClanData.clanMembers (keyed by user id).
/// </summary>
[Serializable]
public class ClanMemberData
{
	public string name;
	public int level;
	public int trophies;
	public ClanRoleType role;

	/// <summary>
	/// Cards given to and received from clan mates, in all.
	/// </summary>
	public int givenCards;
	public int receivedCards;

	/// <summary>
	/// Cards given today; the arena sets how many may be given a day.
	/// </summary>
	public int givenCardsDaily;

	/// <summary>
	/// An elder may kick again only after this time; null when no wait is running.
	/// </summary>
	public DateTime? userKickBanEndTime;
}
