/*
 * Builds a SetAchievementStage request for an achievement and tier stage and records an analytics
 * instance on success.
 */
using Newtonsoft.Json;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class SetAchievementStageRequest : Request
{
    public SetAchievementStageRequest(string achievementId, int tierStage) : base("SetAchievementStage")
    {
        AddAttribute("achievementId", achievementId);
        AddAttribute("tierStage", tierStage);
    }

    protected override void SuccessCallback(LogEventResponse response)
    {
        // Analytics is registered before base handling runs.
        AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
        base.SuccessCallback(response);
    }
}
