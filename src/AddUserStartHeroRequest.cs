using GameSparks.Api.Responses;

/// <summary>
/// Backend "AddUserStartHero": the hero the new player chose; the hero card comes back as a card
/// change of the user.
/// </summary>
public class AddUserStartHeroRequest : Request
{
	public AddUserStartHeroRequest(string heroCardCodeName) : base("AddUserStartHero")
	{
		AddAttribute("heroCardCodeName", heroCardCodeName);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
