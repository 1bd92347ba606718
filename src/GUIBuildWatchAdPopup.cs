/*
 * Drives a popup where the player watches a rewarded video ad and then claims a gem reward. Show
 * enables the watch button only if an ad is loaded. A watch or claim click starts an AdManager
 * request and blocks the screen with a throbber. The AdManager events subscribed in Awake move the
 * popup on: a currency response unlocks the claim button, and a grant or limit response closes it.
 * The isWaitingForResponse flag is shared between the clicks and these callbacks.
 */
using Core.Enums;
using Core.InitData;
using Foundation;
using FyberPlugin;
using UnityEngine;

public class GUIBuildWatchAdPopup : GUIBasePopupWindow
{
    private bool isWatchAdButtonEnabled;
    private bool isClaimButtonEnabled;
    private string rewardText;

    /// <summary>
    /// The throbber lambdas poll isWaitingForResponse, so each path that ends the wait must clear
    /// it. isRewardAvailable becomes true only once a currency response has arrived.
    /// </summary>
    private bool isWaitingForResponse;
    private bool isRewardAvailable;

    /// <summary>
    /// Each setter raises NotifyProperty with the property's name so bound UI refreshes, so the
    /// string must match the binding name.
    /// </summary>
    public bool IsWatchAdButtonEnabled
    {
        get { return this.isWatchAdButtonEnabled; }
        set 
        {
            this.isWatchAdButtonEnabled = value;
            NotifyProperty("IsWatchAdButtonEnabled", IsWatchAdButtonEnabled);
        }
    }

    public bool IsClaimButtonEnabled
    {
        get { return this.isClaimButtonEnabled; }
        set
        {
            this.isClaimButtonEnabled = value;
            NotifyProperty("IsClaimButtonEnabled", IsClaimButtonEnabled);
        }
    }

    public string RewardText
    {
        get { return this.rewardText; }
        set
        {
            this.rewardText = value;
            NotifyProperty("RewardText", RewardText);
        }
    }

    public override void Show()
    {
        base.Show();

        // Resets the popup to the watch step on every open, so a reopened popup never starts with
        // a claim already pending.
        CheckRewardAvailability();
        IsClaimButtonEnabled = false;
        isRewardAvailable = false;
        // The amount is followed by a gem sprite tag; a setting of 5 gives "5<sprite name=...>".
        RewardText = PersistentSingleton<InitDataManager>.instance.GameSettings.videoAdRewardInGems + string.Format("<sprite name={0}>", TMProSprites.Gem);
		AnalyticsManager.SendScreen(AnalyticsScreen.Ads, AnalyticsSource.Base);
    }

    public void OnWatchAdButtonClicked()
    {
        // Prevent device to sleep while playing of the video
        QualityManager.ForceNeverSleep();

        // Each ForceNeverSleep here is undone by ForceSystemSleep in OnAdFinished or Hide.
        PersistentSingleton<AdManager>.instance.ShowRewardedVideoAd();

        isWaitingForResponse = true;
        // The throbber stays up until a callback sets the flag back to false.
        LoadingThrobber.instance.WaitFor(() => isWaitingForResponse == false, null, true);

        // Disabled so a second tap cannot start another ad while one is running.
        IsWatchAdButtonEnabled = false;
    }

    public void OnClaimRewardClicked()
    {
        // The outcome comes back through the reward-granted or limit-exceeded events.
        PersistentSingleton<AdManager>.instance.ValidateRewardedVideoAd();

        isWaitingForResponse = true;
        LoadingThrobber.instance.WaitFor(() => isWaitingForResponse == false, null, true);

        IsClaimButtonEnabled = false;
    }

    public void OnAdFinished(AdResult result)
    {
        // Allow device to sleep again
        QualityManager.ForceSystemSleep();

        // CLOSE_FINISHED keeps the flag set, so the throbber waits on for the currency response.
        // Every other message releases the throbber and closes the popup.
        switch (result.Message)
        {
            case "CLOSE_FINISHED":
                break;
            case "CLOSE_ABORTED":
                FloatingText.instance.Show("The video has been interrupted!", Color.red);

                isWaitingForResponse = false;
                Hide();
                break;
            case "ERROR":
                Debug.LogError("The video was interrupted or failed to play due to an error.");

                isWaitingForResponse = false;
                Hide();
                break;
            default:
                Debug.LogError("OnAdFinished in WatchAdPopup received undefinied result.Message!");

                isWaitingForResponse = false;
                Hide();
                break;
        }
    }

    /// <summary>
    /// A finished view moves the popup to its claim step.
    /// </summary>
    public void OnCurrencyResponse()
    {
        IsWatchAdButtonEnabled = false;
        IsClaimButtonEnabled = true;
        isRewardAvailable = true;

        isWaitingForResponse = false;
    }

    public void OnCurrencyErrorResponse()
    {
        isWaitingForResponse = false;
        Hide();
    }

    public void OnRewardedVideoAdRewardGranted()
    {
        isWaitingForResponse = false;
        FloatingText.instance.Show(string.Format(LocalizationService.Instance.Get("OTHER_DIAMONS_ADDED"), PersistentSingleton<InitDataManager>.instance.GameSettings.videoAdRewardInGems,
                                                 TMProSprites.GetSpriteString(TMProSprites.Gem)), Color.green);
        Hide();
    }

    public void OnRewardedVideoAdLimitExceeded()
    {
        isWaitingForResponse = false;
        Hide();
    }

    /// <summary>
    /// If a reward is pending, a background tap claims it before closing, so dismissing does not
    /// forfeit it.
    /// </summary>
    public void OnBGClicked()
    {
        if (isRewardAvailable)
            OnClaimRewardClicked();

        Hide();
    }

    public override void Hide()
    {
        base.Hide();

        // Allow device to sleep again
        QualityManager.ForceSystemSleep();

        // Requests the next ad on close if none is loaded, so it can be ready for the next Show.
        if (PersistentSingleton<AdManager>.instance.IsAdAvailable == false)
            PersistentSingleton<AdManager>.instance.RequestRewardedVideoAd();
    }

    protected override void Awake()
    {
        // These subscriptions are removed in OnDestroy. The null check there covers an AdManager
        // instance that is already gone.
        PersistentSingleton<AdManager>.instance.onAdFinished += OnAdFinished;
        PersistentSingleton<AdManager>.instance.onCurrencyResponse += OnCurrencyResponse;
        PersistentSingleton<AdManager>.instance.onRewardedVideoAdRewardGranted += OnRewardedVideoAdRewardGranted;
        PersistentSingleton<AdManager>.instance.onRewardedVideoAdLimitExceeded += OnRewardedVideoAdLimitExceeded;
    }

    protected override void OnDestroy()
    {
        if (PersistentSingleton<AdManager>.instance != null)
        {
            PersistentSingleton<AdManager>.instance.onAdFinished -= OnAdFinished;
            PersistentSingleton<AdManager>.instance.onCurrencyResponse -= OnCurrencyResponse;
            PersistentSingleton<AdManager>.instance.onRewardedVideoAdRewardGranted -= OnRewardedVideoAdRewardGranted;
            PersistentSingleton<AdManager>.instance.onRewardedVideoAdLimitExceeded -= OnRewardedVideoAdLimitExceeded;
        }
    }

    private void CheckRewardAvailability()
    {
        // Reads ad availability only when the popup is shown.
        IsWatchAdButtonEnabled = PersistentSingleton<AdManager>.instance.IsAdAvailable;
    }
}
