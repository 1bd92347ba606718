/// <summary>
/// The DataModel for the TierSpending UI content.
/// </summary>
public class GUIBuildTierSpendingMenuDataModel : GUIBuildDataModel
{
    /// <summary>
    /// Keeps the TierSpendingData handed in so the menu can read it through the property below.
    /// </summary>
    private TierSpendingData tierSpendingData;

    /// <summary>
    /// Initializes the DataModel with the TierSpendingData.
    /// </summary>
    /// <param name="tierSpendingData">The TierSpendingData instance used to set the data model values.</param>
    public GUIBuildTierSpendingMenuDataModel(TierSpendingData tierSpendingData)
    {
        this.tierSpendingData = tierSpendingData;
    }

    public TierSpendingData TierSpendingData { get => tierSpendingData; }
}
