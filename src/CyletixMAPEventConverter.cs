/*
 * Translates an analytics event type into the event name string sent to the external analytics
 * service, using a fixed static table. A type with no entry logs an error and yields null. Both
 * Activity and MainDownloadHearthbeat map to the same name.
 */
using System.Collections.Generic;
using Core.Enums;
using UnityEngine;

public static class CyletixMAPEventConverter
{
    private static readonly Dictionary<AnalyticsEventType, string> eventType2nexonEvent = new Dictionary<AnalyticsEventType, string>
    {
        {AnalyticsEventType.Progress, "progression_f" },
        {AnalyticsEventType.Funnel, "funnel_f" },
        {AnalyticsEventType.Activity, "activity_f" },
        {AnalyticsEventType.Challenge, "challenge_f" },
        {AnalyticsEventType.ChallengeStats, "challenge_stats_f" },
        {AnalyticsEventType.User, "user_f" },
        {AnalyticsEventType.Error, "error_f" },
        {AnalyticsEventType.EconSource, "econ_source_f" },
        {AnalyticsEventType.EconSink, "econ_sink_f" },
        {AnalyticsEventType.DeviceStats, "device_stats_f" },
        {AnalyticsEventType.UserSnapshot, "snapshot_f" },
        {AnalyticsEventType.ClanEvent, "social_group_f" },
        {AnalyticsEventType.MainDownloadHearthbeat, "activity_f" }
    };

    public static string ConvertToCyletixEvent(AnalyticsEventType eventType)
    {
        string cyletixEventName = null;
        // TryGetValue leaves the out value as null on a miss, but null is also returned explicitly
        // after logging.
        if(!eventType2nexonEvent.TryGetValue(eventType, out cyletixEventName))
        {
            Debug.LogError("Unable to find mapping for event " + eventType);
            return null;
        }

        return cyletixEventName;
    }
}
