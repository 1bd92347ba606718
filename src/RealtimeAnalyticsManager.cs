/*
 * Sends game telemetry to Google Analytics through the Analytics component's static gua tracker.
 * It sends screen hits on each active-scene change, purchase transactions with their items, error
 * logs on non-production builds, and event hits for network timing, disconnects, cheats and battle
 * results. Initialize runs from Start, waits for the local user, configures the tracker, queues
 * custom dimensions and then sets the initialized flag. Screen and transaction hits are dropped
 * while that flag is false, but event hits go through SendEvent, whose coroutine polls each second
 * until it turns true.
 */
using FyberPlugin;
using UnityEngine;
using Core.Enums;
using Core.InitData;
using Random = UnityEngine.Random;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using IEnumerator = System.Collections.IEnumerator;

public class RealtimeAnalyticsManager : PersistentSingleton<RealtimeAnalyticsManager>
{
    /// <summary>
    /// Once-only guards: the first call sets the flag and sends, later calls do nothing, and
    /// nothing in this class clears them.
    /// </summary>
    static bool wasSendDBDisconnect;
    static bool wasSendBundleDisconnect;
    static bool wasSendGeoIPDisconnect;
    static bool wasSendBattleCheats;

    #region Public fields
    public string googleAnalyticsTrackingId = "YOUR_GA_TRACKING_ID";
    #endregion

    #region Private fields
    private bool initialized = false;
    #endregion

    #region Properties
    public bool IsInitialized { get { return initialized; } }
    public Analytics GoogleAnalytics { get; private set; }
    #endregion

    #region Monobehaviours functions
    private void Start()
    {
        StartCoroutine(Initialize());
    }

    /// <summary>
    /// Polls once a second, reusing one WaitForSeconds, until User.LocalUser exists, because Init
    /// and the custom dimensions need the user id, name and groups.
    /// </summary>
    private IEnumerator Initialize()
    {
        var secondWait = new WaitForSeconds(1);
        while (User.LocalUser == null)
        {
            yield return secondWait;
        }
        GoogleAnalytics = gameObject.GetOrAddComponent<Analytics>();
        GoogleAnalytics.Init(googleAnalyticsTrackingId, "Summoners",
            VersionManager.VersionInfo.RevisionAnalyticsString + "@" + Application.platform, User.LocalUser.UserId);

        // Dimensions 1-7 are queued right after Init so later hits carry them; dimension 9 goes
        // through UpdateIsTesterDimension so it can be refreshed when the tester state changes.
        Analytics.gua.addCustomDimensionToQueue(1, User.LocalUser.UserId);
        Analytics.gua.addCustomDimensionToQueue(2, PersistentSingleton<GameWebConfig>.instance.Data.serverCode);
        Analytics.gua.addCustomDimensionToQueue(3, User.LocalUser.Name);
        Analytics.gua.addCustomDimensionToQueue(4, User.LocalUser.BalanceGroup);
        Analytics.gua.addCustomDimensionToQueue(5, User.LocalUser.PromotionGroup);
        Analytics.gua.addCustomDimensionToQueue(6, Application.internetReachability.ToString());
        Analytics.gua.addCustomDimensionToQueue(7, Application.installMode.ToString());

        UpdateIsTesterDimension();

        // Error reporting is hooked only on non-production stages; removing before adding keeps a
        // single subscription.
        if (VersionManager.VersionInfo.buildStage != Stage.PRODUCTION)
        {
            Application.logMessageReceived -= OnHandleLog;
            Application.logMessageReceived += OnHandleLog;
        }

        // Set last, so waiting SendEventCoroutine loops and CheckIfCanUse callers only proceed
        // once all dimensions are queued.
        initialized = true;
    }

    /// <summary>
    /// Also called after a test purchase flips IsTester; any exception, such as no local user yet,
    /// is logged instead of thrown.
    /// </summary>
    public static void UpdateIsTesterDimension()
    {
        try
        {
            Analytics.gua.addCustomDimensionToQueue(9, User.LocalUser.IsTester.ToString());
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    private bool CheckIfCanUse()
    {
        return initialized;
    }

    void OnEnable()
    {
        SceneManager.activeSceneChanged -= OnSceneChange;
        SceneManager.activeSceneChanged += OnSceneChange;
    }

    void OnDisable()
    {
        SceneManager.activeSceneChanged -= OnSceneChange;
    }

    void OnSceneChange(Scene before, Scene after)
    {
        SendScreenHit(after.name);
    }

    /// <summary>
    /// Unlike SendEvent, a hit made before initialization is dropped, not deferred; the transaction
    /// overload behaves the same way.
    /// </summary>
    public static void SendScreenHit(string sceneName)
    {
        if (instance.CheckIfCanUse())
        {
            Analytics.gua.sendAppScreenHit(sceneName);
        }
    }

    public static void SendTransactionHit(string transactionID, double revenue, string currencyCode, string itemName, string itemCode, string itemCategory)
    {
        if (instance.CheckIfCanUse())
        {
            // The store name comes from the current purchase platform; tax and shipping are sent
            // as 0, and the item hit reports quantity 1 with the full revenue.
            Analytics.gua.sendTransactionHit(transactionID, PersistentSingleton<PurchaseManager>.instance.CurrentPlatform.CurrentStore.ToString(), revenue, 0d, 0d, currencyCode);
            Analytics.gua.sendItemHit(transactionID, itemName, revenue, 1, itemCode, itemCategory, currencyCode);
        }
    }

    public static void SendTransactionHit(ShopTransaction transaction)
    {
        if (!instance.CheckIfCanUse()) return;
        // A test purchase marks the local user as a tester and refreshes dimension 9 before
        // sending, so this hit already carries the new value.
        if (transaction.testPurchase && !User.LocalUser.IsTester)
        {
            User.LocalUser.IsTester = true;
            UpdateIsTesterDimension();
        }

        ShopItemInitData itemInitData = InitDataManager.instance.FindShopItem(transaction.itemId);
        // The shop item id is sent as the item name and the product id as the item code; the
        // category is the item type of that shop item's init data.
        SendTransactionHit(transaction.transactionId, transaction.price, transaction.currency,
            transaction.itemId, transaction.productId, itemInitData.itemType.ToString());

    }

    /// <summary>
    /// Messages already reported are skipped; once the set holds more than 100 it is emptied, after
    /// which any message can be reported again.
    /// </summary>
    static HashSet<string> logsSet = new HashSet<string>();

    void OnHandleLog(string log, string stackTrace, LogType type)
    {
        // Only Exception, Error and Assert entries are reported, and only Exception is flagged as
        // fatal.
        if (type == LogType.Exception || type == LogType.Error || type == LogType.Assert)
        {
            if (logsSet.Contains(log)) return;

            if (logsSet.Count > 100) logsSet.Clear();

            logsSet.Add(log);
            Analytics.gua.sendExceptionHit(log + "\n" + stackTrace, type == LogType.Exception);
        }
    }
    #endregion

    #region Realtime event senders

    public static void SendNetworkStats()
    {
        // Each metric is sent only inside its window (above 0.001 and below the given bound), so
        // zero or extreme readings are skipped; the GeoIP check tests GeoIPRequestTime but sends
        // GeoIPRequestTimeMs.
        if (PersistentSingleton<NetworkStats>.instance.BundlesPing > 0.001f && PersistentSingleton<NetworkStats>.instance.BundlesPing < 10000)
        {
            SendEvent(AnalyticsRealtimeEventCategory.NetworkStats, "BundlePing",
                IntValueToRangeString(PersistentSingleton<NetworkStats>.instance.BundlesPing, 500),
                PersistentSingleton<NetworkStats>.instance.BundlesPing);
        }

        if (PersistentSingleton<NetworkStats>.instance.DBPing > 0.001f && PersistentSingleton<NetworkStats>.instance.DBPing < 20000)
        {
            SendEvent(AnalyticsRealtimeEventCategory.NetworkStats, "DBPing",
                IntValueToRangeString(PersistentSingleton<NetworkStats>.instance.DBPing, 500),
                PersistentSingleton<NetworkStats>.instance.DBPing);
        }

        if (PersistentSingleton<NetworkStats>.instance.GeoIPRequestTime > 0.001f && PersistentSingleton<NetworkStats>.instance.GeoIPRequestTime < 10)
        {
            SendEvent(AnalyticsRealtimeEventCategory.NetworkStats, "GeoIPRequestTime",
                IntValueToRangeString(PersistentSingleton<NetworkStats>.instance.GeoIPRequestTimeMs, 500),
                PersistentSingleton<NetworkStats>.instance.GeoIPRequestTimeMs);
        }
    }

    /// <summary>
    /// Integer division picks the bucket: 1234 with step 500 gives 2, so "[1000-1500]"; division
    /// truncates toward zero, so -1 also lands in "[0-500]".
    /// </summary>
    public static string IntValueToRangeString(int value, int step)
    {
        int modVal = value / step;
        return "[{0}-{1}]".SetArgs(modVal * step, modVal * step + step);
    }

    public static void SendDBDisconnect()
    {
        if (!wasSendDBDisconnect)
        {
            wasSendDBDisconnect = true;
            SendEvent(AnalyticsRealtimeEventCategory.Disconnects, "DBDisconnect", "DBDisconnect", 1);
        }
    }

    public static void SendBundleDisconnect()
    {
        if (!wasSendBundleDisconnect)
        {
            wasSendBundleDisconnect = true;
            SendEvent(AnalyticsRealtimeEventCategory.Disconnects, "BundleDisconnect", "BundleDisconnect", 1);
        }
    }

    public static void SendGeoIPDisconnect()
    {
        if (!wasSendGeoIPDisconnect)
        {
            wasSendGeoIPDisconnect = true;
            SendEvent(AnalyticsRealtimeEventCategory.Disconnects, "GeoIPDisconnect", "GeoIPDisconnect", 1);
        }
    }

    /// <summary>
    /// Retries, popup reasons, forced disconnects and restarts have no guard and are sent on every
    /// call.
    /// </summary>
    public static void SendGeoIPRetry()
    {
        SendEvent(AnalyticsRealtimeEventCategory.Disconnects, "GeoIPRetry", "GeoIPRetry", 1);
    }

    public static void SendBundleDownloadRetry(string bundle)
    {
        SendEvent(AnalyticsRealtimeEventCategory.Disconnects, "BundleDownloadRetry", bundle, 1);
    }

    // то, что мы показали плашку был дисконнект из-за: таймаута запроса, плохого соединения, пропадания сети, и тд
    public static void SendDisconnectPopupReason(string reason)
    {
        SendEvent(AnalyticsRealtimeEventCategory.Disconnects, "DisconnectPopup", reason, 1);
    }

    // причина явного разрыва связи сервером
    public static void SendForceDBDisconnect(string reason)
    {
        SendEvent(AnalyticsRealtimeEventCategory.Disconnects, "ForceDBDisconnect", reason, 1);
    }

    // причина перезапуска приложения
    public static void SendRestartAppliaction(string reason)
    {
        SendEvent(AnalyticsRealtimeEventCategory.Disconnects, "RestartApplication", reason, 1);
    }

    /// <summary>
    /// Sent once to both this tracker and AnalyticsManager; later cheat reports, whatever their
    /// reason, are ignored.
    /// </summary>
    public static void SendBattleCheats(string reason, int value)
    {
        if (!wasSendBattleCheats)
        {
            wasSendBattleCheats = true;
            SendEvent(AnalyticsRealtimeEventCategory.Cheats, "BattleCheats", reason, value);
            AnalyticsManager.SendBattleCheats(reason, value);
        }
    }

    public static void SendBattlePvpEnd(string arena, float finalDestructionProgress,
        double attackDeckPower, double defendDeckPower)
    {
        // Progress is treated as a 0-1 fraction: 0.734 becomes 73 with label "[70-80]"; deck
        // powers are truncated to int and bucketed by 1000, so 2450.9 gives "[2000-3000]".
        int rounded = Mathf.RoundToInt(finalDestructionProgress * 100);

        SendEvent(AnalyticsRealtimeEventCategory.PVPBattles, arena + "_DestructionProgress",
            IntValueToRangeString(rounded, 10), rounded);
        SendEvent(AnalyticsRealtimeEventCategory.PVPBattles, arena + "_AttackDeckPower",
            IntValueToRangeString((int)attackDeckPower, 1000), (int)attackDeckPower);
        SendEvent(AnalyticsRealtimeEventCategory.PVPBattles, arena + "_DefendDeckPower",
            IntValueToRangeString((int)defendDeckPower, 1000), (int)defendDeckPower);
    }

    public static void SendBattleCamapignEnd(string campaign, float finalDestructionProgress,
        double attackDeckPower, double defendDeckPower)
    {
        // Same bucketing as SendBattlePvpEnd, under the campaign category and prefixed with the
        // campaign name.
        int rounded = Mathf.RoundToInt(finalDestructionProgress * 100);

        SendEvent(AnalyticsRealtimeEventCategory.CampaignBattles, campaign + "_DestructionProgress",
            IntValueToRangeString(rounded, 10), rounded);
        SendEvent(AnalyticsRealtimeEventCategory.CampaignBattles, campaign + "_AttackDeckPower",
            IntValueToRangeString((int)attackDeckPower, 1000), (int)attackDeckPower);
        SendEvent(AnalyticsRealtimeEventCategory.CampaignBattles, campaign + "_DefendDeckPower",
            IntValueToRangeString((int)defendDeckPower, 1000), (int)defendDeckPower);
    }

    /// <summary>
    /// Without a singleton the event is logged as an error and lost; otherwise sending is handed to
    /// a coroutine on the instance.
    /// </summary>
    static void SendEvent(AnalyticsRealtimeEventCategory eventCategory, string action, string label = null, int value = -1)
    {
        if (instance == null)
        {
            Debug.LogError("Missing RealtimeAnalyticsManager instance");
            return;
        }

        instance.StartCoroutine(SendEventCoroutine(eventCategory, action, label, value));
    }

    static IEnumerator SendEventCoroutine(AnalyticsRealtimeEventCategory eventCategory, string action, string label, int value)
    {
        // Polls every second until Initialize finishes, so events raised during startup are held
        // rather than dropped.
        while (!instance.CheckIfCanUse())
        {
            yield return new WaitForSeconds(1);
        }

        Analytics.gua.sendEventHit(eventCategory.ToString(), action, label, value);
    }

    #endregion
}
