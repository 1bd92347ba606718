using System;
using System.Collections.Generic;
using System.Linq;
using UIPro;

/// <summary>
/// The battle log's list: one panel per battle the server lists, newest first, and the note shown
/// when there is none. The list comes when the base is entered (GUIBuild.PreinitializeReplays), so
/// the defences that ended after the user's last activity known at login are the attacks since
/// the last login that the battle log's buttons count.
/// </summary>
public partial class GUIBuildBattlelogMenu
{
	protected override void Awake()
	{
		base.Awake();
		battleLogPanels = new ProList<GUIBuildBattleLogPanel>(battleLogPanelsPLH);
	}

	private void OnGetReplaysListHandler(List<DBReplayData> replays)
	{
		replaysData = replays ?? new List<DBReplayData>();
		replaysData.Sort((a, b) => Nullable.Compare(b.GetEndDate(), a.GetEndDate()));
		newReplaysCount = replaysData.Count(replay => replay.defenderId == User.LocalUser.UserId && replay.GetEndDate() > User.LocalUser.GetLastActiveDate());
		User.LocalUser.AttacksSinceLastLogin = newReplaysCount;

		battleLogPanels.RecycleAll();
		foreach (DBReplayData replay in replaysData)
		{
			GUIBuildBattleLogPanel panel = battleLogPanels.AddNew();
			panel.Init(this);
			panel.Initialize(replay);
			panel.UpdateView();
		}

		IsNoAttacksInfoVisible = replaysData.Count == 0;
		ReplaysInitialized = true;
	}
}
