/*
 * Carries one member row's data, user id and zero-based list position. CompareTo orders rows by
 * trophies, highest first.
 */
using System;

public class GUIBuildClanMemberPanelDataModel : GUIDataModel, IComparable<GUIBuildClanMemberPanelDataModel>
{
	private ClanMemberData clanMemberData;
	private string userId;
	private int listIndex;

	public GUIBuildClanMemberPanelDataModel(ClanMemberData clanMemberData, string userId, int listIndex)
	{
		this.clanMemberData = clanMemberData;
		this.userId = userId;
		this.listIndex = listIndex;
	}

	public ClanMemberData ClanMemberData
	{
		get { return clanMemberData; }
	}

	public string UserId
	{
		get { return userId; }
	}

	public int ListIndex
	{
		get { return listIndex; }
	}

	/// <summary>
	/// A positive result places this row after the other. With this at 100 and the other at 250,
	/// 250 - 100 = 150, so this row follows.
	/// </summary>
	public int CompareTo(GUIBuildClanMemberPanelDataModel other)
	{
		return other.ClanMemberData.trophies - clanMemberData.trophies;
	}
}
