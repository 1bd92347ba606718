/*
 * Shows a chest pack in the build shop and derives its texts from the chest's init data. The
 * constructor stores the chest data, computes the range of guaranteed cards and a sentence naming
 * the rarities that only drop by chance, then formats the item name by chest rarity. Both texts
 * are notifying properties for data binding. The image is loaded from the asset list using the
 * shop item's own name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.Enums;
using Core.InitData;
using Foundation;
using UnityEngine;

/// <summary>
/// GUI build chest shop item.
/// </summary>
public class GUIBuildChestShopItem : GUIBuildShopItem
{
    #region Private Fields

    private string cardsAmount;

    private PackSize packSize;
    private ChestInitData chestData;
    private const int cardsCountLines = 4;
    private string cardsRange;
    private string cardChancesText;

    #endregion

    #region Public Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="data">Data.</param>
    /// <param name="category">Category.</param>
    /// <param name="isShownInBundle">True if item is shown in bundle, false otherwise.</param>
    public GUIBuildChestShopItem(ShopItemChest data, ShopCategoryViewModel category, bool isShownInBundle = false)
        : base(data, category, isShownInBundle)
    {
        // This must be assigned before GenerateCardsAmount, which reads the field rather than its
        // argument.
        chestData = data.chestInitData;

        GenerateCardsAmount(data);

        packSize = data.packSize;
        LayoutElementHeight = isShownInBundle ? GUIBuildShopItem.chestsAndCardsBundleItemHeight : GUIBuildShopItem.chestsAndCardsShopItemHeight;
        // The rarity formatting is applied to the name the base constructor already set.
        ItemName = GUIManager.FormatRarity(chestData.chestRarity, ItemName);
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets the cards amount.
    /// </summary>
    /// <value>The cards amount.</value>
    public string CardsAmount
    {
        get
        {
            return cardsAmount;
        }

        set
        {
            cardsAmount = value;
            NotifyProperty("CardsAmount", CardsAmount);
        }
    }

    public string CardsRange
    {
        get
        {
            return cardsRange;
        }

        set
        {
            cardsRange = value;
            NotifyProperty("CardsRange", CardsRange);
        }
    }

    public string CardChancesText
    {
        get
        {
            return cardChancesText;
        }

        set
        {
            cardChancesText = value;
            NotifyProperty("CardChancesText", CardChancesText);
        }
    }

    public ChestInitData ChestData
    {
        get
        {
            return chestData;
        }
    }

    #endregion

    #region Overriden Methods

    protected override void UpdateImage()
    {
        iconName = shopItemData.name;
        Image = GUIBuild.instance.AssetList.GetSprite(iconName);
        // The large icon reuses the same sprite as the normal one.
        largeIcon = Image;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Generates the cards amount.
    /// </summary>
    /// <param name="data">Data.</param>
    private void GenerateCardsAmount(ShopItemChest data)
    {
        var cardAmountsBuilder = new StringBuilder();

        List<RarityToCountMinMax> raritiesCounts = chestData.raritiesCounts;
        List<Rarity> chancedRarities = new List<Rarity>();

        int sumMin = 0;
        int sumMax = 0;

        // Entries with a dropChance of 1 or more count as guaranteed, so their counts times draws
        // add to the range. For example, countMin 2 and countMax 4 with 1 draw, plus countMin 1
        // and countMax 1 with 3 draws, gives 5 and 7, shown as "5-7". Entries with a lower chance
        // are only listed by rarity.
        for (int i = 0; i < raritiesCounts.Count; i++)
        {
            if (raritiesCounts[i].dropChance >= 1f)
            {
                sumMin += raritiesCounts[i].countMin * raritiesCounts[i].draws;
                sumMax += raritiesCounts[i].countMax * raritiesCounts[i].draws;
            }
            else
            {
                chancedRarities.Add(raritiesCounts[i].rarity);
            }
        }

        CardsRange = string.Format("{0}-{1}", sumMin, sumMax);

        StringBuilder chanceStringBuilder = new StringBuilder();

        // The first rarity is appended bare, middle ones get ", B" and the last gets " <and> C"
        // using the localized conjunction. One rarity yields "A", two yield "A and B" and three
        // yield "A, B and C".
        for (int i = 0; i < chancedRarities.Count; i++)
        {
            if ((i == chancedRarities.Count - 1) && (chancedRarities.Count != 1))
            {
                chanceStringBuilder.Append(string.Format(" {0} {1}", LocalizationService.Instance.Get("SHOP_CHEST_CONFIRMATION_CHANCE_AND"), chancedRarities[i]));
            }
            else if ((i > 0) && (i != chancedRarities.Count - 1) && chancedRarities.Count != 1)
            {
                chanceStringBuilder.Append(string.Format(", {0}", chancedRarities[i]));
            }
            else
            {
                chanceStringBuilder.Append(chancedRarities[i]);
            }
        }

        // With no chance-based rarities the text is empty; otherwise the joined list fills the
        // localized chance format.
        CardChancesText = chancedRarities.Count > 0 ? string.Format(LocalizationService.Instance.Get("SHOP_CHEST_CONFIRMATION_CHANCE"), chanceStringBuilder.ToString()) : string.Empty;
    }
    #endregion

}
