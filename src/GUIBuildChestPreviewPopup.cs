/*
 * Fills a popup that previews a chest's contents from its ChestInitData and then shows it.
 * ShowPreview stores the data, sets the localized name and the icon, and runs CalculateContentInfo
 * before Show, so every bound property is set when the popup opens. CalculateContentInfo splits
 * the chest's rarity entries in two. Entries with a drop chance of at least 1 add to the card
 * count range and each get a line in CardsText. The rest are passed to GetCardsChanceText, which
 * joins their names into one localized chance sentence.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using Foundation;

using Core.Enums;
using Core.InitData;

public class GUIBuildChestPreviewPopup : GUIBasePopupWindow
{
	private const string CARDS_KEY = "SHOP_CHEST_CONFIRMATION_CARDS";
	private const string CHANCE_KEY = "SHOP_CHEST_CONFIRMATION_CHANCE";
	private const string CHANCE_AND_KEY = "SHOP_CHEST_CONFIRMATION_CHANCE_AND";
	private const string CHEST_NAME_BASE = "SHOPCHEST";

	private ChestInitData chestInitData;

	private Sprite spriteIcon;
	public Sprite SpriteIcon
	{
		get { return spriteIcon; }
		set { spriteIcon = value; NotifyProperty("SpriteIcon", SpriteIcon); }
	}

	private string itemName;
	public string ItemName
	{
		get { return itemName; }
		set { itemName = value; NotifyProperty("ItemName", ItemName); }
	}

	private string cardsRange;
	public string CardsRange
	{
		get { return cardsRange; }
		set { cardsRange = value; NotifyProperty("CardsRange", CardsRange); }
	}

	private string goldRange;
	public string GoldRange
	{
		get { return goldRange; }
		set { goldRange = value; NotifyProperty("GoldRange", GoldRange); }
	}

	private string cardsText;
	public string CardsText
	{
		get { return cardsText; }
		set { cardsText = value; NotifyProperty("CardsText", CardsText); }
	}

	private string cardChancesText;
	public string CardChancesText
	{
		get { return cardChancesText; }
		set { cardChancesText = value; NotifyProperty("CardChancesText", CardChancesText); }
	}


	public void ShowPreview(ChestInitData chestData)
	{
		chestInitData = chestData;

		// The name key uses the upper-cased code name, but the sprite lookup below uses the code
		// name as stored, so the two keys can differ in case.
		string key = CHEST_NAME_BASE + chestInitData.chestCodeName.ToUpper();
		ItemName = LocalizationService.Instance.Get("SHOP_ITEM_" + key);
		SpriteIcon = GUIBuild.instance.AssetList.GetSprite("ShopChest"+chestInitData.chestCodeName);

		CalculateContentInfo();

		Show();
	}

	private void CalculateContentInfo()
	{
		GoldRange = string.Format("{0}-{1}", chestInitData.goldMin, chestInitData.goldMax);

		List<RarityToCountMinMax> rarityCounts = chestInitData.raritiesCounts;
		List<Rarity> cardRarityText = new List<Rarity>();
		// These totals cover only the guaranteed entries; with none of those, CardsRange reads
		// "0-0".
		int minCards = 0, maxCards = 0;
		StringBuilder cardBuilder = new StringBuilder();
		for (int i = 0; i < rarityCounts.Count; i++)
		{
			// Having a 1f chance means that the player will get all the cards of the given rarity.
			if (rarityCounts[i].dropChance >= 1f)
			{
				// Each entry is drawn draws times, so its bounds scale by draws: countMin 2,
				// countMax 4 and draws 3 add 6 to the minimum and 12 to the maximum.
				minCards += rarityCounts[i].countMin * rarityCounts[i].draws;
				maxCards += rarityCounts[i].countMax * rarityCounts[i].draws;

				// A fixed count shows countMax multiplied by draws, so this line matches the
				// total added above.
				if (rarityCounts[i].countMin == rarityCounts[i].countMax)
				{
					cardBuilder.Append(
							string.Format(LocalizationService.Instance.Get(CARDS_KEY), rarityCounts[i].countMax*rarityCounts[i].draws,
											GUIManager.FormatRarity(rarityCounts[i].rarity, rarityCounts[i].rarity.ToString()))
					);
				}
				else
				{
					cardBuilder.Append(
							string.Format(LocalizationService.Instance.Get(CARDS_KEY),
											string.Format("{0}-{1}", rarityCounts[i].countMin*rarityCounts[i].draws, rarityCounts[i].countMax*rarityCounts[i].draws),
											GUIManager.FormatRarity(rarityCounts[i].rarity, rarityCounts[i].rarity.ToString()))
					);
				}

				cardBuilder.Append("\n");
			}
			else
			{
				// Rarities below certainty get no count; only their names appear in the chance
				// sentence.
				cardRarityText.Add(rarityCounts[i].rarity);
			}
		}

		// Always written as min-max, even when both totals are equal.
		CardsRange = string.Format("{0}-{1}", minCards, maxCards);
		CardsText = cardBuilder.ToString();
		CardChancesText = GetCardsChanceText(cardRarityText);
	}

	private string GetCardsChanceText(List<Rarity> rarities)
	{
		StringBuilder builder = new StringBuilder();

		// Joins names as "A", "A AND B" or "A, B AND C": the first is plain, middle ones get a
		// comma, and the last of two or more gets the localized conjunction.
		for (int i = 0; i < rarities.Count; i++)
		{
			if (i == rarities.Count - 1 && rarities.Count != 1)
			{
				builder.Append(string.Format(" {0} {1}", LocalizationService.Instance.Get(CHANCE_AND_KEY), GUIManager.FormatRarity(rarities[i], rarities[i].ToString())));
			}
			else if (i > 0 && i != rarities.Count - 1 && rarities.Count != 1)
			{
				builder.Append(string.Format(", {0}", GUIManager.FormatRarity(rarities[i], rarities[i].ToString())));
			}
			else
			{
				builder.Append(GUIManager.FormatRarity(rarities[i], rarities[i].ToString()));
			}
		}

		// An empty list gives an empty string instead of the wrapping sentence.
		return rarities.Count == 0 ? string.Empty : string.Format(LocalizationService.Instance.Get(CHANCE_KEY), builder.ToString());
	}
}
