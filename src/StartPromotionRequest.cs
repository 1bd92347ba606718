using GameSparks.Api.Responses;

/// <summary>
/// Backend "StartPromotion": starts a promotion for the user and yields its start time as the
/// server stored it.
/// </summary>
public class StartPromotionRequest : RequestWithOutput<string>
{
	public StartPromotionRequest(string promotionId) : base("StartPromotion")
	{
		AddAttribute("promotionId", promotionId);
	}

	protected override string Response(LogEventResponse response)
	{
		return response.ScriptData.GetString("pendingStartDate");
	}
}
