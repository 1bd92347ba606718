/*
 * Builds a ClaimAchievementAllRewards request for one achievement and, on success, records
 * analytics and marks the achievement as the current economy target.
 */
using GameSparks.Api.Responses;
using GameSparks.Core;

public class ClaimAchievementAllRewardsRequest : Request
{
    /// <summary>
    /// Kept so the success callback can set the economy target.
    /// </summary>
    private string achievementId;

    public ClaimAchievementAllRewardsRequest(string achievementId) : base("ClaimAchievementAllRewards")
    {
        this.achievementId = achievementId;
        AddAttribute("achievementId", achievementId);
    }
    protected override void SuccessCallback(LogEventResponse response)
    {
        AnalyticsManager.RegisterAnalyticsEventInstance(eventKey, null, null);
        // Set after the event is registered and before base handling.
        AnalyticsManager.CurrentEconTarget = achievementId;
        base.SuccessCallback(response);
    }
}
