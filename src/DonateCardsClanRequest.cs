using GameSparks.Api.Responses;

/// <summary>
/// Backend "DonateCardsClan": gives cards to a clan member who asked for them and yields how
/// many were given.
/// </summary>
public class DonateCardsClanRequest : RequestWithOutput<int>
{
	public DonateCardsClanRequest(string memberTargetId, int countToDonate) : base("DonateCardsClan")
	{
		AddAttribute("memberTargetId", memberTargetId);
		AddAttribute("countToDonate", countToDonate);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}

	protected override int Response(LogEventResponse response)
	{
		return response.ScriptData.GetInt("donatedCards").Value;
	}
}
