/*
 * Loads the player trophy ranking and shows it as a list of player rows. The first UpdateView
 * always requests it, and later calls request it again once 300 seconds have passed since the last
 * request. The throbber waits until either callback clears isWaitingForResponse. CacheLeaderboard
 * then rebuilds the rows and refreshes each one.
 */
using UnityEngine;
using System.Collections.Generic;
using UIPro;

public class GUIBuildRankingMenuPlayersTab : RankingTabViewModel
{
	public ProList<GUIBuildRankingPanel> playersPanelsList;
	public ProListHelper playersListPH;

	GUIBuildClanMenu parent;
	float lastRefreshTime;
	int refreshRankingInterval = 300;
	bool isInit;
	bool isWaitingForResponse;

	public override void UpdateView ()
	{
		base.UpdateView ();

		if (!isInit) {
			RefreshRanking ();
			isInit = true;
		} else if (lastRefreshTime + refreshRankingInterval < Time.time) {
			RefreshRanking ();
		}
	}

	void RefreshRanking ()
	{
		isWaitingForResponse = true;
		LoadingThrobber.instance.WaitFor (() => !isWaitingForResponse);
		PersistentSingleton<BackendServices>.instance.GetTrophiesRanking (1, 25, true,
		                                                                 CacheLeaderboard, OnGetTrophiesRankingFailed);
		// The time is stamped when the request is sent, not when it succeeds. A failed request is
		// therefore not retried until the interval has passed.
		lastRefreshTime = Time.time;
	}

	void CacheLeaderboard (List<LeaderboardData> data)
	{
		isWaitingForResponse = false;

		// A null reply leaves the existing rows as they were.
		if (data == null) {
			return;
		}

		if (playersPanelsList != null) {
			playersPanelsList.Clear (true);
		} else {
			playersPanelsList = new ProList<GUIBuildRankingPanel> (playersListPH);
		}

		// If the local user's id appears more than once, the final entry of the list is dropped.
		// For example, 26 entries with the user at position 3 and again at the end keep 25.
		if (data.FindAll (obj => obj.userId == User.LocalUser.UserId).Count > 1) {
			data.RemoveAt (data.Count - 1);
		}

		for (int i = 0; i < data.Count; i++) {
			GUIBuildRankingPanel panel = playersPanelsList.AddNew (Vector3.zero, Quaternion.identity);
			panel.Prepare (data [i]);
		}

		for (int i = 0; i < playersPanelsList.Count; i++) {
			playersPanelsList [i].UpdateView ();
		}
	}

	void OnGetTrophiesRankingFailed ()
	{
		isWaitingForResponse = false;

		FloatingText.instance.ShowRequestFail ();
	}
}
