/// <summary>
/// Backend "AttachItemToHeroInventory": puts an item card on a hero.
/// </summary>
public class AttachItemToHeroInventoryRequest : Request
{
	public AttachItemToHeroInventoryRequest(string heroPackageName, string itemCodeName) : base("AttachItemToHeroInventory")
	{
		AddAttribute("heroPackageName", heroPackageName);
		AddAttribute("itemCodeName", itemCodeName);
	}
}
