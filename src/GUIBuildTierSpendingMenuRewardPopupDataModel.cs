/*
 * Carries the one TierData that a tier reward popup is built from.
 */
using Core.InitData;

public class GUIBuildTierSpendingMenuRewardPopupDataModel : GUIBuildDataModel
{
    private TierData tierData;

    public GUIBuildTierSpendingMenuRewardPopupDataModel(TierData tierData)
    {
        this.tierData = tierData;
    }

    public TierData TierData { get => tierData; }
}
