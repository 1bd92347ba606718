/*
 * Claims one triggered reward by its id; on success it records the request's analytics event, then
 * hands the answer on to the base callback.
 */
using GameSparks.Api.Responses;

/// <summary>
/// Backend "TriggerReceiveReward": claims a triggered reward.
/// </summary>
public class TriggerReceiveRewardRequest : Request
{
	public TriggerReceiveRewardRequest(string triggeredRewardId) : base("TriggerReceiveReward")
	{
		AddAttribute("triggeredRewardId", triggeredRewardId);
	}

	protected override void SuccessCallback(LogEventResponse response)
	{
		AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
		base.SuccessCallback(response);
	}
}
