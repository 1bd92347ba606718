/// <summary>
/// Backend "FinishChestUnlocking": ends the unlock of the chest in this slot once its time is up.
/// </summary>
public class FinishChestUnlockingRequest : Request
{
	public FinishChestUnlockingRequest(int chestId) : base("FinishChestUnlocking")
	{
		AddAttribute("chestId", chestId);
	}
}
