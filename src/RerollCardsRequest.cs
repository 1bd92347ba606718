using GameSparks.Api.Responses;

/// <summary>
/// Backend "RerollCards": draws a new set of cards in the shop.
/// </summary>
public class RerollCardsRequest : Request
{
	public RerollCardsRequest() : base("RerollCards")
	{
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
