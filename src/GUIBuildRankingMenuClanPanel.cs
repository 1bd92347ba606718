/*
 * Shows one clan row of the ranking list and opens that clan's info menu on request. Prepare
 * stores the leaderboard entry, and UpdateView copies its name, avatar, trophies, rank and member
 * count into the labels. OnInfoClick asks the clan manager for the full clan by its id. On success
 * the main menu switches to the clan info view for that clan, and on failure a red floating
 * message appears.
 */
using UnityEngine;
using TMPro;
using UIPro;
using Foundation;

public class GUIBuildRankingMenuClanPanel : ProListElement
{
	public GUIClanAvatarController clanAvatar;
	public TextMeshProUGUI clanNameLabel;
	public TextMeshProUGUI clanTrophies;
	public TextMeshProUGUI position;
	public TextMeshProUGUI members;

	ClanLeaderboardData clanLeaderboardData;

	public void Prepare (ClanLeaderboardData clanLeaderboardData)
	{
		// UpdateView and OnInfoClick both read this entry, so Prepare must run before either of
		// them.
		this.clanLeaderboardData = clanLeaderboardData;
	}

	public override void UpdateView ()
	{
		base.UpdateView ();
		
		clanNameLabel.text = clanLeaderboardData.name;
		clanAvatar.SetAvatarValues (ClanData.AvatarStringToAvatarSettings (clanLeaderboardData.avatar));
		clanTrophies.text = clanLeaderboardData.clanTrophies.ToString ();
		position.text = clanLeaderboardData.rank.ToString ();
		// Shows the current and maximum member counts, e.g. 18 members of 50 gives "18/50".
		members.text = string.Format ("{0}/{1}", clanLeaderboardData.clanSize, clanLeaderboardData.clanMaxSize);
	}
	
	public void OnInfoClick ()
	{
		PersistentSingleton<ClanManager>.instance.GetClan (clanLeaderboardData.clanId, 
		                                                   OnGetClanSuccess, OnGetClanFailed, true);
	}
	
	void OnGetClanSuccess (ClanData clanData)
	{
		Singleton<GUIBuild>.instance.MainMenuController.GoToMenu (GUIBuildViewModelType.ClanMenu, 
		                                                          new GUIBuildClanMenu.ClanWindowModeParameters (
			Core.Enums.ClanMenuType.ClanInfo,
			new GUIBuildClanMenuClanInfoMenuDataModel (Singleton<GUIBuild>.instance.MainMenuController, clanData)), false);
	}
	
	void OnGetClanFailed ()
	{
		FloatingText.instance.Show (LocalizationService.Instance.Get ("CLAN_GET_CLAN_FAILED"), Color.red);
	}
}
