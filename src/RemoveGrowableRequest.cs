using GameSparks.Api.Responses;

/// <summary>
/// Backend "RemoveGrowable": clears the obstacle at this index of the user's growables list.
/// </summary>
public class RemoveGrowableRequest : Request
{
	public RemoveGrowableRequest(int growableListId) : base("RemoveGrowable")
	{
		AddAttribute("growableListId", growableListId);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
