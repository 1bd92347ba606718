/*
 * List element that draws one card in the player preview. The card's name and experience bar are
 * hidden, and an optional amount label is shown under it.
 */
using UIPro;
using TMPro;

public class GUIBuildChoosePlayerPreviewCard : ProListElement
{
	private GUIBuildChoosePlayerPreviewCardDataModel dataModel;
	
	public GUICardBase cardBase;
	public TextMeshProUGUI amountText;
	
	public override void Prepare(GUIDataModel dataModel)
	{
		base.Prepare(dataModel);
		// Prepare must receive a GUIBuildChoosePlayerPreviewCardDataModel, or this cast throws.
		this.dataModel = (GUIBuildChoosePlayerPreviewCardDataModel)dataModel;
	}
	
	public override void Init(GUIViewModel parent)
	{
		base.Init(parent);
	}
	
	public override void UpdateView()
	{
		base.UpdateView();
		
		this.cardBase.UpdateWithGameCard(this.dataModel.GameCard, false, true);
		
		this.cardBase.SetNameVisibility(false);
		this.cardBase.SetExpProgressVisibility(false);
		
		// The label text is written even when it is hidden. An amount of 3 reads "x3".
		this.amountText.gameObject.SetActive(this.dataModel.ShowAmount);
		this.amountText.text = string.Format("x{0}", this.dataModel.Amount);
	}
}
