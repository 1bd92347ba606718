/*
 * Downloads a line-based game config, parses it into GameWebConfigData and publishes the result
 * through Data, which gates game loading. On the surviving singleton, Awake starts the refresh
 * loop and a timer that measures how long it takes until Data is set. The loop retries until the
 * download, the geography lookup and four parse steps succeed in order: database keys, version
 * checks, server key choice and availability. The steps share one key-to-value dictionary and one
 * data object, and the last two read GeographyChecker data. CheckGameAvailability reuses recent
 * data and refreshes otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Globalization;

public class GameWebConfig : PersistentSingleton<GameWebConfig>
{
    /// <summary>
    /// Values parsed from one config download. A new instance is built on every parse attempt, so
    /// its flags start at their defaults each time.
    /// </summary>
    public class GameWebConfigData
    {
        public string dbApiKey;
        public string dbApiKeySecret;
        public bool isProductionVersion;
        public bool isOldVersion;
        public bool isBlockedVersion;
        public string serverCode;
        public string forceRCIPs;
        public float gameAvailability = 1.0f;

        public string releaseCandidateVersion;
        public string productionVersion;
        public bool isLoadTestAvailable;
        public string blockedVersions;

        public string releaseCandidateVersions;
        public string productionVersions;

        public Dictionary<string, float> gameAvailabilities = new Dictionary<string, float>();
        public Dictionary<string, string> serverCodeToDBApiKeys = new Dictionary<string, string>();
        public Dictionary<string, string> serverCodeToDBApiKeysSecret = new Dictionary<string, string>();

        public bool isGameAvailable = true;

        public bool IsOldVersion { get { return isOldVersion; } }
        public bool IsBlockedVersion { get { return isBlockedVersion; } }
        /// <summary>
        /// True whenever the build is not in the production list, which includes old versions as
        /// well as release candidates.
        /// </summary>
        public bool IsReleaseCandidate { get { return !isProductionVersion; } }
    }

    public GameWebConfigData Data { get; private set; }

    public bool IsGameLoadingBlocked
    {
        get
        {
            // Loading stays blocked until the first successful refresh assigns Data.
            return Data == null || Data.IsOldVersion || Data.IsBlockedVersion || !Data.isGameAvailable;
        }
    }

    /// <summary>
    /// Game time of the last availability roll. It starts at 0, so calls in the first 30 seconds of
    /// game time return the cached answer, which is false while Data is still null.
    /// </summary>
    private float lastGameAvailabilityCheckTime;

    public string WaitReason { get; private set; }
    public float LastDownloadTime { get; private set; }
    public float CurrentDownloadTime { get; private set; }

    public const string gameConfigFileName = "gameConfig";

    public IEnumerator RefreshConfigData()
    {
        GameFlowAnalyser.RegisterFlowPoint("Download GameConfig");
        yield return null;
        while (AppPreferences.IsReady == false)
            yield return null;

        while (true)
        {
            // The query string appends game time and a random number with no separator between
            // them, so successive requests use different URLs.
            string url = FileDownloader.GetUrlByFileCategory(WWWFileCategory.GameConfig) + "gameConfig" + "?t=" + Time.time + UnityEngine.Random.Range(0, 9999999);
            WaitReason = "Download from url: " + url;
            var startTime = Time.realtimeSinceStartup;
            Debug.Log("Downloading gameConfig...");
            WWW www = ZenleRix.WWWProfiler.CreateWWW(url);
            yield return www;
            if (www.error.IsNotNullOrEmpty())
            {
                WaitReason = www.error;
                Debug.LogError("Error at getting config data: " + www.error);
                // The counter keeps falling on every failure, so the popup appears on the third
                // failure and on every failure after it, while the loop keeps retrying each
                // second.
                if (--gameConfigRetryCount <= 0)
                    BackendServices.ShowNetworkErrorPopup("Download game config fail");

                yield return new WaitForSeconds(1.0f);
                continue;
            }
            string text = www.text;
            WaitReason = "GeographyChecker.instance == null";
            bool wasWaitReasonLog = false;
            while (GeographyChecker.instance == null)
            {
                if (!wasWaitReasonLog)
                {
                    Debug.Log("Waiting because: " + WaitReason);
                    wasWaitReasonLog = true;
                }
                yield return null;
            }
            WaitReason = "GeographyChecker.instance.Data == null";
            // Missing geography data restarts the loop after a second, which downloads the config
            // again.
            if (GeographyChecker.instance.Data == null)
            {
                if (!wasWaitReasonLog)
                {
                    Debug.Log("Waiting because: " + WaitReason);
                    wasWaitReasonLog = true;
                }
                yield return new WaitForSeconds(1.0f);
                continue;
            }
            WaitReason = "Parse data";
            GameWebConfigData data = new GameWebConfigData();
            // Carriage returns are removed and the text is split at newlines. Each line is split
            // on ':' and only the first two pieces are kept, so "a:b:c" stores key "a" with value
            // "b". Lines without ':' are skipped, and a repeated key keeps its last value.
            text = text.Replace("\r", string.Empty);
            string[] split = text.Split(new char[] { '\n' });
            Dictionary<string, string> dataDict = new Dictionary<string, string>();
            for (int i = 0; i < split.Length; i++)
            {
                string[] arr = split[i].Split(':');
                if (arr.Length < 2)
                    continue;

                dataDict[arr[0]] = arr[1];
            }

            // A failing step restarts the loop at once, without the one-second wait, and downloads
            // again.
            if (!LoadDBKeys(data, dataDict))
                continue;

            if (!GetAndCheckProductionVersion(text, data, dataDict))
                continue;

            if (!GetServerKeyData(text, data, dataDict))
                continue;

            if (!GetAndCheckGameAvailability(text, data, dataDict))
                continue;

            WaitReason = string.Empty;
            // Data is replaced only after every step has passed, so readers never see a partly
            // filled object.
            Data = data;
            GameFlowAnalyser.RegisterEndFlowPoint("Download GameConfig", true);
            break;
        }
    }

    public void CheckGameAvailability(Action<bool> onResult)
    {
        // Refreshes when more than 30 seconds of game time have passed since the last roll. For a
        // roll at 100 s, a call at 120 s answers from Data and a call at 140 s downloads again.
        if (Time.time - lastGameAvailabilityCheckTime > 30)
            StartCoroutine(CheckGameAvailability_Coroutine(onResult));
        else if (onResult != null)
            onResult(Data != null && Data.isGameAvailable);
    }

    protected override void Awake()
    {
        base.Awake();

        // Only the instance kept by the singleton starts the coroutines.
        if (GameWebConfig.instance == this)
        {
            StartCoroutine(RefreshConfigData());
            StartCoroutine(CheckDownloadTime());
        }
    }

    private IEnumerator CheckDownloadTime()
    {
        float startTime = Time.realtimeSinceStartup;
        var wait = new WaitForEndOfFrame();

        // Counts real time from Awake, so the result includes retries and waits, not only the
        // download.
        while (Data == null)
        {
            CurrentDownloadTime = Time.realtimeSinceStartup - startTime;
            yield return wait;
        }
        LastDownloadTime = Time.realtimeSinceStartup - startTime;
        // Reset so that CurrentDownloadTime reads 0 once a download has finished.
        CurrentDownloadTime = 0f;
    }

    #region Methods
    /// <summary>
    /// Shared across refreshes and never reset.
    /// </summary>
    private int gameConfigRetryCount = 3;

    /// <summary>
    /// Each key starting with "key" names a server by what remains after every "key" is removed, so
    /// "keyEU" gives "EU". Its secret is read from the matching "s"-prefixed entry, here "skeyEU",
    /// and decrypted; those secret entries start with "s" and are not read as keys themselves. Any
    /// exception from the lookup or the decryption is caught and fails the whole step.
    /// </summary>
    private bool LoadDBKeys(GameWebConfigData data, Dictionary<string, string> dataDict)
    {
        foreach (var kpv in dataDict)
        {
            try
            {
                if (kpv.Key.StartsWith("key"))
                {
                    var code = kpv.Key.Replace("key", string.Empty);
                    data.serverCodeToDBApiKeys[code] = kpv.Value;
                    data.serverCodeToDBApiKeysSecret[code] = ZenleRix.GalmetecPrefs.DecryptStringFromString(dataDict["s" + kpv.Key]);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable to parse(key or skey): " + kpv.Key + " Exception: " + ex);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Both version lists are required and are separated by semicolons. A build in the release
    /// candidate list, or a device whose IP text occurs in forceRCIPs, counts as a release
    /// candidate. Otherwise a build in the production list is production, and a build in neither
    /// list is old. For build "1.4" with releaseCandidateVersions "1.3;1.4", isProductionVersion
    /// and isOldVersion both stay false. The blocked list is checked independently of the others.
    /// </summary>
    private bool GetAndCheckProductionVersion(string text, GameWebConfigData data, Dictionary<string, string> dataDict)
    {
        if (dataDict.ContainsKey("productionVersion"))
            data.productionVersion = dataDict["productionVersion"];

        if (dataDict.ContainsKey("releaseCandidateVersion"))
            data.releaseCandidateVersion = dataDict["releaseCandidateVersion"];

        if (dataDict.ContainsKey("isLoadTestAvailable"))
            data.isLoadTestAvailable = bool.Parse(dataDict["isLoadTestAvailable"]);

        if (!dataDict.ContainsKey("productionVersions"))
        {
            Debug.LogError("Error at getting productionVersions data from game config");
            return false;
        }
        data.productionVersions = dataDict["productionVersions"];

        var prodVers = data.productionVersions.Split(';');

        if (!dataDict.ContainsKey("releaseCandidateVersions"))
        {
            Debug.LogError("Error at getting releaseCandidateVersions data from game config");
            return false;
        }
        data.releaseCandidateVersions = dataDict["releaseCandidateVersions"];

        var rcVersions = data.releaseCandidateVersions.Split(';');

        if (dataDict.ContainsKey("forceRCIPs"))
            data.forceRCIPs = dataDict["forceRCIPs"];

        data.isProductionVersion = false;
        data.isOldVersion = false;
        bool forceRCVersion = false;

        for (int iVersion = 0; iVersion < rcVersions.Length; iVersion++)
        {
            if (rcVersions[iVersion] == VersionManager.VersionInfo.buildVersion)
            {
                forceRCVersion = true;
                break;
            }
        }

        if (data.forceRCIPs != null && data.forceRCIPs.Contains(GeographyChecker.instance.Data.ip))
            forceRCVersion = true;

        if (!forceRCVersion)
        {
            for (int iVersion = 0; iVersion < prodVers.Length; iVersion++)
            {
                if (prodVers[iVersion] == VersionManager.VersionInfo.buildVersion)
                {
                    data.isProductionVersion = true;
                    // Reused as a found flag here so that the old-version check below is skipped.
                    forceRCVersion = true;
                    break;
                }
            }
        }

        if (!forceRCVersion)
            data.isOldVersion = true;

        if (dataDict.ContainsKey("blockedVersions"))
        {
            data.blockedVersions = dataDict["blockedVersions"];
            var bVersions = data.blockedVersions.Split(';');

            for (int iVersion = 0; iVersion < bVersions.Length; iVersion++)
            {
                if (bVersions[iVersion] == VersionManager.VersionInfo.buildVersion)
                {
                    data.isBlockedVersion = true;
                    break;
                }
            }
        }
        Debug.Log("Is production version: {0}, is old version: {1}, is blocked version{2}".SetArgs(data.isProductionVersion, data.IsOldVersion, data.IsBlockedVersion));
        return true;
    }

    //for now this method is not called
    void CheckBlockedVersionByTime(GameWebConfigData data)
    {
        // Only stable builds with a known create date are considered; a build created more than 15
        // days before the current UTC time is marked blocked.
        if (VersionManager.VersionInfo.buildStage == Stage.STABLE)
        {
            var createDate = VersionManager.VersionInfo.CreateDate;
            if (createDate.HasValue == false) return;

            TimeSpan createOffset = TimeManager.CurrentUTCTime - createDate.Value;
            //if build is older then 15 days > block
            if (createOffset.TotalDays > 15.0)
            {
                data.isBlockedVersion = true;
                Debug.Log("Blocking game because of old create date");
            }
        }
    }

    /// <summary>
    /// A stored forced code that the config has a key for wins over the geographic choice;
    /// otherwise the geographic choice is stored when the config has a key for it, so later runs
    /// stick to it.
    /// </summary>
    private bool GetServerKeyData(string text, GameWebConfigData data, Dictionary<string, string> dataDict)
    {
        string server = GeographyChecker.instance.Data.preferedDBServer;
        string forcedServer = PlayerPrefsManager.instance.GetForcedServerCode();
        if (forcedServer.IsNotNullOrEmpty() && data.serverCodeToDBApiKeys.ContainsKey(forcedServer))
        {
            Debug.Log("Force DB continent: " + forcedServer);
            server = forcedServer;
        }
        else if (data.serverCodeToDBApiKeys.ContainsKey(server))
            PlayerPrefsManager.instance.SetForcedServerCode(server);

        // Fails the parse if the config has no key for the chosen server.
        if (!data.serverCodeToDBApiKeys.ContainsKey(server) || !data.serverCodeToDBApiKeysSecret.ContainsKey(server))
        {
            Debug.LogError("Missing DB key in config for: " + server);
            return false;
        }
        // The chosen code's key and secret become the active credentials, and serverCode records
        // which server was picked.
        data.dbApiKey = data.serverCodeToDBApiKeys[server];
        data.dbApiKeySecret = data.serverCodeToDBApiKeysSecret[server];

        Debug.Log("Server selected to: " + server);
        data.serverCode = server;
        return true;
    }
    /// <summary>
    /// Every key containing "gameAvailability" is parsed as an invariant-culture float and stored
    /// under the rest of its name, so "gameAvailabilityEU:0.25" stores 0.25 under "EU". The value
    /// used comes from the geographic server code, not from the forced code chosen in
    /// GetServerKeyData.
    /// </summary>
    private bool GetAndCheckGameAvailability(string text, GameWebConfigData data, Dictionary<string, string> dataDict)
    {
        string server = GeographyChecker.instance.Data.preferedDBServer;
        foreach (var kpv in dataDict)
        {
            if (kpv.Key.Contains("gameAvailability"))
            {
                data.gameAvailabilities[kpv.Key.Replace("gameAvailability", string.Empty)] = float.Parse(kpv.Value, CultureInfo.InvariantCulture);
            }
        }

        if (!dataDict.ContainsKey("gameAvailability" + server))
        {
            Debug.LogError("Error at getting gameAvailability data for continent " + server + " from game config");
            return false;
        }
        if (!data.gameAvailabilities.ContainsKey(server))
        {
            Debug.LogError("Missing availability in config for: " + server);
            return false;
        }
        data.gameAvailability = data.gameAvailabilities[server];
        // Each refresh rolls again. With availability 0.25, about a quarter of rolls mark the game
        // available, and 1.0 always passes because the float range includes 1.
        data.isGameAvailable = UnityEngine.Random.Range(0.0f, 1.0f) <= data.gameAvailability;
        lastGameAvailabilityCheckTime = Time.time;
        Debug.Log("Game availability for continent {0}: {1}".SetArgs(server, data.gameAvailability));
        return true;
    }

    private IEnumerator CheckGameAvailability_Coroutine(Action<bool> onResult)
    {
        // RefreshConfigData only finishes after a successful parse, so Data is set when the
        // callback runs.
        yield return StartCoroutine(RefreshConfigData());
        if (onResult != null)
            onResult(Data.isGameAvailable);
    }
    #endregion
}
