/// <summary>
/// The view the interface is in, as GUIManager reports it (onViewChanged). None is the idle view.
/// </summary>
public enum GUIViewType
{
	None,
	SHOP_CARDS,
	SHOP_HEROES,
	SHOP_CHESTS,
	SHOP_OTHER,
	SHOP_RESOURCES,
	CARDS_COLLECTION,
	CARDS_COLLECTION_COMPARE,
	CARDS_COLLECTION_CHANGE,
	GUARDIAN_WINDOW
}
