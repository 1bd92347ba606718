/*
 * Pairs one clan member's data with its user id so the pair can be sorted by trophies, highest
 * first.
 */
using System;

public class ClanMemberDataWithUserID : IComparable<ClanMemberDataWithUserID>
{
	private ClanMemberData clanMemberData;
	private string userId;

	public ClanMemberDataWithUserID(ClanMemberData clanMemberData, string userId)
	{
		this.clanMemberData = clanMemberData;
		this.userId = userId;
	}

	public ClanMemberData ClanMemberData
	{
		get { return clanMemberData; }
	}

	public string UserId
	{
		get { return userId; }
	}

	/// <summary>
	/// Subtracting this member's trophies from the other's sorts in descending order. With this at
	/// 500 and the other at 300, 300 - 500 = -200, so this member comes first.
	/// </summary>
	public int CompareTo(ClanMemberDataWithUserID other)
	{
		return other.ClanMemberData.trophies - clanMemberData.trophies;
	}
}
