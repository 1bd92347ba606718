/*
 * Drives one news button. Initialize binds a news item's texture, localized texts, indicator badge
 * and optional countdown, and OnButtonClick routes to the screen for the news type and then hides
 * the popup. For promotion and tier spending news, the related data is looked up once in
 * Initialize and kept; a promotion that cannot be found leaves the button grayed and not
 * interactable. The countdown runs as a coroutine that is restarted on each Initialize and stopped
 * in OnDisable. When it ends, the button shows "-", is disabled, and is set to grayscale through
 * the _GrayscaleProgress material property.
 */
using Core;
using Core.Enums;
using Foundation;
using Foundation.Databinding;
using Newtonsoft.Json.Utilities;
using System.Collections;
using System;
using System.Collections.Generic;
using UIPro;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIBuildNewsPopupNewsPanelNewsButton : ObservableBehaviour
{
    public InteractableElement buttonInteractableElement;
    public ProImage buttonImage;

    public TextMeshProUGUI titleText;
    public TextMeshProUGUI descriptionText;

    public GameObject indicator;
    public TextMeshProUGUI indicatorText;

    public GameObject timer;
    public TextMeshProUGUI timerText;

    private News newsData;
    private GUIBuildNewsPopupNewsPanel parent;
    private DateTime endDate;
    private IEnumerator checkingTimeCoroutine;
    private PromotionData promotionData;
    private TierSpendingData tierSpendingData;

    protected override void Awake()
    {
        base.Awake();
        // A per-button copy of the material lets each button set its own texture and grayscale
        // without changing the shared material.
        buttonImage.material = new Material(buttonImage.material);
    }

    public void Initialize(News news)
    {
        newsData = news;

        if (news.ButtonImage == null)
        {
            Debug.LogError("news.ButtonImage is null in NewsButton Initialize()! News type: " + news.newsType);
        }
        else
        {
            buttonImage.material.SetTexture("_MainTex", news.ButtonImage);
        }

        // Buttons are reused across pages, so grayscale is reset to 0 before the news-specific
        // checks may set it back to 1.
        SetButtonMaterialGrayscale(0);
        buttonImage.SetMaterialDirty();

        // When an input is missing, the matching label is left as it was.
        if (news.GetInput(NewsInputType.HeaderLocCode) != null)
        {
            titleText.text = LocalizationService.Instance.Get(news.GetInput(NewsInputType.HeaderLocCode));
        }
        if (news.GetInput(NewsInputType.TextLocCode) != null)
        {
            descriptionText.text = LocalizationService.Instance.Get(news.GetInput(NewsInputType.TextLocCode));
        }
        
        if (newsData.newsType == NewsType.Promotion)
        {
            // You shouldn't get promotion if it doesn't exists, but currently there is a bug
            string promotionId = news.GetInput(NewsInputType.PromotionId);
            if (PersistentSingleton<ShopManager>.instance.promotionsList.FindPromotionById(promotionId) == null)
            {
                promotionData = null;
                buttonInteractableElement.Interactable = false;
                SetButtonMaterialGrayscale(1);
            }
            else
            {
                promotionData = PersistentSingleton<ShopManager>.instance.promotionsList.FindPromotionById(promotionId);
            }
        }

        if (newsData.newsType == NewsType.TierSpending)
        {
            // Matched by id against the local user's tier spendings; it stays null when none
            // matches, which OnButtonClick reports as an error.
            tierSpendingData = User.LocalUser.TierSpendings.Find(ts => ts.tierSpendingId == newsData.GetInput(NewsInputType.TierSpendingId));
        }

        InitializeIndicator();
        InitializeTimer();
    }

    public void OnButtonClick()
    {
        // A click that ends a swipe is ignored so that dragging the pages does not open a news
        // item.
        if (parent.Parent.IsDraggingPanel)
            return;

        switch (newsData.newsType)
        {
            case NewsType.Event:
                FloatingText.instance.Show("Events are not implemented!", Color.red);
                break;
            case NewsType.BattleLog:
                Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.BattlelogMenu, null, false);
                break;
            case NewsType.Promotion:
                if (promotionData != null)
                {
                    // promotionData is null when promotion is not available (inactive or expired)
                    Singleton<GUIBuild>.instance.paymentPopups.ShowSpecialOfferWindow(promotionData);
                }
                break;
            case NewsType.DailyReward:
                Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.DailyRewards, null, false);
                break;
            case NewsType.DailyMission:
                FloatingText.instance.Show("Daily Missions are not implemented!", Color.red);
                break;
            case NewsType.FriendsReward:
                if (Singleton<GUIBuild>.instance.FriendsMenu.IsVisible)
                {
                    Singleton<GUIBuild>.instance.FriendsMenu.ShowCategoryTab(FriendsCategoryType.PlayingFriends);
                }
                else
                {
                    Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.FriendsMenu, null, false);
                }
                break;
            case NewsType.TierSpending:
                if (tierSpendingData != null)
                {
                    // tierSpendingData is null when promotion is not available (inactive or expired)
                    Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.TierSpendingMenu,
                        new GUIBuildTierSpendingMenu.TierSpendingWindowModeParameters(new GUIBuildTierSpendingMenuDataModel(tierSpendingData)), false);
                }
                else
                {
                    Debug.LogError("TierSpendingData in NewsButton is null!");
                    FloatingText.instance.Show("Invalid Tier Speinding Info in News Button!", Color.red);
                }
                break;
            default:
                Debug.LogError("Not implemented case in News Button! NewsType: " + newsData.newsType);
                break;
        }

        // Reached after every case, including the unimplemented and null-data ones, so any
        // accepted click closes the popup.
        parent.Parent.Hide();
    }

    public void SetInteractable(bool value)
    {
        // Set interactable on need and then overwrite that if we use promotion which isn't available now
        buttonInteractableElement.Interactable = value;

        // Skipped before Initialize has run, while newsData is still null.
        if (newsData != null && newsData.newsType == NewsType.Promotion)
        {
            // You shouldn't get promotion if it doesn't exists, but currently there is a bug
            string promotionId = newsData.GetInput(NewsInputType.PromotionId);
            if (PersistentSingleton<ShopManager>.instance.promotionsList.FindPromotionById(promotionId) == null)
            {
                buttonInteractableElement.Interactable = false;
            }
        }
    }

    public void SetParent(GUIBuildNewsPopupNewsPanel newsPanel)
    {
        parent = newsPanel;
    }

    public void OnDisable()
    {
        // Stops the countdown for a disabled button; Initialize starts a new one when needed.
        if (checkingTimeCoroutine != null)
        {
            StopCoroutine(checkingTimeCoroutine);
            checkingTimeCoroutine = null;
        }
    }

    private void InitializeIndicator()
    {
        // && binds tighter than ||, so the daily reward badge shows only when the user has a free
        // spin, while the battle log and friends reward badges always show.
        bool isIndicatorActive = newsData.newsType == NewsType.BattleLog ||
                                 newsData.newsType == NewsType.FriendsReward ||
                                 newsData.newsType == NewsType.DailyReward && User.LocalUser.HasFreeSpin();

        indicator.SetActive(isIndicatorActive);

        if (!isIndicatorActive)
        {
            return;
        }

        // The badge text is the attack count, the achieved friends reward count, or "!" for daily
        // rewards.
        if (newsData.newsType == NewsType.BattleLog)
        {
            indicatorText.text = User.LocalUser.AttacksSinceLastLogin.ToString();
            return;
        }
        if (newsData.newsType == NewsType.FriendsReward)
        {
            indicatorText.text = PersistentSingleton<FriendsManager>.instance.AchievedRewardsCount.ToString();
            return;
        }
        if (newsData.newsType == NewsType.DailyReward)
        {
            indicatorText.text = "!";
        }
    }

    private void InitializeTimer()
    {
        // You shouldn't get promotion if it doesn't exists, but currently there is a bug
        bool isTimerActive = (newsData.newsType != NewsType.Promotion &&  newsData.showTimerToEndDate) ||
                             (newsData.newsType == NewsType.Promotion && newsData.showTimerToEndDate && promotionData != null && promotionData.TimeInSecondsLeft > 0) ||
                             (newsData.newsType == NewsType.TierSpending && newsData.showTimerToEndDate);

        // A promotion needs showTimerToEndDate, found data and time left; the other types need
        // only showTimerToEndDate.
        timer.SetActive(isTimerActive);

        // Any earlier countdown is stopped first, so a reused button never runs two.
        if (checkingTimeCoroutine != null)
        {
            StopCoroutine(checkingTimeCoroutine);
            checkingTimeCoroutine = null;
        }

        if (!isTimerActive)
        {
            return;
        }

        // endDate is read only by the generic branch of CheckingTime; the promotion and tier
        // spending countdowns use their own data's time left.
        endDate = newsData.EndDate;
        
        StartCoroutine(checkingTimeCoroutine = CheckingTime());
    }

    private IEnumerator CheckingTime() 
    {
        // One WaitForSeconds object is reused for every update; with 0.01 s the text refreshes at
        // most once per frame.
        var wait = new WaitForSeconds(0.01f);
        if (newsData.newsType == NewsType.Promotion)
        {
            // A null promotion skips the loop and falls straight through to the disabled "-"
            // state.
            if (promotionData == null)
            {
                Debug.LogError("promotionData is null! Disabling this button...");
            }
            else 
            {
                // Example: with 90 seconds left, the formatted 90 s value is shown, and the loop
                // repeats until TimeInSecondsLeft reaches 0.
                while (promotionData.TimeInSecondsLeft > 0)
                {
                    timerText.text = TimeFormatter.GetPrettyTimeFormat(promotionData.TimeInSecondsLeft);
                    yield return wait;
                }
            }
            timerText.text = "-";
            buttonInteractableElement.Interactable = false;
            SetButtonMaterialGrayscale(1);
        }
        else if (newsData.newsType == NewsType.TierSpending)
        {
            // As with promotions, null data goes straight to the disabled "-" state.
            if (tierSpendingData == null)
            {
                Debug.LogError("tierSpendingData is null! Disabling this button...");
            }
            else
            {
                while (tierSpendingData.GetTimeLeftInSeconds() > 0)
                {
                    timerText.text = TimeFormatter.GetPrettyTimeFormat((float)tierSpendingData.GetTimeLeftInSeconds());
                    yield return wait;
                }
            }
            timerText.text = "-";
            buttonInteractableElement.Interactable = false;
            SetButtonMaterialGrayscale(1);
        }
        else
        {
            // The generic countdown to the news end date, measured against
            // TimeManager.CurrentUTCTime.
            while ((endDate - TimeManager.CurrentUTCTime).TotalSeconds > 0)
            {
                timerText.text = TimeFormatter.GetPrettyTimeFormat((float)(endDate - TimeManager.CurrentUTCTime).TotalSeconds);
                yield return wait;
            }
            timerText.text = "-";
            buttonInteractableElement.Interactable = false;
            SetButtonMaterialGrayscale(1);
        }
    }

    private void SetButtonMaterialGrayscale(float value)
    {
        // The value 1 is set together with disabling the button, and 0 at the start of each
        // Initialize.
        buttonImage.material.SetFloat("_GrayscaleProgress", value);
    }
}
