/*
 * Fetches the clan trophy ranking from the backend and fills a list of clan rows with it.
 * UpdateView starts a fetch when no fetch has succeeded yet, and again once 300 seconds have
 * passed since the last success. The loading throbber stays up until either callback clears
 * isWaitingForResponse. A successful reply rebuilds the rows and then refreshes each row's view.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UIPro;

public class GUIBuildRankingMenuClansTab : RankingTabViewModel
{
	public ProList<GUIBuildRankingMenuClanPanel> clansPanelsList;
	public ProListHelper clansListPH;

	GUIBuildClanMenu parent;
	float lastRefreshTime;
	int refreshRankingInterval = 300;
	bool isWaitingForResponse;

	public override void Init (GUIViewModel parent)
	{
		base.Init (parent);
	}

	public override void Prepare (GUIDataModel dataModel)
	{
		base.Prepare (dataModel);
	}

	public override void UpdateView ()
	{
		base.UpdateView ();

		// lastRefreshTime stays near zero until a first success, so a failed fetch is tried again
		// on the next UpdateView. After a success at 100 s, the next fetch starts once Time.time
		// passes 400 s.
		if (Math.Abs (lastRefreshTime) < 0.1 || lastRefreshTime + refreshRankingInterval < Time.time) {
			GetClansRanking ();
		}
	}

	void GetClansRanking ()
	{
		isWaitingForResponse = true;
		LoadingThrobber.instance.WaitFor (() => !isWaitingForResponse);

		// Asks for 25 entries. The first argument is 0 here, while the players tab passes 1.
		PersistentSingleton<BackendServices>.instance.GetClanTrophiesRanking (0, 25, false, 
		                                                                      OnGetClanRankingSuccess, OnGetclanRankingFail);
	}

	void InitClansList (List<ClanLeaderboardData> leaderboardData)
	{
		if (clansPanelsList != null) {
			// An existing list is reused by clearing its rows. The list is built from the helper
			// only the first time.
			clansPanelsList.Clear (true);
		} else {
			clansPanelsList = new ProList<GUIBuildRankingMenuClanPanel> (clansListPH);
		}

		for (int i = 0; i < leaderboardData.Count; i++) {
			GUIBuildRankingMenuClanPanel panel = clansPanelsList.AddNew (Vector3.zero, Quaternion.identity);
			panel.Prepare (leaderboardData [i]);
		}
	}

	void OnGetClanRankingSuccess (List<ClanLeaderboardData> leaderboardData)
	{
		isWaitingForResponse = false;

		lastRefreshTime = Time.time;

		InitClansList (leaderboardData);
		// The rows must be prepared by InitClansList before UpdateClansView reads their entries.
		UpdateClansView ();
	}

	void OnGetclanRankingFail ()
	{
		isWaitingForResponse = false;

		FloatingText.instance.ShowRequestFail ();
	}

	void UpdateClansView ()
	{
		for (int i = 0; i < clansPanelsList.Count; i++) {
			clansPanelsList [i].UpdateView ();
		}
	}
}
