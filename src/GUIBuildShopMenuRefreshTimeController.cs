/*
 * Shows a countdown to the daily shop card refresh and fetches a new item list once that moment
 * passes. The refresh moment is UTC midnight plus GameSettings.ShopCardsRefreshTime, and it is
 * recomputed on enable, on each UTC day change and after each fetch. While a fetch is pending,
 * Update does nothing and the loading throbber stays up until the fetch callback clears the flag.
 */
using System;
using Core.InitData;
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildShopMenuRefreshTimeController : MonoBehaviour
{
    public TMPro.TextMeshProUGUI cardsRefreshTimeLabel;

    private DateTime nextRefreshTime;
    private bool isWaitingForResponse;
    private int lastRefreshDayOfYear;

    private void Update()
    {
        if (isWaitingForResponse)
        {
            return;
        }

        // Catches a day rollover while the component is enabled, by comparing the day of year
        // rather than full dates.
        if (lastRefreshDayOfYear != TimeManager.CurrentUTCTime.DayOfYear)
        {
            UpdateNextRefreshTime();
        }

        // The cast to int truncates the remaining time to whole seconds before formatting.
        cardsRefreshTimeLabel.text = string.Format(Foundation.LocalizationService.Instance.Get("SHOP_CARDS_REFRESH_IN"), TimeFormatter.GetPrettyTimeFormat((int)(nextRefreshTime - TimeManager.CurrentUTCTime).TotalSeconds, 2));

        if (TimeManager.CurrentUTCTime > nextRefreshTime)
        {
            isWaitingForResponse = true;
            LoadingThrobber.instance.WaitFor(() => !isWaitingForResponse, null, true);

            PersistentSingleton<ShopManager>.instance.GetShopItemsList(()
                                                                           =>
                                                                       {
                                                                           UpdateNextRefreshTime();
                                                                           isWaitingForResponse = false;
                                                                       });
        }
    }

    private void UpdateNextRefreshTime()
    {
        lastRefreshDayOfYear = TimeManager.CurrentUTCTime.DayOfYear;

        // If the last list arrived before today's refresh moment, that moment comes next;
        // otherwise the same time tomorrow does. With a 12:00 setting, a list received at 09:00
        // gives today at 12:00, and one received at 13:00 gives tomorrow at 12:00.
        nextRefreshTime = PersistentSingleton<ShopManager>.instance.LastReceivedShopItemsDateTime <
                          TimeManager.CurrentUTCTime.Date.AddSeconds(PersistentSingleton<InitDataManager>.instance.GameSettings.ShopCardsRefreshTime.TotalSeconds)
                              ? TimeManager.CurrentUTCTime.Date.AddSeconds(PersistentSingleton<InitDataManager>.instance.GameSettings.ShopCardsRefreshTime.TotalSeconds)
                              : TimeManager.CurrentUTCTime.Date.AddDays(1).AddSeconds(PersistentSingleton<InitDataManager>.instance.GameSettings.ShopCardsRefreshTime.TotalSeconds);
    }

    private void OnEnable()
    {
        UpdateNextRefreshTime();
    }
}
