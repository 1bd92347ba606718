/*
 * Keeps the one-time, first-buy and calendar promotion buttons in step with the shop manager's
 * promotions list. On Awake it applies any list already loaded, then subscribes to list-received
 * and promotion-used events, and OnDestroy unsubscribes. Each refresh clears every availability
 * flag and rebuilds them from the full list. Each flag change is pushed to bindings through
 * NotifyProperty, and each matching button gets its promotion through Initialize.
 */
using UnityEngine;

public class GUIBuildPromotionsButtons : GUIViewModel
{
    public GUIBuildPromotionButton oneTimeOfferButton;
    public GUIBuildPromotionButton firstBuyOfferButton;
    public GUIBuildPromotionButton calendarOfferButton;

    private bool isOneTimeOfferAvailable;
    private bool isFirstBuyOfferAvailable;
    private bool isCalendarOfferAvailable;

    private bool isTestPromotionAvailable;

    /// <summary>
    /// The used promotion itself is ignored, and availability is rebuilt from the shop manager's
    /// current full list.
    /// </summary>
    public void OnPromotionUsed(PromotionData promotion)
    {
        RefreshPromotions(PersistentSingleton<ShopManager>.instance.promotionsList);
    }

    public void OnTestPromotionClicked()
    {
        Singleton<GUIBuild>.instance.paymentPopups.ShowSpecialOfferWindowTest();
    }

    protected override void Awake()
    {
        base.Awake();

        // If the list already exists it is applied at once, because the list-received event would
        // not fire again for it.
        if (PersistentSingleton<ShopManager>.instance.promotionsList != null)
        {
            RefreshPromotions(PersistentSingleton<ShopManager>.instance.promotionsList);
        }

        PersistentSingleton<ShopManager>.instance.onPromotionsListReceived += RefreshPromotions;
        PersistentSingleton<ShopManager>.instance.onPromotionUsed += OnPromotionUsed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The handlers are removed only when the shop manager instance evaluates true, so teardown
        // skips unsubscribing if it is already gone.
        if (PersistentSingleton<ShopManager>.instance)
        {
            PersistentSingleton<ShopManager>.instance.onPromotionsListReceived -= RefreshPromotions;
            PersistentSingleton<ShopManager>.instance.onPromotionUsed -= OnPromotionUsed;
        }
    }

    private void RefreshPromotions(PromotionsList list)
    {
        // Every flag is cleared first, so a promotion missing from the new list or no longer
        // active hides its button. The test flag is cleared here and never set true in this
        // method.
        IsFirstBuyOfferAvailable = false;
        IsOneTimeOfferAvailable = false;
        IsCalendarOfferAvailable = false;
        IsTestPromotionAvailable = false;

        // Context and OneTime promotions share oneTimeOfferButton. If several active promotions
        // map to the same button, each call re-initializes it, so the last one in list order is
        // shown.
        foreach (var promotion in list.promotions)
        {
            if (promotion.promotionType == ShopPromotionType.Calendar && promotion.IsPromotionActive)
            {
                IsCalendarOfferAvailable = true;
                calendarOfferButton.Initialize(promotion);
            }
            else if (promotion.promotionType == ShopPromotionType.Context && promotion.IsPromotionActive)
            {
                IsOneTimeOfferAvailable = true;
                oneTimeOfferButton.Initialize(promotion);
            }
            else if (promotion.promotionType == ShopPromotionType.OneTime && promotion.IsPromotionActive)
            {
                IsOneTimeOfferAvailable = true;
                oneTimeOfferButton.Initialize(promotion);
            }
            else if (promotion.promotionType == ShopPromotionType.FirstTime && promotion.IsPromotionActive)
            {
                IsFirstBuyOfferAvailable = true;
                firstBuyOfferButton.Initialize(promotion);
            }
        }
    }

    private void ShowPromotion(PromotionData promotion)
    {
        Singleton<GUIBuild>.instance.paymentPopups.specialOfferWindow.Show(promotion);
    }

    public bool IsOneTimeOfferAvailable
    {
        get { return isOneTimeOfferAvailable; }
        set
        {
            isOneTimeOfferAvailable = value;
            NotifyProperty("IsOneTimeOfferAvailable", IsOneTimeOfferAvailable); 
        }
    }

    public bool IsFirstBuyOfferAvailable
    {
        get { return isFirstBuyOfferAvailable; }
        set
        {
            isFirstBuyOfferAvailable = value;
            NotifyProperty("IsFirstBuyOfferAvailable", IsFirstBuyOfferAvailable);
        }
    }

    public bool IsCalendarOfferAvailable
    {
        get { return isCalendarOfferAvailable; }
        set
        {
            isCalendarOfferAvailable = value;
            // Change notice is sent under the name IsPromotionOfferAvailable, not the property's
            // own name, so bindings must listen for that name.
            NotifyProperty("IsPromotionOfferAvailable", IsCalendarOfferAvailable);
        }
    }

    public bool IsTestPromotionAvailable
    {
        get { return isTestPromotionAvailable; }
        set { isTestPromotionAvailable = value;
            NotifyProperty("IsTestPromotionAvailable", IsTestPromotionAvailable);
        }
    }
}
