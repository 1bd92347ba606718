/*
 * Fills one card in the sets info popup from a game card. It shows the card face without the
 * experience bar, a bonus icon chosen by the item's bonus type, and the item's in-set bonus as a
 * percentage.
 */
using Core;
using UIPro;
using UnityEngine;

using System.Text;
using Core.Enums;
using Foundation.Tasks;

public class GUIBuildHeroInventoryItemSetsInfoWindowCard : MonoBehaviour
{
    public GUICardBase cardBase;
    public ProImage bonusIcon;
    public TMPro.TextMeshProUGUI bonusText;

    public void Intialize(GameCard gc)
    {
        cardBase.UpdateWithGameCard(gc, false, true);
        cardBase.SetExpProgressVisibility(false);
        float sourceBonus = gc.InventoryItemInitData.bonus;
        // The in-set bonus is the base bonus times inSetBonusFactor. For example, 0.05 × 1.5 gives
        // 0.075, displayed as roughly +7.5% after rounding and multiplying by 100.
        float setBonus = sourceBonus * gc.InventoryItemInitData.inSetBonusFactor;
        StringBuilder bonusTextBuilder = new StringBuilder();
        bonusTextBuilder.Append("+");
        bonusTextBuilder.Append(GameMath.RoundFloat(setBonus, 4) * 100);
        bonusTextBuilder.Append("%");

        InventoryItemBonusType ibt = gc.InventoryItemInitData.bonusType;
        switch (ibt)
        {
            case InventoryItemBonusType.HeroDMGPercBonus:
                bonusIcon.sprite = AssetPool.Load<Sprite>("IconHeroDmg", AssetType.ItemBonusIcons);
                break;
            case InventoryItemBonusType.HeroHPPercBonus:
                bonusIcon.sprite = AssetPool.Load<Sprite>("IconHeroHP", AssetType.ItemBonusIcons);
                break;
            case InventoryItemBonusType.UnitsDMGPercBonus:
                bonusIcon.sprite = AssetPool.Load<Sprite>("IconMinionDmg", AssetType.ItemBonusIcons);
                break;
            case InventoryItemBonusType.UnitsHPPercBonus:
                bonusIcon.sprite = AssetPool.Load<Sprite>("IconMinionHP", AssetType.ItemBonusIcons);
                break;
            default:
                // An unknown bonus type only logs an error; the icon keeps its previous sprite,
                // and the text is still set below.
                Debug.LogError("Unknown InventoryItemBonusType: " + ibt);
                break;
        }

        bonusText.text = bonusTextBuilder.ToString();
    }
}
