/*
 * Battle log screen view model. The first Show requests the replay list from the backend. Every
 * Show refreshes each log panel's displayed time, clears the local user's attacks-since-login
 * counter and sends an analytics checkpoint.
 */
using System.Collections.Generic;
using UIPro;

public partial class GUIBuildBattlelogMenu : GUIBuildViewModel
{
	private List<DBReplayData> replaysData = new List<DBReplayData>();
	public List<DBReplayData> ReplaysData {get{return this.replaysData;}}
	
	/// <summary>
	/// Every Show walks this list through UpdateLogsTimes.
	/// </summary>
	private ProList<GUIBuildBattleLogPanel> battleLogPanels = null;
	
	public ProListHelper battleLogPanelsPLH = null;
	
	private int newReplaysCount;
	
	private bool isNoAttacksInfoVisible;
	public bool IsNoAttacksInfoVisible
	{
		get {return this.isNoAttacksInfoVisible;}
		set
		{
			this.isNoAttacksInfoVisible = value;
			// Raises a binding notification on every set, even when the value is unchanged.
			NotifyProperty("IsNoAttacksInfoVisible", IsNoAttacksInfoVisible);
		}
	}
	
    private bool isInitialized;
    public bool IsInitialized {get{return this.isInitialized;}}
    public bool ReplaysInitialized {get; private set;}

	public override void Show()
	{
	    base.Show();
		// The request goes out only on the first Show. Later shows reuse whatever the handler has
		// stored.
		if(!this.isInitialized)
			this.Initialize();
	
	    this.UpdateLogsTimes();

	    //UI
	    User.LocalUser.AttacksSinceLastLogin = 0;

	    AnalyticsManager.SendCheckpoint(Core.Enums.AnalyticsCheckpointType.LookAtBattleLog);
	}
	
	public void Initialize()
	{
	    // Set back to false on each request. The success handler sets it again.
	    ReplaysInitialized = false;
	    PersistentSingleton<BackendServices>.instance.GetReplaysList(false, false, true, OnGetReplaysListHandler, () =>
	    {
	        UnityEngine.Debug.LogError("Failed to get replays list in GUIBuildBattleLogPanel", this);
	    });
	    // Set as soon as the request is sent, not when it succeeds. A failed request is only
	    // logged and is not retried by Show.
	    isInitialized = true;
	}
	
	private void UpdateLogsTimes()
	{
		foreach(var logPanel in this.battleLogPanels)
			logPanel.UpdateTime();
	}
}
