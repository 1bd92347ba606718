/// <summary>
/// Backend "UnattachItemFromHeroInventory": takes an item card off a hero.
/// </summary>
public class UnattachItemFromHeroInventoryRequest : Request
{
	public UnattachItemFromHeroInventoryRequest(string heroPackageName, string itemCodeName) : base("UnattachItemFromHeroInventory")
	{
		AddAttribute("heroPackageName", heroPackageName);
		AddAttribute("itemCodeName", itemCodeName);
	}
}
