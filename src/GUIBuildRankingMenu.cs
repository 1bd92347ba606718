/*
 * Ranking menu view model that keeps the selected tab across visits: Hide writes the current tab
 * into RankingWindowModeParameters and Show reads it back. Show selects the tab only after the
 * clan manager reports local clan initialization succeeded. The button handlers keep currentTab in
 * step with the tab index they select, and Show turns the enum value back into that index.
 */
using Core;
using Core.Enums;
using Foundation.Databinding;

public class GUIBuildRankingMenu : GUIBuildViewModel
{
    public StatesGroupProButton tabsGroup;
    public TabsController tabsController;

    private bool isBackButtonVisible;
    public bool IsBackButtonVisible
    {
        get { return isBackButtonVisible; }
        set
        {
            // Skips the binding notification when the value is unchanged.
            if (value == isBackButtonVisible) { return; }
            isBackButtonVisible = value;
            NotifyProperty("IsBackButtonVisible", IsBackButtonVisible);
        }
    }
    public override void Show()
    {
        Singleton<GUIBuild>.instance.MainMenu.OnCloseChestsButtonClick();
        base.Show();

        // The back button appears only when this menu is not the parent controller's first window.
        IsBackButtonVisible = !ParentController.IsAtFirstWindow;
        AnalyticsManager.SendScreen(AnalyticsScreen.Ranking, AnalyticsSource.Base);
        int currentTabIdx = 0;
        // With no parameters, or parameters that do not ask for a restore, Show falls back to tab
        // index 0.
        if (windowModeParameters != null && windowModeParameters is RankingWindowModeParameters)
        {
            var param = windowModeParameters as RankingWindowModeParameters;
            if (param.restorePreviousTab)
            {
                // The index is the enum's integer value, matching the handlers below: Players 0,
                // League 1, Clans 2.
                currentTabIdx = (int)param.tabType;
                currentTab = param.tabType;
            }
        }

        // Tab selection waits for this callback; on failure a generic error is shown and no tab is
        // selected.
        PersistentSingleton<ClanManager>.instance.CheckLocalUserClanInitialization(OnSuccess, OnFail, false);

        void OnSuccess()
        {
            // The local function captures currentTabIdx as set above.
            tabsController.SelectTab(currentTabIdx);
            AnalyticsManager.SendCheckpoint(AnalyticsCheckpointType.ViewRanking);
        }

        void OnFail()
        {
            GUICommon.OnRequestGenericFail("CLAN_INITIALIZATION");
        }
    }

    public override void Hide()
    {
        base.Hide();
        // Existing parameters of another type are left untouched, so no tab is stored for them.
        if (windowModeParameters != null)
        {
            if (windowModeParameters is RankingWindowModeParameters)
            {
                var param = windowModeParameters as RankingWindowModeParameters;
                param.tabType = currentTab;
                param.restorePreviousTab = true;
            }
        }
        else
        {
            // Without parameters, new ones are created with restore already turned on, so the next
            // Show reopens this tab.
            windowModeParameters = new RankingWindowModeParameters(currentTab, true);
        }
    }

    /// <summary>
    /// Defaults to the enum's zero value until a tab button is clicked or a tab is restored
    /// through Show.
    /// </summary>
    private Core.Enums.RankingMenuTabType currentTab;

    public void OnPlayersButtonClick()
    {
        tabsController.SelectTab(0);
        currentTab = RankingMenuTabType.Players;
    }
    public void OnLeagueButtonClick()
    {
        tabsController.SelectTab(1);
        currentTab = RankingMenuTabType.League;
    }
    public void OnClansButtonClick()
    {
        tabsController.SelectTab(2);
        currentTab = RankingMenuTabType.Clans;
    }

    public class RankingWindowModeParameters : WindowModeParameters
    {
        public bool restorePreviousTab;
        public RankingMenuTabType tabType;

        public RankingWindowModeParameters(RankingMenuTabType tabType, bool restorePreviousTab = false)
        {
            this.tabType = tabType;
            this.restorePreviousTab = restorePreviousTab;
        }
    }
}
