// Stand-in for the GameAnalytics SDK for Unity (GameAnalyticsSDK) as PerformanceAnalyticsManager calls it: custom
// dimensions, custom id, build, design and business events. Events are accepted and the last ones kept in memory
// (GameAnalytics.Events) for tests to read; nothing is sent.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
	public static class GameAnalytics
	{
		const int Kept = 100;

		/// <summary>The last events, each as its kind followed by its values, e.g. "design", "label", "1.5".</summary>
		public static readonly List<string[]> Events = new List<string[]>();

		public static string CustomDimension01 { get; private set; }

		public static string CustomDimension02 { get; private set; }

		public static string CustomDimension03 { get; private set; }

		public static string CustomId { get; private set; }

		public static void SetCustomDimension01(string customDimension)
		{
			CustomDimension01 = customDimension;
		}

		public static void SetCustomDimension02(string customDimension)
		{
			CustomDimension02 = customDimension;
		}

		public static void SetCustomDimension03(string customDimension)
		{
			CustomDimension03 = customDimension;
		}

		public static void SetCustomId(string customId)
		{
			CustomId = customId;
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Keep("design", eventName, eventValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Keep("business", currency, amount.ToString(), itemType, itemId, cartType);
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Keep("businessGooglePlay", currency, amount.ToString(), itemType, itemId, cartType, receipt, signature);
		}

		static void Keep(params string[] fields)
		{
			Events.Add(fields);
			if (Events.Count > Kept)
			{
				Events.RemoveAt(0);
			}
		}
	}
}

namespace GameAnalyticsSDK.Wrapper
{
	public static class GA_Wrapper
	{
		public static string Build { get; private set; }

		public static void SetBuild(string build)
		{
			Build = build;
		}
	}
}
