/*
 * Exposes the card info, evolve, compare and purchase panel to other code and initializes it
 * during this view model's own Awake.
 */
using Foundation.Databinding;

public class GUIBuildCardPreviewAndUpgrade : GUIViewModel
{
    public GUIBuildCardInfoEvolveCompareCardPurchase cardInfoEvolveCompareCardPurchase;

    public GUIBuildCardInfoEvolveCompareCardPurchase CardInfoEvolveCompareCardPurchase { get { return cardInfoEvolveCompareCardPurchase; } }

    protected override void Awake()
    {
        base.Awake();
        cardInfoEvolveCompareCardPurchase.Initialize();
    }
}
