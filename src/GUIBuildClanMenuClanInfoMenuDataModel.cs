/*
 * Holds the clan data for the clan info menu, along with the source menu controller passed to the
 * base data model.
 */
using UnityEngine;

public class GUIBuildClanMenuClanInfoMenuDataModel : GUIBuildClanMenuDataModel
{
	private ClanData clanData;

	public GUIBuildClanMenuClanInfoMenuDataModel(MenuController source, ClanData clanData) : base(source)
	{
		this.clanData = clanData;
	}

	public ClanData ClanData
	{
		get { return clanData; }
	}
}
