/*
 * Holds the values one tier reward panel draws from, fixed at construction. The panel uses exp
 * against the tier's trigger and against previousTierTrigger, the bar's starting point, and uses
 * currencyType to pick the trigger icon.
 */
using Core.Enums;

public class GUIBuildTierSpendingMenuRewardPanelDataModel : GUIBuildDataModel
{
    private TierData tierData;
    private int exp;
    private int tierIndex;
    private int previousTierTrigger;
    private CurrencyType currencyType;

    public GUIBuildTierSpendingMenuRewardPanelDataModel(TierData tierData, int exp, int tierIndex, int previousTierTrigger, CurrencyType currencyType)
    {
        this.tierData = tierData;
        this.exp = exp;
        this.tierIndex = tierIndex;
        // Pass zero for the first tier so its bar starts from zero.
        this.previousTierTrigger = previousTierTrigger;
        this.currencyType = currencyType;
    }

    public TierData TierData { get => tierData; }
    public int Exp { get => exp; }
    public int TierIndex { get => tierIndex; }
    public int PreviousTierTrigger { get => previousTierTrigger; }
    public CurrencyType CurrencyType { get => currencyType; }
}
