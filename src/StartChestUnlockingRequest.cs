using GameSparks.Api.Responses;

/// <summary>
/// Backend "StartChestUnlocking": starts the unlock timer of the chest in this slot; the chest's unlock starts at
/// the server's time (startUnlockDate) and a free goblin works on it.
/// </summary>
public class StartChestUnlockingRequest : Request
{
	private readonly int chestId;

	public StartChestUnlockingRequest(int chestId) : base("StartChestUnlocking")
	{
		this.chestId = chestId;
		AddAttribute("chestId", chestId);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		User.LocalUser.Chests[chestId].startUnlockDate = response.ScriptData.GetString("startUnlockDate");
		User.LocalUser.ChestGoblins.Find(goblin => goblin.workingAtChest == -1).workingAtChest = chestId;
		base.SuccessCallback(response);
	}
}
