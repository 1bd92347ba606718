// Stand-in for the Google Universal Analytics plugin for Unity: the global Analytics component (Init) and its static
// hit sender Analytics.gua, as RealtimeAnalyticsManager calls them. Hits are accepted and the last ones kept in
// memory (GoogleUniversalAnalytics.Hits) with the tracking id, client id and queued custom dimensions; nothing is
// sent. (The global name wins over the UnityEngine.Analytics namespace in every file of the game.)
using System.Collections.Generic;
using UnityEngine;

public class Analytics : MonoBehaviour
{
	/// <summary>The hit sender, set up by Init (null before).</summary>
	public static GoogleUniversalAnalytics gua;

	public void Init(string trackingID, string appName, string appVersion, string clientID)
	{
		gua = new GoogleUniversalAnalytics(trackingID, appName, appVersion, clientID);
	}
}

public class GoogleUniversalAnalytics
{
	const int Kept = 100;

	readonly SortedDictionary<int, string> queuedDimensions = new SortedDictionary<int, string>();

	public GoogleUniversalAnalytics(string trackingID, string appName, string appVersion, string clientID)
	{
		TrackingID = trackingID;
		AppName = appName;
		AppVersion = appVersion;
		ClientID = clientID;
	}

	public string TrackingID { get; private set; }

	public string AppName { get; private set; }

	public string AppVersion { get; private set; }

	public string ClientID { get; private set; }

	/// <summary>The last hits, each as its parameters (hit type "t" and the rest, custom dimensions "cd1"...).</summary>
	public readonly List<Dictionary<string, string>> Hits = new List<Dictionary<string, string>>();

	/// <summary>The dimension goes with the next hit sent, then leaves the queue.</summary>
	public void addCustomDimensionToQueue(int index, string value)
	{
		queuedDimensions[index] = value;
	}

	public void sendAppScreenHit(string screenName)
	{
		Send("screenview", "cd", screenName);
	}

	public void sendEventHit(string eventCategory, string eventAction, string eventLabel, int eventValue)
	{
		Send("event", "ec", eventCategory, "ea", eventAction, "el", eventLabel, "ev", eventValue.ToString());
	}

	public void sendTransactionHit(string transactionID, string affiliation, double revenue, double shipping, double tax, string currencyCode)
	{
		Send("transaction", "ti", transactionID, "ta", affiliation, "tr", Number(revenue), "ts", Number(shipping), "tt", Number(tax), "cu", currencyCode);
	}

	public void sendItemHit(string transactionID, string itemName, double price, int quantity, string itemCode, string itemCategory, string currencyCode)
	{
		Send("item", "ti", transactionID, "in", itemName, "ip", Number(price), "iq", quantity.ToString(), "ic", itemCode, "iv", itemCategory, "cu", currencyCode);
	}

	public void sendExceptionHit(string description, bool isFatal)
	{
		Send("exception", "exd", description, "exf", isFatal ? "1" : "0");
	}

	static string Number(double value)
	{
		return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	void Send(string hitType, params string[] namesAndValues)
	{
		var hit = new Dictionary<string, string>();
		hit["t"] = hitType;
		hit["tid"] = TrackingID;
		hit["cid"] = ClientID;
		hit["an"] = AppName;
		hit["av"] = AppVersion;
		for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
		{
			hit[namesAndValues[i]] = namesAndValues[i + 1];
		}
		foreach (var dimension in queuedDimensions)
		{
			hit["cd" + dimension.Key] = dimension.Value;
		}
		queuedDimensions.Clear();
		Hits.Add(hit);
		if (Hits.Count > Kept)
		{
			Hits.RemoveAt(0);
		}
	}
}
