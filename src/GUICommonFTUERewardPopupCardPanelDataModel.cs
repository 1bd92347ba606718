/// <summary>
/// Holds one card reward's inputs: the code name the panel looks up, and the copy count it
/// displays, both set once by the constructor.
/// </summary>
public class GUICommonFTUERewardPopupCardPanelDataModel : GUIDataModel {
    private string cardCodeName;
    private int cardsCount;

    public GUICommonFTUERewardPopupCardPanelDataModel (string cardCodeName, int cardsCount) {
        this.cardCodeName = cardCodeName;
        this.cardsCount = cardsCount;
    }

    public string CardCodeName => cardCodeName;
    public int CardsCount => cardsCount;
}
