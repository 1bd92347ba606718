using GameSparks.Api.Responses;

/// <summary>
/// Backend "CheckIfShouldGetFreeChest": the server decides whether a free chest is due; a granted
/// chest comes back as a chest change of the user.
/// </summary>
public class CheckIfShouldGetFreeChestRequest : Request
{
	public CheckIfShouldGetFreeChestRequest() : base("CheckIfShouldGetFreeChest")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
