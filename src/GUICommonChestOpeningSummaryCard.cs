/*
 * One reward tile in the chest summary: it draws a card with its amount and plays its reveal
 * animation. Prepare hides the content, UpdateView fills the card and the amount text, and the
 * summary calls PlayShowAnimation when it is the tile's turn.
 */
using TMPro;
using UIPro;
using UnityEngine;

public class GUICommonChestOpeningSummaryCard : ProListElement
{
    public TextMeshProUGUI amountText;
    public GameObject content;

    private GUICardBase cardBase;
    private Animator animator;

    private GUICommonChestOpeningSummaryCardDataModel dataModel;
    private GUICommonChestOpeningSummary parent;

    private void Awake()
    {
        // Both components are looked up once, on this object and its children.
        cardBase = GetComponentInChildren<GUICardBase>();
        animator = GetComponent<Animator>();
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);

        this.dataModel = (GUICommonChestOpeningSummaryCardDataModel) dataModel;
        content.SetActive(false);
    }

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);

        this.parent = (GUICommonChestOpeningSummary) parent;
    }

    public override void UpdateView()
    {
        base.UpdateView();

        cardBase.UpdateWithGameCard(dataModel.GameCard, false, true);
        cardBase.SetNameVisibility(false);
        cardBase.SetExpProgressVisibility(false);
        // For example, an amount of 3 shows as "x3".
        amountText.text = string.Format("x{0}", dataModel.Amount);
    }

    public void PlayShowAnimation()
    {
        animator.Play("ShowCard");
    }
}
