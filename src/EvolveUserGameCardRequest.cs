using GameSparks.Api.Responses;

/// <summary>
/// Backend "EvolveUserGameCard": evolves a card; the new card and costs come back as changes of the
/// user.
/// </summary>
public class EvolveUserGameCardRequest : Request
{
	public EvolveUserGameCardRequest(string cardCodeName) : base("EvolveUserGameCard")
	{
		AddAttribute("cardCodeName", cardCodeName);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
