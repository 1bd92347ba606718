// Stand-in for UnityEngine.Analytics (Unity Analytics): events are accepted and kept in memory (the last ones, for
// tests to read), never sent anywhere.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok = 0,
		NotInitialized = 1,
		AnalyticsDisabled = 2,
		TooManyItems = 3,
		SizeLimitReached = 4,
		TooManyRequests = 5,
		InvalidData = 6,
		UnsupportedPlatform = 7,
	}

	public static class Analytics
	{
		const int Kept = 100;

		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> LastEvents = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static bool enabled = true;

		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, null);
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (!enabled) return AnalyticsResult.AnalyticsDisabled;
			if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
			LastEvents.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName,
				eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData)));
			// Only the newest 100 events stay in LastEvents, oldest dropped first; the data is
			// copied, so later edits by the caller do not show.
			if (LastEvents.Count > Kept) LastEvents.RemoveAt(0);
			return AnalyticsResult.Ok;
		}
	}
}
