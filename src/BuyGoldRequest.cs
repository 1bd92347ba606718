using GameSparks.Api.Responses;

/// <summary>
/// Backend "BuyGold": trades gems for gold; the gold the client expects is sent so the server can
/// refuse a stale price.
/// </summary>
public class BuyGoldRequest : Request
{
	public BuyGoldRequest(int gemsToSpent, int expectedGold) : base("BuyGold")
	{
		AddAttribute("gemsToSpent", gemsToSpent);
		AddAttribute("expectedGold", expectedGold);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
