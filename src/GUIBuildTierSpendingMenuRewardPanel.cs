/*
 * Shows one tier of a tier-spending reward track as a list element: the tier label, a progress bar
 * toward the tier's trigger, the reward icon and the claim state. Init stores the owning menu.
 * Prepare takes the panel data model and looks up the reward's chest data by the tier's reward
 * key. UpdateView draws everything from those cached values, so Prepare must run before it. A
 * claim click hands the tier back to the menu's ClaimTier.
 */
using Core;
using Core.Enums;
using Foundation;
using UnityEngine;
using UnityEngine.UI;
using UIPro;
using Core.InitData;


public class GUIBuildTierSpendingMenuRewardPanel : ProListElement
{
    [Header("References")]
    public TMPro.TextMeshProUGUI tierNameLabel;
    public ProImage progressFillImage;
    public TMPro.TextMeshProUGUI progressText;
    public GameObject cardRewardContainer;
    public GUICardBase cardBaseReward;
    public GameObject nonCardRewardContainer;
    public GameObject chestRewardContainer;
    public ProImage chestRewardImage;
    public ProImage nonCardRewardImage;
    public TMPro.TextMeshProUGUI amountText;
    public InteractableElement claimButton;
    public ProImage claimedIndicator;

    [Header("Sprites")]
    public Sprite greenProgressSprite;
    public Sprite orangeProgressSprite;

    private GUIBuildTierSpendingMenuRewardPanelDataModel dataModel;
    private GUIBuildTierSpendingMenu parent;
    private TierData tierData;
    private ChestInitData reward;

    private void Awake()
    {
        // Each panel gets its own material copy, so the _Progress value set in UpdateView changes
        // only this bar and not every image sharing the original material.
        progressFillImage.material = new Material(progressFillImage.material);
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);

        this.dataModel = (GUIBuildTierSpendingMenuRewardPanelDataModel)dataModel;
        tierData = this.dataModel.TierData;
        // Cached here because LoadRewardIcon reads reward on every UpdateView.
        reward = PersistentSingleton<InitDataManager>.instance.ChestsDict[tierData.reward];
    }

    public override void UpdateView()
    {
        base.UpdateView();

        tierNameLabel.text = string.Format(LocalizationService.Instance.Get("TIERSPENDING_REWARD_PANEL_TIER_TEXT"), dataModel.TierIndex);

        // Progress is measured from the previous tier's trigger, not from zero. With previous 100,
        // trigger 300 and exp 150: diff 200, playerExp 50, progress 0.25.
        int diff = dataModel.TierData.trigger - dataModel.PreviousTierTrigger;
        int playerExp = dataModel.Exp - dataModel.PreviousTierTrigger;
        // Exp below the previous trigger gives a negative playerExp, which is clamped to an empty
        // bar. There is no upper clamp, so exp past the trigger gives a value above 1.
        float progress = (float)Mathf.Clamp(playerExp, 0, int.MaxValue) / diff;
        progressFillImage.material.SetFloat("_Progress", progress);

        progressFillImage.sprite = dataModel.Exp >= dataModel.TierData.trigger ? greenProgressSprite : orangeProgressSprite;

        // The label shows the trigger amount, with a gem sprite for Gems and a gold sprite for any
        // other currency.
        progressText.text = string.Format("{0}{1}", dataModel.TierData.trigger, TMProSprites.GetSpriteString(dataModel.CurrencyType == CurrencyType.Gems ? TMProSprites.Gem : TMProSprites.Gold));

        LoadRewardIcon();

        // The button is shown once the previous tier is reached and the tier is unredeemed, but it
        // is only clickable at this tier's trigger. With exp 150 against previous 100 and trigger
        // 300, it is visible but disabled.
        claimButton.Interactable = dataModel.Exp >= dataModel.TierData.trigger;
        claimButton.gameObject.SetActive(!tierData.isRedeemed && playerExp >= 0);
        claimedIndicator.gameObject.SetActive(tierData.isRedeemed);
    }

    private void LoadRewardIcon()
    {
        // Card, Chest and every other type each have their own container, and exactly one of the
        // three is active.
        nonCardRewardContainer.SetActive(reward.chestType != ChestType.Card && reward.chestType != ChestType.Chest);
        cardRewardContainer.SetActive(reward.chestType == ChestType.Card);
        chestRewardContainer.SetActive(reward.chestType == ChestType.Chest);

        if (reward.chestType == ChestType.Card)
        {
            // The card shown is the one named by the first entry in cardWeights.
            cardBaseReward.UpdateWithGameCard(PersistentSingleton<InitDataManager>.instance.FindGameCard(reward.cardWeights[0].cardCodeName, true), false, true);
            cardBaseReward.SetExpProgressVisibility(false);
        }

        switch (reward.chestType)
        {
            case ChestType.Chest:
                // The sprite name is built from the rarity's letter.
                chestRewardImage.sprite = GUIBuild.instance.AssetList.GetSprite("ShopChest_" + reward.chestRarity.ToLetter());
                amountText.text = string.Empty;
                break;
            case ChestType.Gold:
                nonCardRewardImage.sprite = GUIBuild.instance.AssetList.GetSprite("goldSmall");
                amountText.text = string.Format("{0}{1}", reward.goldMax, TMProSprites.GetSpriteString(TMProSprites.Gold));
                break;
            case ChestType.Gems:
                nonCardRewardImage.sprite = GUIBuild.instance.AssetList.GetSprite("gemsSmall");
                amountText.text = string.Format("{0}{1}", reward.gemsMax, TMProSprites.GetSpriteString(TMProSprites.Gem));
                break;
            case ChestType.Tickets:
                nonCardRewardImage.sprite = GUIBuild.instance.AssetList.GetSprite("ShopTicketsPack");
                amountText.text = string.Format("{0}{1}", reward.ticketsMax, TMProSprites.GetSpriteString(TMProSprites.IconTicket));
                break;
            case ChestType.Card:
                // Do nothing
                break;
            case ChestType.Shield:
                Debug.LogError("Shield reward icon not implemented!");
                amountText.text = string.Empty;
                break;

            default:
                Debug.LogError("Unimplemented case in LoadRewardIcon() in RewardPanel! : " + reward.chestType);
                break;
        }
    }

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);
        // Kept as the concrete menu type so OnClaimButtonClick can call ClaimTier.
        this.parent = (GUIBuildTierSpendingMenu)parent;
    }

    public void OnClaimButtonClick()
    {
        parent.ClaimTier(tierData);
    }
}
