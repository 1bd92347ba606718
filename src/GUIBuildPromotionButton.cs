/*
 * Shows a time-limited or permanent promotion button and opens the special offer window for its
 * promotion when clicked. Initialize stores the promotion and sets the countdown text, while a
 * coroutine started in OnEnable keeps that text current. When the countdown reaches zero the text
 * goes empty, the shop manager is told the promotion ended, and the button hides itself.
 */
using System.Collections;
using UnityEngine;

public class GUIBuildPromotionButton : GUIViewModel
{
    private PromotionData promotionData;
    private bool isTimeTextVisible;
    private string timeText;

    public void Initialize(PromotionData data) 
    {
        // The coroutine started in OnEnable waits for this field, so Initialize must run before
        // any countdown happens.
        promotionData = data;
        IsTimeTextVisible = promotionData.IsTimeDependant;
        if (IsTimeTextVisible)
        {
            TimeText = GetTimeText();
        }
    }

    public void OnButtonClicked()
    {
        Singleton<GUIBuild>.instance.paymentPopups.ShowSpecialOfferWindow(promotionData);
    }

    private void OnEnable()
    {
        StartCoroutine(RefreshTimeLeft());
    }

    private void OnDisable()
    {
        StopCoroutine(RefreshTimeLeft());
    }

    private IEnumerator RefreshTimeLeft()
    {
        // OnEnable can run before Initialize, so this polls once per frame until promotion data
        // exists.
        while (promotionData == null)
        {
            yield return null;
        }

        if (!promotionData.IsTimeDependant)
        {
            yield break;
        }

        while (promotionData.TimeInSecondsLeft > 0)
        {
            UpdateTimeLeft();

            // Refresh rate depends on time left: 7200 seconds waits 60 seconds between updates,
            // while 3000 seconds waits 1 second.
            if (3600 < promotionData.TimeInSecondsLeft)
            {
                yield return new WaitForSeconds(60);
            }
            else
            {
                yield return new WaitForSeconds(1);
            }
        }

        // After the loop, time left is zero or less, so this update gets empty text and ends the
        // promotion.
        UpdateTimeLeft();
    }

    private void UpdateTimeLeft()
    {
        TimeText = GetTimeText();
        // GetTimeText returns empty only when no seconds remain, so empty text is the expiry
        // signal.
        if (string.IsNullOrEmpty(TimeText))
        {
            PersistentSingleton<ShopManager>.instance.OnPromotionEnded(promotionData);
            Hide();
        }
    }

    private string GetTimeText()
    {
        if (promotionData.TimeInSecondsLeft > 0)
        {
            return TimeFormatter.GetPrettyTimeFormat(promotionData.TimeInSecondsLeft, 2);
        }

        return string.Empty;
    }

    public bool IsTimeTextVisible
    {
        get { return isTimeTextVisible; }
        set
        {
            isTimeTextVisible = value;
            NotifyProperty("IsTimeTextVisible", IsTimeTextVisible);
        }
    }

    public string TimeText
    {
        get { return timeText; }
        set
        {
            timeText = value;
            NotifyProperty("TimeText", TimeText);
        }
    }
}
