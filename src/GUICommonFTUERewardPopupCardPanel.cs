/*
 * Renders one card reward entry in the popup: Init caches the first card view found on this object
 * or its children, Prepare stores the card data model, and UpdateView, which needs both done
 * first, draws the card and its count.
 */
using Core;
using Core.InitData;
using UIPro;

public class GUICommonFTUERewardPopupCardPanel : ProListElement {
    public TMPro.TextMeshProUGUI cardsCountText;

    private GUICommonFTUERewardPopupCardPanelDataModel dataModel;
    private GUICommonFTUERewardPopup parent;

    private GUICardBase cardBase;

    public GUICommonFTUERewardPopupCardPanelDataModel DataModel => dataModel;

    public override void Init (GUIViewModel parent) {
        base.Init (parent);
        this.parent = (GUICommonFTUERewardPopup) parent;

        cardBase = GetComponentInChildren<GUICardBase> ();
    }

    public override void Prepare (GUIDataModel dataModel) {
        base.Prepare (dataModel);
        this.dataModel = (GUICommonFTUERewardPopupCardPanelDataModel) dataModel;
    }

    public override void UpdateView () {
        base.UpdateView ();
        
        // Looks up the card by its code name, then the next two lines hide mana and experience
        // progress so only the card face and count show.
        cardBase.UpdateWithGameCard (PersistentSingleton<InitDataManager>.instance.FindGameCard (dataModel.CardCodeName, true), false, false);
        cardBase.SetManaVisiblity (false);
        cardBase.SetExpProgressVisibility (false);
        // A count of 3 is shown as "x3".
        cardsCountText.text = $"x{dataModel.CardsCount}";
    }

    public override void Dispose () {
        base.Dispose ();
        this.dataModel = null;
    }
}
