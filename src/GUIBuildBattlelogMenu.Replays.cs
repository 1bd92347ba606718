using System;
using System.Collections.Generic;
using UIPro;

/// <summary>
/// The battle log's list: one panel per battle the server lists, newest first, and the note shown
/// when there is none.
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
