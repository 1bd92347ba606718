/*
 * Contexts in which a shop promotion may be shown, with MainMenu as zero.
 */
using UnityEngine;

public enum ShopPromotionContextType
{
	MainMenu,
	AfterChestStolen,
	AfterItemBought,
	AfterPlayerLeveledUp,
	AfterBattle,
}
