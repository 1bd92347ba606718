/*
 * Fills a shop purchase confirmation popup with a chest's contents: the gold range, the total card
 * range, one line per guaranteed rarity and a sentence naming the rarities that can only drop by
 * chance. Show first checks that the item is a chest, then lets the base window set up the shared
 * price and description fields before caching the chest data and building the text.
 * CalculateContentInfo reads the cached chest data, so it must run after Show has stored it. Each
 * property setter raises NotifyProperty so the bound view refreshes.
 */
using Core.InitData;
using Foundation;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Core.Enums;

public class GUIBuildShopChestConfirmationWindow : GUIBuildShopConfirmationWindow
{
    /// <summary>
    /// Localization keys. The cards entry formats {0} as a count or range and {1} as the rarity
    /// name. The chance entry wraps the joined list of chance-only rarities, and the "and" entry is
    /// the word placed before the last rarity in that list.
    /// </summary>
    private const string CARDS_KEY = "SHOP_CHEST_CONFIRMATION_CARDS";
    private const string CHANCE_KEY = "SHOP_CHEST_CONFIRMATION_CHANCE";
    private const string CHANCE_AND_KEY = "SHOP_CHEST_CONFIRMATION_CHANCE_AND";

    #region Properties

    private string itemName;
    public string ItemName
    {
        get { return this.itemName; }
        set
        {
            this.itemName = value;
            NotifyProperty("ItemName", this.ItemName);
        }
    }

    private string cardsRange;
    public string CardsRange
    {
        get { return this.cardsRange; }
        set
        {
            this.cardsRange = value;
            NotifyProperty("CardsRange", this.CardsRange);
        }
    }

    private string goldRange;
    public string GoldRange
    {
        get { return this.goldRange; }
        set
        {
            this.goldRange = value;
            NotifyProperty("GoldRange", this.GoldRange);
        }
    }

    private string cardsText;
    public string CardsText
    {
        get { return this.cardsText; }
        set
        {
            this.cardsText = value;
            NotifyProperty("CardsText", this.CardsText);
        }
    }

    private string cardChancesText;
    public string CardChancesText
    {
        get { return this.cardChancesText; }
        set
        {
            this.cardChancesText = value;
            NotifyProperty("CardChancesText", this.CardChancesText);
        }
    }

    #endregion

    private ShopItemChest shopItemChest;
    private ChestInitData chestInitData;

    /// <summary>
    /// The type check comes before base.Show, so for a non-chest item the error is logged and no
    /// part of the window is shown or filled in.
    /// </summary>
    public override void Show(GUIBuildShopItem shopItem, System.Action onPurchaseCompleted = null)
    {
        if (shopItem.ShopItemData.ItemType != ShopItemType.Chest)
        {
            Debug.LogError("Trying to show GUIBuildShopChestConfirmationWindow for non shield item! ITem type: " + shopItem.ShopItemData.ItemType);
            return;
        }
        base.Show(shopItem, onPurchaseCompleted);

        shopItemChest = (ShopItemChest)shopItem.ShopItemData;
        this.chestInitData = shopItemChest.chestInitData;

        // Shows the item name styled by the chest's rarity.
        this.ItemName = GUIManager.FormatRarity(chestInitData.chestRarity, shopItem.ItemName);

        CalculateContentInfo();
    }

    /// <summary>
    /// Guaranteed rarities are those with dropChance of at least 1; their counts go into the card
    /// totals and the per-rarity lines. Every other rarity is only listed by name in the chance
    /// sentence.
    /// </summary>
    private void CalculateContentInfo()
    {
        this.GoldRange = string.Format("{0}-{1}", shopItemChest.chestInitData.goldMin, shopItemChest.chestInitData.goldMax);

        StringBuilder sb;
        List<RarityToCountMinMax> raritiesCounts = this.chestInitData.raritiesCounts;
        List<Core.Enums.Rarity> chancesRarities = new List<Core.Enums.Rarity>();
        int cardsMin = 0;
        int cardsMax = 0;

        sb = new StringBuilder();
        for (int i = 0; i < raritiesCounts.Count; i++)
        {
            if (raritiesCounts[i].dropChance >= 1f)
            {
                // Each range end is multiplied by draws. For example, countMin 2, countMax 4 and
                // draws 3 add 6 to cardsMin and 12 to cardsMax.
                cardsMin += raritiesCounts[i].countMin * raritiesCounts[i].draws;
                cardsMax += raritiesCounts[i].countMax * raritiesCounts[i].draws;

                // A fixed count shows as one number, for example 2 times 3 draws gives "6".
                // Otherwise it shows a range such as "6-12".
                if (raritiesCounts[i].countMin == raritiesCounts[i].countMax)
                {
                    sb.Append(string.Format(LocalizationService.Instance.Get(CARDS_KEY), raritiesCounts[i].countMax * raritiesCounts[i].draws, GUIManager.FormatRarity(raritiesCounts[i].rarity, raritiesCounts[i].rarity.ToString())));
                }
                else
                {
                    sb.Append(string.Format(LocalizationService.Instance.Get(CARDS_KEY), string.Format("{0}-{1}", raritiesCounts[i].countMin * raritiesCounts[i].draws, raritiesCounts[i].countMax * raritiesCounts[i].draws), GUIManager.FormatRarity(raritiesCounts[i].rarity, raritiesCounts[i].rarity.ToString())));
                }
                sb.Append("\n");
            }
            else
            {
                chancesRarities.Add(raritiesCounts[i].rarity);
            }
        }

        // Only guaranteed rarities count toward this range. With no guaranteed entries it reads
        // "0-0".
        this.CardsRange = string.Format("{0}-{1}", cardsMin, cardsMax);

        this.CardsText = sb.ToString();

        sb = new StringBuilder();
        // Joins the chance-only rarities into a list. The first and any lone item are appended
        // plainly, middle items get a ", " prefix, and the last of two or more gets " and ". For
        // example, Rare, Epic, Legendary becomes "Rare, Epic and Legendary", and Rare, Epic
        // becomes "Rare and Epic".
        for (int i = 0; i < chancesRarities.Count; i++)
        {
            if (i == chancesRarities.Count - 1 && chancesRarities.Count != 1)
                sb.Append(string.Format(" {0} {1}", LocalizationService.Instance.Get(CHANCE_AND_KEY), GUIManager.FormatRarity(chancesRarities[i], chancesRarities[i].ToString())));
            else
                if (i > 0 && i != chancesRarities.Count - 1 && chancesRarities.Count != 1)
                    sb.Append(string.Format(", {0}", GUIManager.FormatRarity(chancesRarities[i], chancesRarities[i].ToString())));
                else
                    sb.Append(GUIManager.FormatRarity(chancesRarities[i], chancesRarities[i].ToString()));
        }

        // When no rarity is chance-only, the chance sentence is left empty instead of being
        // formatted around an empty list.
        this.CardChancesText = chancesRarities.Count != 0 ? string.Format(LocalizationService.Instance.Get(CHANCE_KEY), sb.ToString()) : string.Empty;
    }
}
