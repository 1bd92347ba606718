/*
 * Builds a ClaimAchievementReward request for one achievement tier. On success it records
 * analytics and sets the economy target to that tier.
 */
using Newtonsoft.Json;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class ClaimAchievementRewardRequest : Request
{
    private string achievementId;
    /// <summary>
    /// Kept with the id so the success callback can name the tier.
    /// </summary>
    private int tierStage;

    public ClaimAchievementRewardRequest(string achievementId, int tierStage) : base("ClaimAchievementReward")
    {
        this.achievementId = achievementId;
        this.tierStage = tierStage;
        AddAttribute("achievementId", achievementId);
        AddAttribute("tierStage", tierStage);
    }
    protected override void SuccessCallback(LogEventResponse response)
    {
        AnalyticsManager.RegisterAnalyticsEventInstance(eventKey, null, null);
        // For example, achievement "A1" with tierStage 2 sets the target "A1_2".
        AnalyticsManager.CurrentEconTarget = achievementId + "_" + tierStage;

        base.SuccessCallback(response);
    }
}
