/// <summary>
/// Backend "StartChestUnlocking": starts the unlock timer of the chest in this slot.
/// </summary>
public class StartChestUnlockingRequest : Request
{
	public StartChestUnlockingRequest(int chestId) : base("StartChestUnlocking")
	{
		AddAttribute("chestId", chestId);
	}
}
