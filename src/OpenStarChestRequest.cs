using GameSparks.Api.Responses;

/// <summary>
/// Backend "OpenStarChest": opens the chest earned with campaign stars.
/// </summary>
public class OpenStarChestRequest : Request
{
	public OpenStarChestRequest() : base("OpenStarChest")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
