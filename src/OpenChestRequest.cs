using GameSparks.Api.Responses;

/// <summary>
/// Backend "OpenChest": opens the chest in this slot, once unlocked or at once for gems
/// (forceOpenByGems); its rewards come back as changes of the user. The slot is empty then, and a goblin that
/// worked on the chest is free.
/// </summary>
public class OpenChestRequest : Request
{
	private readonly int chestId;
	private readonly bool forceOpenByGems;

	public OpenChestRequest(int chestId, bool forceOpenByGems) : base("OpenChest")
	{
		this.chestId = chestId;
		this.forceOpenByGems = forceOpenByGems;
		AddAttribute("chestId", chestId);
		AddAttribute("forceOpenByGems", forceOpenByGems);
	}

	/// <summary>
	/// A chest opened for gems is reported as an instant open.
	/// </summary>
	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(forceOpenByGems ? "OpenChestInstant" : eventKey);
		User.LocalUser.Chests[chestId] = null;
		User.LocalUser.ChestGoblins.ForEach(goblin => { if (goblin.workingAtChest == chestId) goblin.workingAtChest = -1; });
		base.SuccessCallback(response);
	}
}
