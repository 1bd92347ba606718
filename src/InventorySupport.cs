/*
 * Applies a hero's inventory item bonuses to a PlayerAttacker. It first decides whether the items
 * form a full set, meaning exactly four non-null items that share one set code name. It then walks
 * every non-null item, multiplies the item's bonus by its in-set factor when the set is complete,
 * and sends the result to a setter chosen by bonus type. Unit bonuses overwrite a global factor on
 * the player, while hero bonuses add a permanent boost to the hero.
 */
using Core.Enums;
using Core.InGameModels;
using Core.InGameModels.Statistics;
using UnityEngine;
using Core.InitData;

public static class InventorySupport
{
	public static void SetInventoryBonusForPlayerAttacker(HeroInventory heroInventory, PlayerAttacker player)
	{
		if (heroInventory == null)
			return;

		var InvItemsList = heroInventory.GetInventoryItemsList();

		bool isInSet = InvItemsList.Count == 4;
		if (isInSet)
		{
			// An item with an empty set name is skipped in this comparison, and the next item's
			// name becomes the reference.
			string checkForSetCodeName = string.Empty;
			foreach (var item in InvItemsList)
			{
				if (item == null)
				{
					isInSet = false;
					break;
				}

				if (checkForSetCodeName.IsNullOrEmpty())
				{
					checkForSetCodeName = item.setCodeName;
				}
				else if (checkForSetCodeName != item.setCodeName)
				{
					isInSet = false;
					break;
				}
			}
		}

		foreach (var item in InvItemsList)
		{
			if (item == null)
				continue;

			// Example: bonus 0.1 with inSetBonusFactor 1.5 yields 0.15 in a full set, or 0.1
			// otherwise.
			var bonus = isInSet ? item.inSetBonusFactor : 1f;
			switch (item.bonusType)
			{
				case InventoryItemBonusType.HeroDMGPercBonus:
					SetHeroDMGPercBonus(item.bonus * bonus, player);
					break;
				case InventoryItemBonusType.HeroHPPercBonus:
					SetHeroHPPercBonus(item.bonus * bonus, player);
					break;

				case InventoryItemBonusType.UnitsDMGPercBonus:
					SetUnitsDmgPercBonus(item.bonus * bonus, player);
					break;
				case InventoryItemBonusType.UnitsHPPercBonus:
					SetUnitsHPPercBonus(item.bonus * bonus, player);
					break;
				default:
					Debug.LogError("Unknown InventoryItemBonusType: " + item.bonusType);
					break;
			}
		}
	}

	static void SetUnitsHPPercBonus(float value, PlayerAttacker player)
	{
		// The factor is assigned, not accumulated, so among items with the same unit bonus type
		// the last one processed decides it. A value of 0.15 gives a factor of 1.15.
		player.GlobalUnitsLifeFactor = 1 + value;
	}

	static void SetUnitsDmgPercBonus(float value, PlayerAttacker player)
	{
		player.GlobalUnitsDmgFactor = 1 + value;
	}

	static void SetHeroHPPercBonus(float value, PlayerAttacker player)
	{
		// The boost is the hero's current MaxLife times value and lasts indefinitely. Each item
		// adds its own boost.
		player.Hero.AddEntityBoost(new EntityBoost(player.Hero.MaxLife * value, true, BoostType.Life, float.PositiveInfinity, player.Hero, null, "ItemLifeBoost"));
	}

	static void SetHeroDMGPercBonus(float value, PlayerAttacker player)
	{
		player.Hero.AddEntityBoost(new EntityBoost(player.Hero.Attack * value, true, BoostType.Attack, float.PositiveInfinity, player.Hero, null, "ItemDMGBoost"));
	}
}
