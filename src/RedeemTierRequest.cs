using GameSparks.Api.Responses;

/// <summary>
/// Backend "RedeemTier": claims the reward of one tier of a tier-spending event.
/// </summary>
public class RedeemTierRequest : Request
{
	public RedeemTierRequest(string tierSpendingId, int tierId) : base("RedeemTier")
	{
		AddAttribute("tierSpendingId", tierSpendingId);
		AddAttribute("tierId", tierId);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
