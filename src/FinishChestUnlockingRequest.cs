using GameSparks.Api.Responses;

/// <summary>
/// Backend "FinishChestUnlocking": ends the unlock of the chest in this slot once its time is up; its goblin is
/// free again.
/// </summary>
public class FinishChestUnlockingRequest : Request
{
	private readonly int chestId;

	public FinishChestUnlockingRequest(int chestId) : base("FinishChestUnlocking")
	{
		this.chestId = chestId;
		AddAttribute("chestId", chestId);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		User.LocalUser.ChestGoblins.ForEach(goblin => { if (goblin.workingAtChest == chestId) goblin.workingAtChest = -1; });
		base.SuccessCallback(response);
	}
}
