/// <summary>
/// Kind of a shop item (ShopItemInitData.itemType); each ShopItem subclass reports one.
/// </summary>
public enum ShopItemType
{
	Chest,
	Card,
	Resource,
	PVPShield,
	Goblin,
	DragonAutoRespawn,
	Hero,
	Bundle,
	ShopChestBundle
}
