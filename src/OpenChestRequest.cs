using GameSparks.Api.Responses;

/// <summary>
/// Backend "OpenChest": opens the chest in this slot, once unlocked or at once for gems
/// (forceOpenByGems); its rewards come back as changes of the user.
/// </summary>
public class OpenChestRequest : Request
{
	private readonly bool forceOpenByGems;

	public OpenChestRequest(int chestId, bool forceOpenByGems) : base("OpenChest")
	{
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
		base.SuccessCallback(response);
	}
}
