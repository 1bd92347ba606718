/*
 * Requests validation of a watched rewarded video ad. On success it records analytics, increments
 * the user's daily count, and stamps the last-watched time as a UTC string with a literal T and Z.
 */
using UnityEngine;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Api.Messages;
using GameSparks.Core;
using ZenleRix;

public class ValidateRewardedVideoAdRequest : Request
{
    public ValidateRewardedVideoAdRequest()
        : base("ValidateRewardedVideoAd")
    {
       
    }
    protected override void SuccessCallback(LogEventResponse response)
    {
        AnalyticsManager.RegisterAnalyticsEventInstance(eventKey);
        PersistentSingleton<BackendServices>.instance.User.UsedDailyRewardedVideoAds++;
        PersistentSingleton<BackendServices>.instance.User.LastWatchedRewardedVideoAdDate = TimeManager.CurrentUTCTime.ToString("yyyy-MM-dd\\THH:mm:ss.fff\\Z");
        base.SuccessCallback(response);
    }
}
