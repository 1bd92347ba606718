/*
 * Shows a popup offering to buy an amount of missing gold with gems. Show works out the gem price
 * and the bound texts, and registers Hide as the Esc action. OnAcceptClicked checks the local gem
 * balance and starts the backend purchase. While the purchase is pending, isWaitingForResponse is
 * true and the loading throbber waits on it. The success handler clears the flag a frame later,
 * runs the caller's callback and hides the popup; the failure handler clears it and shows an
 * error, and both send a gold-buy analytics event.
 */
using System;
using System.Collections;
using Core;
using Core.InitData;
using Foundation;
using UnityEngine;

public class GUIBuildMissingGoldWindow : GUIBasePopupWindow
{
    /// <summary>
    /// Setting either text property raises a change notification so that bound labels update.
    /// </summary>
    public string DescriptionText
    {
        get { return descriptionText; }
        set
        {
            descriptionText = value; 
            NotifyProperty("DescriptionText", DescriptionText);
        }
    }

    public string PriceText
    {
        get { return priceText; }
        set
        {
            priceText = value;
            NotifyProperty("PriceText", PriceText);
        }
    }

    private string descriptionText;
    private string priceText;

    private int gemsPrice;
    private int goldToBuy;

    private Action paymentCallback;
    private bool isWaitingForResponse;

    public void Show(int missingGold, Action callback = null)
    {
        base.Show();

        paymentCallback = callback;

        goldToBuy = missingGold;

        DescriptionText = string.Format(LocalizationService.Instance.Get("MISSING_GOLD_DESCRIPTION"), 
            missingGold, string.Format("<sprite name={0}>?", TMProSprites.Gold));
        // The price rounds up, so a partial gem is charged in full: 250 missing gold at a
        // multiplier of 100 gives 2.5, which becomes 3 gems.
        gemsPrice = Mathf.CeilToInt(missingGold / (float)PersistentSingleton<InitDataManager>.instance.GameSettings.gemsToGoldMultiplier);
        PriceText = string.Format("{0}<sprite name={1}>", gemsPrice, TMProSprites.Gem);

        if (Singleton<GUIBuild>.instance.Shop.IsVisible)
        {
            Singleton<GUIBuild>.instance.Shop.shopperController.OnMissingResources();
        }

        PersistentSingleton<InputManager>.instance.RegisterEscAction(Hide);
    }

    public void OnAcceptClicked()
    {
        if (User.LocalUser.Gems < gemsPrice)
        {
            Singleton<GUIBuild>.instance.paymentPopups.ShowMissingResourcesWindow(
                "NOT ENOUGH GEMS!", "You are out of resources. Visit shop to get some more!", "Go to shop");
            return;
        }

        // The throbber is handed a condition that becomes true once either payment handler clears
        // isWaitingForResponse.
        LoadingThrobber.instance.WaitFor(()=> !isWaitingForResponse, null, true);

        isWaitingForResponse = true;
        PersistentSingleton<BackendServices>.instance.BuyGold(gemsPrice, goldToBuy, OnPaymentSucceed, OnPaymentFailed);
    }

    public override void Hide()
    {
        base.Hide();
        
    }

    private void OnPaymentSucceed()
    {
        StartCoroutine(OnPaymentSucceedNextFrame());

        // The third value is the gold worth of the gems spent. For example, 3 gems × 100 = 300,
        // which can exceed goldToBuy because the price was rounded up.
        AnalyticsManager.SendGoldBuy(gemsPrice, goldToBuy, gemsPrice * PersistentSingleton<InitDataManager>.instance.GameSettings.gemsToGoldMultiplier, true);
    }

    private IEnumerator OnPaymentSucceedNextFrame()
    {
        yield return null;

        isWaitingForResponse = false;

        if (paymentCallback != null)
        {
            paymentCallback.Invoke();
        }

        Hide();
    }

    private void OnPaymentFailed()
    {
        isWaitingForResponse = false;
        FloatingText.instance.Show("BuyGold failed!", Color.red);
        Debug.LogError("Couldn't buy missing gold!", this);

        AnalyticsManager.SendGoldBuy(gemsPrice, goldToBuy, gemsPrice * PersistentSingleton<InitDataManager>.instance.GameSettings.gemsToGoldMultiplier, false);
    }
}
