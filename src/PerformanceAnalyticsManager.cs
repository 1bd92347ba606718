/*
 * Collects performance samples as counts and sums keyed by "dataType:key", and reports them as
 * GameAnalytics design events. Samples go either to the persistent main set, which is saved to and
 * loaded from player prefs, or to a temporary set that is sent and replaced on each send. Sources
 * are timed captures, network stats recorded once geography data exists, and every database
 * response. Sends are throttled to one per 30 seconds unless forced, and happen on level load and
 * on quit. The class also sets the GameAnalytics user id, build and custom dimensions, and reports
 * purchases.
 */
using Newtonsoft.Json;
using GameSparks.Api.Responses;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PerformanceAnalyticsManager : PersistentSingleton<PerformanceAnalyticsManager> {
    #region FIELDS
    /// <summary>
    /// Static, so every instance and the static Register methods share one main data set; Load
    /// replaces it wholesale.
    /// </summary>
    private static PerformanceData.AnalyticsData analyticsData = new PerformanceData.AnalyticsData();

    /// <summary>
    /// Sent as part of each SendDataToGA call and then swapped for a new empty set.
    /// </summary>
    private static PerformanceData.AnalyticsData temporaryAnalyticsData = new PerformanceData.AnalyticsData();

    //statics for collecting time
    private static Dictionary<string, float> keyToStartRecordTime = new Dictionary<string, float>();

    /// <summary>
    /// Time.time of the last send, used for the 30-second throttle.
    /// </summary>
    private float lastGASendTime;

    #endregion

    public PerformanceData.AnalyticsData Data {
        get {
            return analyticsData;
        }
    }

    #region METHODS

    /// <summary>
    /// Starting the same key again overwrites the previous start time.
    /// </summary>
    public static void StartCaptureTime(string key){
        keyToStartRecordTime[key] = UnityEngine.Time.realtimeSinceStartup;
    }

    /// <summary>
    /// The start entry is kept after use, so a second EndCaptureTime for the same key measures
    /// again from that same start.
    /// </summary>
    public static void EndCaptureTime(string key) {
        float time;
        if(!keyToStartRecordTime.TryGetValue(key, out time)) {
            UnityEngine.Debug.LogWarning("EndCaptureTime is unable to find start capture time key " + key);
            return;
        }

        float delta = UnityEngine.Time.realtimeSinceStartup - time;

        // Durations of 0.01 s or less are not recorded.
        if(delta > 0.01f){
            RegisterFloatData(PerformanceData.PerformanceDataType.EventTime, key, delta, false);
        }
    }

    public static void SaveCapturedTime(float time, string key) {
        RegisterFloatData(PerformanceData.PerformanceDataType.EventTime, key, time, false);
    }

    /// <summary>
    /// Accumulates into the main set unless another set is passed in; sendSum is fixed when the key
    /// is first created, and later calls with a different flag do not change it.
    /// </summary>
    public static void RegisterFloatData(PerformanceData.PerformanceDataType dataType, string key, float value, bool sendSum, PerformanceData.AnalyticsData analyticsData = null) {
		if (analyticsData == null) analyticsData = PerformanceAnalyticsManager.analyticsData;
		PerformanceData.FloatData cachedData = null;
		// Example: EventTime with key "Login" is stored under "EventTime:Login".
		string dataKey = dataType + ":" + key;
        if (!analyticsData.floatDict.TryGetValue(dataKey, out cachedData)) {
            analyticsData.floatDict[dataKey] = cachedData = new PerformanceData.FloatData();
            cachedData.sendSum = sendSum;
        }

        cachedData.count++;
        cachedData.sumValues += value;
    }

	/// <summary>
	/// Records into temporaryAnalyticsData.
	/// </summary>
	public static void RegisterIntData(PerformanceData.PerformanceDataType dataType, string key, int value, bool sendSum, bool temporaryData) {
		RegisterIntData(dataType, key, value, sendSum, temporaryAnalyticsData);
	}

	public static void RegisterIntData(PerformanceData.PerformanceDataType dataType, string key, int value, bool sendSum, PerformanceData.AnalyticsData analyticsData = null) {
		if (analyticsData == null) analyticsData = PerformanceAnalyticsManager.analyticsData;
		PerformanceData.IntData cachedData = null;
		string dataKey = dataType + ":" + key;
		if (!analyticsData.intDict.TryGetValue(dataKey, out cachedData)) {
			analyticsData.intDict[dataKey] = cachedData = new PerformanceData.IntData();
            cachedData.sendSum = sendSum;
        }

        cachedData.count++;
        cachedData.sumValues += value;
    }

    /// <summary>
    /// Buckets a value by step through integer division: 27 with step 10 gives 2, so the bounds are
    /// 20 and 30 ("[20-30]"); integer division truncates toward zero, so -5 gives 0 and a step of 0
    /// throws.
    /// </summary>
    public static string IntValueToRangeString(int value, int step){
        int cosi = value / step;
        return "[{0}-{1}]".SetArgs(cosi*step, cosi*step + step);
    }

    /// <summary>
    /// Returns null when the key has never been registered in the chosen set.
    /// </summary>
    public PerformanceData.IntData GetIntData(PerformanceData.PerformanceDataType dataType, string key, PerformanceData.AnalyticsData analyticsData = null) {
		if (analyticsData == null) analyticsData = PerformanceAnalyticsManager.analyticsData;
		PerformanceData.IntData cachedData = null;
		string dataKey = dataType + ":" + key;
		analyticsData.intDict.TryGetValue(dataKey, out cachedData);
        return cachedData;
    }

	/// <summary>
	/// Returns null when the key has never been registered in the chosen set.
	/// </summary>
	public PerformanceData.FloatData GetFloatData(PerformanceData.PerformanceDataType dataType, string key, PerformanceData.AnalyticsData analyticsData = null) {
		if (analyticsData == null) analyticsData = PerformanceAnalyticsManager.analyticsData;
		PerformanceData.FloatData cachedData = null;
		string dataKey = dataType + ":" + key;
		analyticsData.floatDict.TryGetValue(dataKey, out cachedData);
        return cachedData;
    }

    public void Save() {
        var json = JsonConvert.SerializeObject(analyticsData);
        PlayerPrefsManager.SetString("PerformanceAnalyticsData", json);
        PlayerPrefsManager.Save();
    }

    public void Load() {
        if (PlayerPrefsManager.HasKey("PerformanceAnalyticsData")) {
            var json = PlayerPrefsManager.GetString("PerformanceAnalyticsData");
            analyticsData = JsonConvert.DeserializeObject<PerformanceData.AnalyticsData>(json);
        }
    }

	/// <summary>
	/// Example: after a send at Time.time 100, a call at 120 returns early because 130 &gt; 120,
	/// unless force is set; the main set is sent only when sendMainData is true and is never reset
	/// here.
	/// </summary>
	public void SendDataToGA(bool sendMainData, bool force = false) {
		if (!force && lastGASendTime + 30f > Time.time) return;
		if (sendMainData) SendGAFromData(analyticsData);
		SendGAFromData(temporaryAnalyticsData, true);
		temporaryAnalyticsData = new PerformanceData.AnalyticsData();
		lastGASendTime = Time.time;
    }

    public void SetGACustomDimension(int id, string val) {
        if(id == 1){
            GameAnalyticsSDK.GameAnalytics.SetCustomDimension01(val);
        }
        if(id == 2){
            GameAnalyticsSDK.GameAnalytics.SetCustomDimension02(val);
        }
        if(id == 3){
            GameAnalyticsSDK.GameAnalytics.SetCustomDimension03(val);
        }
    }


    public void SendGAEvent(string label, float value) {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(label, value);
    }

    //all info available in purchase event
    public void SendGAPurchaseEvent(ShopTransaction transaction) {
        if(transaction.fakePurchase || transaction.testPurchase) return;
        var item = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindShopItem(transaction.itemId);
        // Price is converted to cents by multiplying by 100 and flooring, so 2.50 becomes 250.
        GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(transaction.currency, Mathf.FloorToInt(transaction.price*100f), item.itemType.ToString(), transaction.productId, "Shop", transaction.receipt, transaction.signature);
    }

	public void SendGAPurchaseEvent(string currency, int moneyInCents, string itemType, string itemId, string cartType) {
		GameAnalyticsSDK.GameAnalytics.NewBusinessEvent(currency, moneyInCents, itemType, itemId, cartType);
	}
	#endregion

	#region UNITY_AND_EVENTS

	protected override void OnDestroy() {
		base.OnDestroy();
		GlobalResponse.onAnyResponseReceived -= OnAnyDBResponse;
	}

	private void Start() {
		GlobalResponse.onAnyResponseReceived += OnAnyDBResponse;
		Load();

		// The build string is the branch and revision joined by a colon.
		GameAnalyticsSDK.Wrapper.GA_Wrapper.SetBuild(VersionManager.VersionInfo.buildBranch + ":" + VersionManager.VersionInfo.buildRevision);

        StartCoroutine(SaveNetworkStats());
		StartCoroutine(SetupUserId());
    }

	/// <summary>
	/// Polls once a second until a local user exists, then sends its id, balance group, promotion
	/// group and tester flag.
	/// </summary>
	private IEnumerator SetupUserId() {
		while (User.LocalUser == null) yield return new WaitForSeconds(1);
        GameAnalyticsSDK.GameAnalytics.SetCustomId(User.LocalUser.UserId);
        SetGACustomDimension(1, User.LocalUser.BalanceGroup);
        SetGACustomDimension(2, User.LocalUser.PromotionGroup);
        SetGACustomDimension(3, User.LocalUser.IsTester.ToString());
	}

    /// <summary>
    /// Waits for geography data, then records each network stat only inside a plausible range, so
    /// zero or negative values and outliers are skipped.
    /// </summary>
    private IEnumerator SaveNetworkStats() {
        while(PersistentSingleton<GeographyChecker>.instance.Data == null) {
            yield return new WaitForSeconds(1);
        }
        if (NetworkStats.instance.DBPing > 0.0001f && NetworkStats.instance.DBPing < 20000) {
            RegisterIntData(PerformanceData.PerformanceDataType.ConnectionTimes, "DBPing", NetworkStats.instance.DBPing, false);
        }
        if (NetworkStats.instance.GeoIPRequestTime > 0.0001f&&NetworkStats.instance.GeoIPRequestTime < 10f){
            RegisterFloatData(PerformanceData.PerformanceDataType.ConnectionTimes, "GeoIPRequestTime", NetworkStats.instance.GeoIPRequestTime, false);
        }
        if (NetworkStats.instance.BundlesPing > 0.0001f && NetworkStats.instance.BundlesPing < 10000) {
            RegisterIntData(PerformanceData.PerformanceDataType.ConnectionTimes, "BundlesPing", NetworkStats.instance.BundlesPing, false);
        }
    }

    /// <summary>
    /// Main data goes out only when the loaded level name contains "Attack"; temporary data goes
    /// out on every load that passes the throttle.
    /// </summary>
    private void OnLevelWasLoaded(int level) {
        Save();
        SendDataToGA(Application.loadedLevelName.Contains("Attack"));
    }

    private void OnApplicationQuit() {
        Save();
        SendDataToGA(true);
    }

	/// <summary>
	/// The request time goes to the main set as an average, while a count of 1 and the time go to
	/// the temporary set as sums, giving per-send totals per event key.
	/// </summary>
	private void OnAnyDBResponse(LogEventResponse log, Request request) {
		RegisterFloatData(PerformanceData.PerformanceDataType.DatabaseRequestTime, request.EventKey, request.RequestTime, false);
		RegisterIntData(PerformanceData.PerformanceDataType.DatabaseRequestCount, request.EventKey, 1, true, temporaryAnalyticsData);
		RegisterFloatData(PerformanceData.PerformanceDataType.DatabaseRequestSumTime, request.EventKey, request.RequestTime, true, temporaryAnalyticsData);
	}
	#endregion

	#region PRIVATE_METHODS

	/// <summary>
	/// Each entry becomes an event named "Performance:" plus its stored key, with the sum or the
	/// Avg value depending on the entry's sendSum flag.
	/// </summary>
	private void SendGAFromData(PerformanceData.AnalyticsData analyticsData, bool isFromTemporaryData = false) {
		foreach (KeyValuePair<string, PerformanceData.FloatData> pair in analyticsData.floatDict) {
            float val = pair.Value.sendSum ? pair.Value.sumValues : pair.Value.Avg;
            SendGAEvent("Performance:" + pair.Key, val);
        }

        foreach (KeyValuePair<string, PerformanceData.IntData> pair in analyticsData.intDict) {
            float val = pair.Value.sendSum ? pair.Value.sumValues : pair.Value.Avg;
            SendGAEvent("Performance:" + pair.Key, val);
        }
    }

    #endregion

}
