/*
 * Presents the achievement list. One panel per achievement definition is created at Awake, and
 * UpdateView fills each with its downloaded user data and sums tiers for the summary text. If user
 * achievements are not downloaded yet, a loading throbber shows and a per-frame poll reruns
 * UpdateView once they are. isRequestPending is the throbber's stop condition for both that poll
 * and reward claims. Show and Hide recount unclaimed rewards for the indicator.
 */
using System;
using System.Collections;
using Core.InitData;
using Foundation;
using UIPro;
using UnityEngine;

public class GUIBuildAchievementMenu : GUIBuildViewModel, IInactiveButtonClickHandler
{
    private const string CLAIM_REWARD_FAIL_KEY = "FT_ACHIEVEMENT_REWARD_CLAIM_FAILED";
    private const string CLAIM_REWARD_ALL_CLAIMED_KEY = "FT_ACHIEVEMENT_REWARD_CLAIMED";
    private const string CLAIM_REWARD_PROGRESS_TO_LOW = "FT_ACHIEVEMENT_REWARD_PROGRESS_TO_LOW";
    private const string SUMMARY_KEY = "GUI_ACHIEVEMENTS_SUMMARY";

    [SerializeField]
    private ProListHelper listHelper;
    private ProList<GUIBuildAchievementPanel> achievementsList;
    private Coroutine updateCoroutine;
    private int unlockedTiersCount;
    private int allTiersCount;
    /// <summary>
    /// Set by ForceRefresh and consumed by the next UpdateView.
    /// </summary>
    private bool needsRefresh = false;
    private bool isRequestPending;
    public static Action onWindowOpen;

    #region ViewModel properties

    private string summary;

    public string Summary
    {
        get { return summary; }
        set
        {
            summary = value;
            NotifyProperty("Summary", Summary);
        }
    }

    private bool isBackButtonVisible;

    public bool IsBackButtonVisible
    {
        get { return isBackButtonVisible; }
        set
        {
            isBackButtonVisible = value;
            NotifyProperty("IsBackButtonVisible", IsBackButtonVisible);
        }
    }

    #endregion

    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    public void Init()
    {
        // Panels are added in the order of Achievements; UpdateView pairs them with definitions by
        // index.
        achievementsList = new ProList<GUIBuildAchievementPanel>(listHelper);
        foreach (AchievementInitData achiInitData in PersistentSingleton<InitDataManager>.instance.Achievements)
        {
            var panel = achievementsList.AddNew();
            panel.Init(this);
        }
    }

    public override void UpdateView()
    {
        // RefreshAchiData clears the flag before calling back into UpdateView, so this branch runs
        // once per request.
        if (needsRefresh)
        {
            RefreshAchiData();
            return;
        }

        base.UpdateView();

        // Tiers are recounted on each pass. Example: two panels at tier 2 of 5 and tier 1 of 3
        // give the summary values 3 and 8; without downloaded data both stay 0.
        unlockedTiersCount = 0;
        allTiersCount = 0;

        if (PersistentSingleton<AchievementManager>.instance != null &&
            PersistentSingleton<AchievementManager>.instance.DownloadedUserAchievements)
        {
            // If the panel count differs from the number of definitions, no panel is filled and
            // the summary shows zeros.
            if (achievementsList.Count == PersistentSingleton<InitDataManager>.instance.Achievements.Count)
            {
                int i = 0;
                foreach (AchievementInitData achiInitData in PersistentSingleton<InitDataManager>.instance.Achievements)
                {
                    var panel = achievementsList[i];
                    AchievementUserData achiUserData = null;
                    // An achievement without user data gets a model built with null user data.
                    PersistentSingleton<AchievementManager>.instance.UserAchievements.TryGetValue(
                        achiInitData.achievementId, out achiUserData);

                    panel.Prepare(new GUIBuildAchievementPanelDataModel(achiInitData, achiUserData));
                    unlockedTiersCount += panel.AchiDataModel.AchiTier;
                    allTiersCount += panel.AchiDataModel.TiersAmount;
                    panel.UpdateView();

                    i++;
                }
            }
        }
        else if (updateCoroutine == null)
        {
            // Only one poll runs at a time; a pending poll is not restarted.
            isRequestPending = true;
            LoadingThrobber.instance.WaitFor(() => !isRequestPending, null, true);
            updateCoroutine = StartCoroutine(DelayedUpdate());
        }

        string summaryText = LocalizationService.Instance.Get(SUMMARY_KEY);
        Summary = string.Format(summaryText, unlockedTiersCount, allTiersCount);
        IsBackButtonVisible = !ParentController.IsAtFirstWindow;
    }

    public void ClaimAchievementReward(GUIBuildAchievementPanel panel)
    {
        // Success clears the pending flag and rebuilds only the claimed panel; failure clears the
        // flag and shows red floating text.
        isRequestPending = true;
        LoadingThrobber.instance.WaitFor(() => !isRequestPending, null, true);
        PersistentSingleton<AchievementManager>.instance.ClaimAchievementReward(panel.AchiDataModel.AchiID,
            panel.AchiDataModel.CurrentTrackedTierNo, () =>
            {
                OnClaimRewardSuccess();
                RefreshAchievementPanel(panel);
            }, OnClaimRewardFail);
    }

    public void ForceRefresh(bool doRefresh = true)
    {
        needsRefresh = doRefresh;
    }

    public override void Show()
    {
        base.Show();
        // Show moves unclaimed panels to the top; Hide only refreshes the indicator count.
        CheckAchievementsState(true);
        if (onWindowOpen != null)
        {
            onWindowOpen();
        }
    }

    public override void Hide()
    {
        base.Hide();
        CheckAchievementsState(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Deactivation stops the poll, so the next UpdateView starts a new one.
        if (updateCoroutine != null)
        {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
            isRequestPending = false;
        }
    }

    public void CheckAchievementsState(bool putUnclaimedOnTop)
    {
        // counter is both the next top slot and the unclaimed total, so unclaimed panels keep
        // their relative order. Example: unclaimed panels at siblings 3 and 5 move to 0 and 1, and
        // the indicator shows 2.
        var counter = 0;
        foreach (var achievementData in achievementsList)
        {
            if (achievementData.AchiDataModel.HasUnlcaimedRewards)
            {
                if (putUnclaimedOnTop)
                {
                    achievementData.transform.SetSiblingIndex(counter);
                }
                ++counter;
            }
        }
        Singleton<GUIBuild>.instance.achiPlateController.SetIndicatorValue(counter);
    }

    private void RefreshAchiData()
    {
        // Achievement checks run before the view is rebuilt from the updated user data.
        PersistentSingleton<AchievementManager>.instance.CheckAchievements();
        needsRefresh = false;
        UpdateView();
    }

    private void RefreshAchievementPanel(GUIBuildAchievementPanel panel)
    {
        AchievementInitData achiInitData = panel.AchiDataModel.achiInitData;
        AchievementUserData achiUserData;
        PersistentSingleton<AchievementManager>.instance.UserAchievements.TryGetValue(achiInitData.achievementId,
            out achiUserData);
        panel.Prepare(new GUIBuildAchievementPanelDataModel(achiInitData, achiUserData));
        panel.UpdateView();
    }

    private void OnClaimRewardSuccess()
    {
        isRequestPending = false;
    }

    private void OnClaimRewardFail()
    {
        isRequestPending = false;
        var failMessage = LocalizationService.Instance.Get(CLAIM_REWARD_FAIL_KEY);
        FloatingText.instance.Show(failMessage, Color.red);
    }

    private IEnumerator DelayedUpdate()
    {
        // Clears the handle and the pending flag before UpdateView, which now takes the fill
        // branch because the data is downloaded.
        while (PersistentSingleton<AchievementManager>.instance == null ||
               !PersistentSingleton<AchievementManager>.instance.DownloadedUserAchievements)
        {
            yield return null;
        }

        updateCoroutine = null;
        isRequestPending = false;
        UpdateView();
    }
}
