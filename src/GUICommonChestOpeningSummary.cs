/*
 * Shows the summary screen after a chest opens, splitting rewards into a bonus row and a
 * guaranteed row of card tiles. Prepare must come before Show: PrepareCards builds both lists from
 * ChestParameters, with positive gem, gold and exp amounts placed first as guaranteed tiles. Show
 * runs ShowContent, which reveals the tiles one after another, bonus ones first. After the last
 * tile the tap prompt appears and canContinue is set. After that, OnScreenClicked hides the screen
 * and calls the data model's hide action.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using UIPro;
using Core.Enums;
using Core.InitData;
using Foundation;

public class GUICommonChestOpeningSummary : GUIViewModel
{
    public ProListHelper bonusCardsListPH;
    public ProListHelper guarantedCardsListPH;

    public GameObject bonusCardsContainer;
    public GameObject guarantedCardsContainer;

    public Animator titleAnimator;

    #region Currencies Fields

    [Header("Currencies references")]
    public GameObject currenciesContainer;
    public TextMeshProUGUI gemsAmountLabel;
    public Animator gemsAnimator;
    public GameObject gemsContent;
    public TextMeshProUGUI goldsAmountLabel;
    public Animator goldAnimator;
    public GameObject goldContent;
    public TextMeshProUGUI expAmountLabel;
    public Animator expAnimator;
    public GameObject expContent;
    
    #endregion

    private ProList<GUICommonChestOpeningSummaryCard> bonusCardList;
    private ProList<GUICommonChestOpeningSummaryCard> guarantedCardsList;
    private GUICommonChestOpeningSummaryDataModel dataModel;
    private ChestParameters chestParameters;
    private ChestInitData chestInitData;

    /// <summary>
    /// Counts how many currency widgets UpdateCurencies turned on.
    /// </summary>
    private int currenciesVisible;
    
    /// <summary>
    /// Blocks OnScreenClicked until every tile has been revealed.
    /// </summary>
    private bool canContinue = false;

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);

        this.dataModel = (GUICommonChestOpeningSummaryDataModel)dataModel;

        chestParameters = this.dataModel.ChestParameters;
        chestInitData = this.dataModel.ChestParameters.ChestInitData;
        
        PrepareCards();
    }

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);
    }

    public override void UpdateView()
    {
        base.UpdateView();

        UpdateCardsView();
        // The tap prompt stays hidden until Continue runs after the reveal.
        PersistentSingleton<GUICommon>.instance.tapTextContext.HideTapText();
    }

    public override void Show()
    {
        base.Show();

        StartCoroutine(ShowContent());
        // Setting this after StartCoroutine still works, because the coroutine yields on its wait
        // before it can reach Continue.
        canContinue = false;
    }

    /// <summary>
    /// Tile n, counted across both rows, is revealed once the time since startTime passes n * 0.1
    /// s. startTime is taken before the 0.2 s wait, so the tiles whose threshold falls under that
    /// wait appear together on the first frame after it.
    /// </summary>
    private IEnumerator ShowContent()
    {
        int cardsShown = 0;
        int totalCards = guarantedCardsList.Count + bonusCardList.Count;

        float timeElapsed = 0f;
        float startTime = Time.time;

        titleAnimator.Play("ShowText");
        
        yield return new WaitForSeconds(0.2f);

        while (cardsShown < bonusCardList.Count)
        {
            timeElapsed = Time.time - startTime;

            while ((cardsShown * 0.1f) < timeElapsed && cardsShown < bonusCardList.Count)
            {
                bonusCardList[cardsShown].PlayShowAnimation();
                cardsShown++;
            }

            yield return null;
        }
        
        while (cardsShown < totalCards)
        {
            timeElapsed = Time.time - startTime;

            while ((cardsShown * 0.1f) < timeElapsed && cardsShown < totalCards)
            {
                // The guaranteed index is offset by the bonus count. For example, with 3 bonus
                // tiles and cardsShown at 4, the tile revealed is guaranteed tile 1.
                guarantedCardsList[cardsShown - bonusCardList.Count].PlayShowAnimation();
                cardsShown++;
            }

            yield return null;
        }

        // With no tiles, both loops are skipped and the prompt appears right after the wait.
        Continue();
    }

    public void OnScreenClicked()
    {
        if (canContinue)
        {
            Hide();
            dataModel.OnHideAction?.Invoke();
        }
    }

    private void PrepareCards()
    {
        // Clears tiles from an earlier chest before the lists are rebuilt.
        if (bonusCardList != null)
        {
            bonusCardList.Clear();
        }

        if (guarantedCardsList != null)
        {
            guarantedCardsList.Clear();
        }

        bonusCardList = new ProList<GUICommonChestOpeningSummaryCard>(bonusCardsListPH);
        guarantedCardsList = new ProList<GUICommonChestOpeningSummaryCard>(guarantedCardsListPH);

        // tmpList collects the guaranteed entries, and the currencies are added to it first so
        // that they lead that row.
        var tmpList = new System.Collections.Generic.List<ChestParameters.CardsToDisplayInfo>();
        var bonusCardInfoList = new System.Collections.Generic.List<ChestParameters.CardsToDisplayInfo>();
        
        if (chestParameters.GemAmountToDisplay > 0)
        {
            GameCard gemsGameCard = GameCard.GemsGameCard;
            tmpList.Add(new ChestParameters.CardsToDisplayInfo(gemsGameCard, chestParameters.GemAmountToDisplay));
        }
        if (chestParameters.GoldAmountToDisplay > 0)
        {
            GameCard goldGameCard = GameCard.GoldGameCard;
            tmpList.Add(new ChestParameters.CardsToDisplayInfo(goldGameCard, chestParameters.GoldAmountToDisplay));
        }
        if (chestParameters.ExpAmountToDisplay > 0)
        {
            GameCard expGameCard = GameCard.ExpGameCard;
            tmpList.Add(new ChestParameters.CardsToDisplayInfo(expGameCard, chestParameters.ExpAmountToDisplay));
        }

        for (int i = 0; i < chestParameters.CardsToDisplay.Count; i++)
        {
            // A card is guaranteed when its rarity's dropChance in this chest is 1 or more, and
            // bonus otherwise.
            var rarityCount =
                chestParameters.ChestInitData.raritiesCounts.Find(
                    rarity => rarity.rarity == chestParameters.CardsToDisplay[i].GameCardFromChest.rarity);

            // If the card's rarity is not listed, it is compared against the highest rarity whose
            // dropChance is at least 1, starting from Common. A card at or below that rarity is
            // guaranteed, and a higher one is bonus.
            if (rarityCount == null)
            {
                Rarity highestRarity = Rarity.Common;
                foreach (var raritiesCount in chestParameters.ChestInitData.raritiesCounts)
                {
                    if (raritiesCount.dropChance >= 1f && raritiesCount.rarity > highestRarity)
                    {
                        highestRarity = raritiesCount.rarity;
                    }
                }

                if (chestParameters.CardsToDisplay[i].GameCardFromChest.rarity <= highestRarity)
                {
                    tmpList.Add(chestParameters.CardsToDisplay[i]);
                }
                else
                {
                    bonusCardInfoList.Add(chestParameters.CardsToDisplay[i]);
                }
                continue;
            }
            
            if (rarityCount.dropChance >= 1f)
            {
                tmpList.Add(chestParameters.CardsToDisplay[i]);
            }
            else
            {
                bonusCardInfoList.Add(chestParameters.CardsToDisplay[i]);
            }
        }

        // Each row's container is hidden when it has no entries.
        bonusCardsContainer.SetActive(bonusCardInfoList.Count > 0);
        for (int i = 0; i < bonusCardInfoList.Count; i++)
        {
            // Each tile is prepared with its card and amount, then initialised with this screen as
            // its parent.
            GUICommonChestOpeningSummaryCard croCardSlot = bonusCardList.AddNew();
            croCardSlot.Prepare(new GUICommonChestOpeningSummaryCardDataModel(bonusCardInfoList[i].GameCardFromChest,
                bonusCardInfoList[i].Amount));
            croCardSlot.Init(this);
        }
        
        guarantedCardsContainer.SetActive(tmpList.Count > 0);
        for (int i = 0; i < tmpList.Count; i++)
        {
            GUICommonChestOpeningSummaryCard croCardSlot =
                guarantedCardsList.AddNew();
            croCardSlot.Prepare(new GUICommonChestOpeningSummaryCardDataModel(tmpList[i].GameCardFromChest,
                tmpList[i].Amount));
            croCardSlot.Init(this);
        }
    }

    private void UpdateCardsView()
    {
        foreach (GUICommonChestOpeningSummaryCard croCardSlot in bonusCardList)
        {
            croCardSlot.UpdateView();
        }
        foreach (GUICommonChestOpeningSummaryCard croCardSlot in guarantedCardsList)
        {
            croCardSlot.UpdateView();
        }
    }

    /// <summary>
    /// Turns on the gem, gold and exp widgets only for positive amounts, hides their inner content
    /// and writes the amounts. Exp here uses TotalExpAmount, while the tile list uses
    /// ExpAmountToDisplay.
    /// </summary>
    private void UpdateCurencies()
    {
        currenciesVisible = 0;
        currenciesContainer.
            SetActive(chestParameters.GemAmountToDisplay > 0 ||
                      chestParameters.GoldAmountToDisplay > 0 ||
                      chestParameters.TotalExpAmount > 0);

        gemsAnimator.gameObject.SetActive(chestParameters.GemAmountToDisplay > 0);
        if (chestParameters.GemAmountToDisplay > 0)
        {
            gemsContent.SetActive(false);
            gemsAmountLabel.text = chestParameters.GemAmountToDisplay.ToString();
            currenciesVisible++;
        }

        goldAnimator.gameObject.SetActive(chestParameters.GoldAmountToDisplay > 0);
        if (chestParameters.GoldAmountToDisplay > 0)
        {
            goldContent.SetActive(false);
            goldsAmountLabel.text = chestParameters.GoldAmountToDisplay.ToString();
            currenciesVisible++;
        }

        expAnimator.gameObject.SetActive(chestParameters.TotalExpAmount > 0);
        if (chestParameters.TotalExpAmount > 0)
        {
            expContent.SetActive(false);
            expAmountLabel.text = chestParameters.TotalExpAmount.ToString();
            currenciesVisible++;
        }
    }

    /// <summary>
    /// Shows the localised tap prompt and lets the next click close the screen.
    /// </summary>
    private void Continue()
    {
        PersistentSingleton<GUICommon>.instance.tapTextContext.
            ShowTapText(LocalizationService.Instance.Get("CHEST_TAP_TO_CONTINUE"));
        canContinue = true;
    }
}
