/*
 * Persistent singleton that owns the game's backend connection. It sets up the GameSparks client,
 * authenticates the device, then logs the user in, or registers a new user when the server reports
 * one missing. Each frame it measures how long the connection has been gone, shows reconnect
 * popups and retries. Most other members wrap one typed request each, passing on success and fail
 * callbacks and often raising onAnyRequestSuccess with a RequestType after a success. Defend and
 * attack edits change User at once but are only collected in settingsBatch, which goes out in one
 * request on a timer, before some requests, on pause and on quit. Init data, tutorial data and
 * campaign defend settings are versioned files, downloaded and cached compressed in GalmetecPrefs,
 * while static restart methods tear the scene down, reset marked static state by reflection and
 * reload Main.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Core;
using Core.Enums;
using Core.InitData;
using ZenleRix;
using Newtonsoft.Json;
using Foundation.Databinding;
using UnityEngine.SceneManagement;
using Core.Settings;
using System.Collections.Generic;
using AssetBundles;
using Assets.Scripts.Utilities.Tutorial2;

/// <summary>
/// Singleton of Backend Services
/// </summary>
public class BackendServices : PersistentSingleton<BackendServices> {
    
    /// <summary>
    /// Raised just before Login, either after device authentication succeeds or at once when GS is
    /// already authenticated. OnDestroy sets this and the nine events below it to null, so a
    /// destroyed instance keeps no subscribers.
    /// </summary>
    public event System.Action onReadyToSendRequests;
    /// <summary>
    /// Cleared together with the other lifecycle events in OnDestroy; subscribers must subscribe
    /// again on a new instance.
    /// </summary>
    public event System.Action onInitDataUpdateFinished;
    public event System.Action onInitDataUpdateFailed;
    public event System.Action onCampaignUpdateFinished;
    public event System.Action onCampaignUpdateFailed;
    public event System.Action onShopDataUpdateFinished;
    public event System.Action onShopDataUpdateFailed;
    public event System.Action onTutorialDataUpdateFinished;
    public event System.Action onTutorialDataUpdateFailed;
    /// <summary>
    /// Raised from OnLoginSuccess after IsLoggedIn is set. It is not raised when login lands inside
    /// an active maintenance window, because that path returns early.
    /// </summary>
    public event System.Action onLoginSuccess;

    /// <summary>
    /// Set in OnApplicationQuit. Being static, it can still be read while singleton instances are
    /// being torn down.
    /// </summary>
    public static bool IsShuttingDown { get; private set; }


    /// <summary>
    /// When false (Start forces this in DEMO builds), Initialize never runs, Update returns before
    /// any popup or retry logic, and CacheCampaignScores builds a local one-entry list instead of
    /// asking the server.
    /// </summary>
    public bool IsEnabled;

    public string forceAuthToken;

    /// <summary>
    /// Seconds of disconnection before the soft Reconnecting popup appears while a User exists.
    /// IsTimeToShowReconnect doubles it when User is null, so the default of 10 becomes 20 before
    /// login.
    /// </summary>
    public const int defaultTimeToShowReconnect = 10;
    public const int outgameTimeToShowReconnect = 60;

    /// <summary>
    /// Seconds of disconnection before the forced network-error popup. After it shows, Update stops
    /// retrying. It is also doubled when there is no User.
    /// </summary>
    public const int defaultTimeToShowForcedReconnect = 30;
    public const int outgameTimeToShowForcedReconnect = 60;

    public const int delayInRequestingMatchmakingList = 300;
    public const int delayInRequestingMatchmakingListOnFailOrEmptyList = 30;

    /// <summary>
    /// For skipping requests duplicates
    /// </summary>
    private const float getUserLimitTime = 7f;

    /// <summary>
    /// Realtime stamp of the last moment the connection counted as available. Awake sets it, and
    /// Update refreshes it each frame while GS is available and authenticated, or while the web
    /// config is still loading or blocks game loading. DisconnectTime is measured from it.
    /// </summary>
    protected float lastAvailableTime = 0;
    /// <summary>
    /// Seconds of realtime since lastAvailableTime, used by the reconnect popups and by Update's
    /// retry check.
    /// </summary>
    public float DisconnectTime
    {
		get 
        {
			float disconnectTime = UnityEngine.Time.realtimeSinceStartup - lastAvailableTime;

			// A gap no longer than one frame's deltaTime is reported as 0, so a refresh earlier in
			// the same or the previous frame still reads as connected. For example, with deltaTime
			// 0.016 a gap of 0.01 gives 0, while a gap of 0.5 stays 0.5.
			if(disconnectTime <= UnityEngine.Time.deltaTime)
            {
				disconnectTime = 0;
            }

			return disconnectTime;
		}
	}

	/// <summary>
	/// True only when more than one frame has passed since the last refresh. DisconnectTime already
	/// returns 0 below that bound, so both checks agree. The push-notification methods below use
	/// this to skip their requests.
	/// </summary>
	public bool IsDisconnected
    {
		get
        {
			return DisconnectTime > UnityEngine.Time.deltaTime;
		}
	}

    public bool enableLog = true;


    /// <summary>
    /// The thresholds currently in force. SetDefaultTimeToShowReconnect and
    /// SetOutgameTimeToShowReconnect switch both of them together.
    /// </summary>
    protected float timeToShowReconnect = defaultTimeToShowReconnect;
    protected float timeToShowForcedReconnect = defaultTimeToShowForcedReconnect;

    /// <summary>
    /// Minimum gap, in Time.time seconds, between two Reconnect calls made from Update. It is
    /// compared against LastReconnectTry.
    /// </summary>
    private float reconnectTryInterval = 3f;
    
	/// <summary>
	/// Guards Register. While a registration is pending, another Register call returns at once and
	/// calls neither of its callbacks.
	/// </summary>
	protected bool registerInProgress;
    /// <summary>
    /// Set once the forced popup has been shown. Update then stops before the popup and retry
    /// steps, but the first step still runs, so a connection that comes back with the Reconnecting
    /// popup open clears this flag again. Awake and Initialize also reset it.
    /// </summary>
    protected bool stopReconnecting = false;

    /// <summary>
    /// Time when game start
    /// </summary>
    protected float awakeRealTime = 0f;

    /// <summary>
    /// Backing field for User. The setter below runs extra code, so assign through the property.
    /// </summary>
    private User user;
    public User User {
        get {
            return user;
        }
        // Assigning a non-null user rebuilds PlayerHUD (DeInit, then Init) so the HUD binds to the
        // new data. Assigning null leaves the HUD unchanged.
        set
        {
            user = value;
            if (user != null && PlayerHUD.instance!=null)
            {
                PlayerHUD.instance.DeInit();
                PlayerHUD.instance.Init();
            }
        }
    }

    /// <summary>
    /// Time.time of the last Reconnect call. Because it is scaled game time, a changed timeScale
    /// stretches or shrinks the retry interval in Update.
    /// </summary>
    public float LastReconnectTry
    {
        get;
        private set;
    }

    /// <summary>
    /// Matchmaking data remembered per opponent uid. SetPvpLockCacheForUid overwrites any earlier
    /// entry, and TryGetPvpLockCacheForUid returns null for an unknown uid.
    /// </summary>
    private Dictionary<string, MatchmakingData> pvpLockCache = new Dictionary<string, MatchmakingData>();

    /// <summary>
    /// Pending settings changes waiting to be sent. SendDefendAndAttackSettingsBatch replaces it
    /// with a fresh instance after every call, whether or not anything was sent.
    /// </summary>
    private AttackAndDefendSettingsBatch settingsBatch = new AttackAndDefendSettingsBatch();

    #region cached data from DB

    /// <summary>
    /// Version numbers of the downloadable data files. Set by GetAllVersionsOfDataFromDB; the
    /// init-data path clears it to null to force a fresh fetch.
    /// </summary>
    public VersionsDataFromDB VersionsDataFromDBCache {
        get;
        private set;
    }
    /// <summary>
    /// Campaign defend settings last loaded from file or download. GetAllCampaignDefendSettings
    /// treats the cache as valid only for the balance group of its first entry.
    /// </summary>
    public List<PlayerDefendSettingsContainerMirror> CampaignDefendSettingsCache {
        get;
        private set;
    }
   
    #endregion

    /// <summary>
    /// Null until CacheCampaignScores fills it. When filled from the server it is sorted by
    /// ascending CampaignStage.
    /// </summary>
    public List<CampaignScore> CampaignScores { get; private set; }

    /// <summary>
    /// Scans for the highest CampaignStage. With the strict greater-than test the first entry wins
    /// a tie: stages 1, 3, 3 return the first stage-3 entry. An empty list returns null.
    /// CampaignScores must already be cached before this is read.
    /// </summary>
    public CampaignScore LastCampaignScore
    {
        get
        {
            int maxStage = -1;
            CampaignScore result = null;
            for (int i = 0; i < CampaignScores.Count; i++)
            {
                int stage = CampaignScores[i].CampaignStage;
                if (stage > maxStage)
                {
                    maxStage = stage;
                    result = CampaignScores[i];
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Set to true only in OnLoginSuccess, after the maintenance check has passed.
    /// </summary>
    public bool IsLoggedIn { get; private set; }

    /// <summary>
    /// The maintenance data most recently passed to OnServerMaintenance.
    /// </summary>
    public ServerMaintenanceData LastServerMaintenanceData { get; private set; }

    /// <summary>
    /// Adds the GameSparksUnity component to this object, restarts both clocks at launch so time
    /// before Awake never counts as disconnection, and resumes gameplay.
    /// </summary>
    protected override void Awake() 
    {
        base.Awake();
        // Unity's overloaded comparison makes this false for an instance Unity has already
        // destroyed, so nothing is added to a dead object.
        if (this != null && gameObject!=null)
            gameObject.AddComponent<GameSparksUnity>();
        stopReconnecting = false;
        lastAvailableTime = UnityEngine.Time.realtimeSinceStartup;
        awakeRealTime = UnityEngine.Time.realtimeSinceStartup;
        Debug.Log("BackendServices Awake");
        Core.GameManager.ResumeGameplay();
    }

	/// <summary>
	/// DEMO builds switch the backend off here. With IsEnabled false, Initialize is never called,
	/// so GameSparks is never started and no authentication happens.
	/// </summary>
	protected virtual void Start() 
    {
		if (VersionManager.VersionInfo.buildStage == Stage.DEMO)
        {
			Debug.Log("Disable backend - DEMO MODE");
			IsEnabled = false;
		}
		if (!IsEnabled) return;
		Initialize();
	}

    /// <summary>
    /// Drops subscribers of the ten lifecycle events and unhooks the scene and GS-availability
    /// handlers. Events declared further down, such as onAnyRequestSuccess, are left as they are.
    /// </summary>
    protected override void OnDestroy()
    {
        onReadyToSendRequests = null;
        onInitDataUpdateFinished = null;
        onInitDataUpdateFailed = null;
        onCampaignUpdateFinished = null;
        onCampaignUpdateFailed = null;
        onShopDataUpdateFinished = null;
        onShopDataUpdateFailed = null;
        onTutorialDataUpdateFinished = null;
        onTutorialDataUpdateFailed = null;
        onLoginSuccess = null;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // Unhooks only while the GameSparksUnity singleton is still alive; during shutdown it may
        // already be destroyed.
        if (PersistentSingleton<GameSparksUnity>.instance)
        {
            PersistentSingleton<GameSparksUnity>.instance.onAvailable -= OnGameSparkAvailable;
        }
    }

    /// <summary>
    /// Static, so it is shared by every caller.
    /// </summary>
    private static bool isDeviceAuthenticating;
    /// <summary>
    /// True while a DeviceAuthenticationRequest is in flight. Update and OnGameSparkAvailable do
    /// not start another authentication or reconnect while it is set. Setting it to true also
    /// records the start time.
    /// </summary>
    public static bool IsDeviceAuthenticating {
        get
        {
            return isDeviceAuthenticating;
        }
        private set
        {
            isDeviceAuthenticating = value;
            if (isDeviceAuthenticating)
            {
                lastDeviceAuthenticatingStart = UnityEngine.Time.realtimeSinceStartup;
            }
        }
    }

    /// <summary>
    /// Starts the GameSparks client, listens for it becoming available, then hooks OnSceneLoaded.
    /// The remove before the add keeps repeated calls from subscribing OnSceneLoaded twice.
    /// </summary>
    public void Initialize()
    {
        stopReconnecting = false;
        PersistentSingleton<GameSparksUnity>.instance.Initialize();
        PersistentSingleton<GameSparksUnity>.instance.onAvailable += OnGameSparkAvailable;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneLoaded += OnSceneLoaded;
	}

    /// <summary>
    /// Entry point of the login chain. If GS is not authenticated, a device authentication request
    /// is sent and its handlers continue the chain. Otherwise it goes straight to
    /// onReadyToSendRequests and Login.
    /// </summary>
    public void Authenticate()
    {
        // Guards against being called on an instance Unity has destroyed, for example from a late
        // callback.
        if (this == null)
        {
            return;
        }
        if (!GS.Authenticated)
        {
            IsDeviceAuthenticating = true;
            UnityEngine.Debug.Log("Authenticating device");
            new DeviceAuthenticationRequest().Send( OnDeviceAuthSuccess, OnDeviceAuthFail, 30);
        }
        else
        {
            if (onReadyToSendRequests != null)
                onReadyToSendRequests();
            Login();
        }
    }

    /// <summary>
    /// Logs the error JSON, if any, and calls Authenticate again at once. Failures are therefore
    /// retried with no delay until one succeeds or GS reports itself authenticated.
    /// </summary>
    private void OnDeviceAuthFail(AuthenticationResponse obj)
    {
        IsDeviceAuthenticating = false;
        string s = "Device authentication failed.";
        if (obj.Errors != null)
        {
            s += "Error: " + obj.Errors.JSON;
        }
        UnityEngine.Debug.LogError(s);
        Authenticate();
    }

    
    /// <summary>
    /// Realtime at which the most recent device authentication started. It is written by the
    /// IsDeviceAuthenticating setter.
    /// </summary>
    private static float lastDeviceAuthenticatingStart = 0;
    /// <summary>
    /// Mirrors the already-authenticated branch of Authenticate: clears the in-flight flag, raises
    /// onReadyToSendRequests, then logs in.
    /// </summary>
    private void OnDeviceAuthSuccess(AuthenticationResponse obj)
    {
        IsDeviceAuthenticating = false;
        if (onReadyToSendRequests != null)
            onReadyToSendRequests();
        Login();
    }

	/// <summary>
	/// Logs an error and returns false when IsLoggedIn is false or User is null. It does not throw,
	/// and the request wrappers in this class send their request whatever it returns.
	/// </summary>
	public bool CheckUserLoggedIn () {
		if (!IsLoggedIn || this.User==null) {
			Debug.LogError("User is not logged in!");
			return false;
		}
		return true;
	}
	/// <summary>
	/// Virtual so a subclass can change how login starts. The work runs in Login_Coroutine on this
	/// object.
	/// </summary>
	public virtual void Login() {        
		base.StartCoroutine (Login_Coroutine ());
    }

    /// <summary>
    /// Throttles user refetches to one per getUserLimitTime (7) seconds of Time.time; a
    /// lastGetUserTime of 0 means never. For example, after a call at 10 s, a call at 15 s is
    /// ignored and one at 17 s goes through. GetCurrentUser still answers from the cached User when
    /// one exists.
    /// </summary>
    public void ReGetCurrentUser()
    {
        if (lastGetUserTime == 0 || lastGetUserTime + getUserLimitTime <= Time.time)
        {
            lastGetUserTime = Time.time;
            GetCurrentUser(true, OnLoginSuccess, OnLoginFailed);
        }
    }

    /// <summary>
    /// Stores the data so it can be read later, then forwards it to GameManager.
    /// </summary>
    public void OnServerMaintenance(ServerMaintenanceData maintenanceData)
    {
        LastServerMaintenanceData = maintenanceData;
        Core.GameManager.instance.OnServerMaintenance(maintenanceData);
    }

    #region Campaign Scores
    /// <summary>
    /// With scores cached and force false, it returns early and calls the callback only when
    /// forceCallback is true. Otherwise it fetches from the server when enabled, or builds a local
    /// placeholder. The fetched list is stored sorted, but the callback receives the list in the
    /// order the server sent it.
    /// </summary>
    public void CacheCampaignScores(System.Action<List<CampaignScore>> callback = null, bool force = false, bool forceCallback = false)
    {
        if (CampaignScores != null && force == false)
        {
            if (callback != null && forceCallback)
            {
                callback(CampaignScores);
            }
            return;
        }

		if (IsEnabled) {
			GetCampaignScoresList(campaignScores => {
				// Checked again inside the response because another call may have filled
				// CampaignScores while this request was pending; without force the earlier result
				// is kept and the callback is skipped.
				if (CampaignScores != null && force == false){
					Debug.Log("CampaignScores list is already cached and force = false");
					return;
				}
				CampaignScores = campaignScores.OrderBy(campaign => campaign.CampaignStage).ToList();
				if (callback != null){
					callback(campaignScores);
				}
			}, () => Debug.LogError("Failed to get campaingScores") );
		} else {
			if (CampaignScores != null && force == false){
				Debug.Log("CampaignScores list is already cached and force = false");
				return;
			}
			// Offline placeholder: one score with 3 stars and every other field at its default.
			CampaignScores = new List<CampaignScore>{new CampaignScore{ stars = 3 }};
            if (callback != null)
            {
                callback(CampaignScores);
            }
		}
    }
    #endregion


	/// <summary>
	/// Restores the in-game thresholds of 10 and 30 seconds.
	/// </summary>
	public void SetDefaultTimeToShowReconnect() {
		timeToShowReconnect = defaultTimeToShowReconnect;
		timeToShowForcedReconnect = defaultTimeToShowForcedReconnect;
	}

	/// <summary>
	/// Cases of timeToShowReconnect == outgameTimeToShowReconnect (all 60):
	/// 1. On login screen.
	/// 2. On register username screen.
	/// </summary>
	public void SetOutgameTimeToShowReconnect() 
    {
		// Uses 60 seconds for both thresholds, so the slower out-of-game screens show popups
		// later.
		timeToShowReconnect = outgameTimeToShowReconnect;
		timeToShowForcedReconnect = outgameTimeToShowForcedReconnect;
	}

    /// <summary>
    /// The threshold is doubled when there is no User. With defaults, a logged-in player sees the
    /// popup after 10 s of disconnection and a player without a User after 20 s; with out-of-game
    /// values these become 60 s and 120 s.
    /// </summary>
    public bool IsTimeToShowReconnect()
    {
        return (User != null && DisconnectTime >= timeToShowReconnect) || (User == null && DisconnectTime >= timeToShowReconnect * 2);
    }
    /// <summary>
    /// Same doubling rule as the soft popup. ForceShowDisconnectedPopup makes it true whatever the
    /// elapsed time.
    /// </summary>
    public bool IsTimeToShowForcedReconnect()
    {
        return (User != null && DisconnectTime >= timeToShowForcedReconnect) || (User == null && DisconnectTime >= timeToShowForcedReconnect * 2) || ForceShowDisconnectedPopup;
    }

    /// <summary>
    /// Returns the same effective threshold that IsTimeToShowReconnect uses. Update compares
    /// PauseManager's LastPauseTime against it.
    /// </summary>
    public float GetTimeToShowReconnect()
    {
        if (User == null)
        {
            return timeToShowReconnect * 2;
        }
        return timeToShowReconnect;
    }
    /// <summary>
    /// Forced-popup counterpart of GetTimeToShowReconnect, doubled in the same way when User is
    /// null.
    /// </summary>
    public float GetTimeToShowForcedReconnect()
    {
        if (User == null)
        {
            return timeToShowForcedReconnect * 2;
        }
        return timeToShowForcedReconnect;
    }

    /// <summary>
    /// Records the attempt time, drops the GS connection, then branches on the GS state. If GS is
    /// authenticated or not available, it resets and reconnects, and authenticates only if GS has
    /// become available straight away; otherwise GS is available but unauthenticated and only
    /// Authenticate is called.
    /// </summary>
    protected void Reconnect()
    {
        LastReconnectTry = UnityEngine.Time.time;
        UnityEngine.Debug.LogWarning("DB disconnect time: " + DisconnectTime + "\nLost connection to server. Reconnecting...");

        GameSparks.Core.GS.Disconnect();
        if (GS.Available && GS.Authenticated || !GS.Available)
        {
            GS.Reset();
            GS.Reconnect();
            if (GameSparks.Core.GS.Available)
            {
                Authenticate();
            }

            return;
        }
        if (!GS.Authenticated)
        {
            Authenticate();
            return;
        }
        GS.Reset();
	}

    /// <summary>
    /// Set by ForceDisconnect and cleared only in RestartApplication_Part1. While set, Update makes
    /// no automatic Reconnect calls and OnGameSparkAvailable does not authenticate.
    /// </summary>
    public bool IsForceDisconnected { get { return isForceDisconnected; } }
    bool isForceDisconnected;

    /// <summary>
    /// Makes IsTimeToShowForcedReconnect true at once; Update shows the network-error popup with
    /// ForceShowDisconnectedPopupReason and then clears this flag.
    /// </summary>
    public bool ForceShowDisconnectedPopup { get; set; }
    public string ForceShowDisconnectedPopupReason { get; set; }

    /// <summary>
    /// Cuts the GS connection and marks it deliberate, so Update will not reconnect on its own.
    /// Only an application restart clears the mark. Both analytics channels record the reason.
    /// </summary>
    public void ForceDisconnect(string reason)
    {
        Debug.Log("Force backend disconnect, reason: " + reason);
        isForceDisconnected = true;
        GameSparks.Core.GS.Instance.Disconnect();

        RealtimeAnalyticsManager.SendForceDBDisconnect(reason);
        AnalyticsManager.SendForceDBDisconnect(reason);
    }


    /// <summary>
    /// Static so it can be called without an instance. The popup's button restarts the application
    /// and passes the reason on, and both analytics channels record the reason even when the popup
    /// is skipped.
    /// </summary>
    public static void ShowNetworkErrorPopup(string reason)
    {
        Debug.Log("ShowNetworkErrorPopup, reason: " + reason);

        // If an AFK or disconnect popup is already on screen it is left in place; otherwise the
        // current popup is closed first so the network-problem popup shows at once.
        if (!PopupWindow.instance.IsAfkOrDCPopupShown)
		{
			PopupWindow.instance.CloseCurrentPopup ();
			PopupWindow.Show (PopupCase.GeneralNetProblem, () => {
				RestartApplicationFromPupup(reason);
			});
		}
		// DEV builds also float the reason as on-screen text.
		if (VersionManager.VersionInfo.buildStage == Stage.DEV && FloatingText.instance)
		{
			FloatingText.instance.Show ("[DEV]Disconnect popup reason: " + reason);
		}

        RealtimeAnalyticsManager.SendDisconnectPopupReason(reason);
        AnalyticsManager.SendDisconnectPopupReason(reason);
    }

    /// <summary>
    /// Clears SocialManager's login-in-progress flag, then fetches the current user with the normal
    /// login success and failure handlers.
    /// </summary>
    public void LoginUser()
    {
        Debug.Log("GET CURRENT USER");
        SocialManager.instance.IsLoginInProgress = false;
        GetCurrentUser( true, OnLoginSuccess, OnLoginFailed );
    }

    /// <summary>
    /// Returns null when no entry exists for uid, because TryGetValue leaves the out value at its
    /// default.
    /// </summary>
    public MatchmakingData TryGetPvpLockCacheForUid(string uid)
    {
        MatchmakingData data = null;
        pvpLockCache.TryGetValue(uid, out data);
        return data;
    }
    public void SetPvpLockCacheForUid(string uid, MatchmakingData matchmakingData)
    {
        pvpLockCache[uid] = matchmakingData;
    }

    /// <summary>
    /// Runs the wait on GameManager's instance because this method is static and needs a live
    /// object to host the coroutine.
    /// </summary>
    public static void RestartApplicationInDelay(int delayInSec, string reason)
    {
        GameManager.instance.StartCoroutine(RestartApplicationInDelayCoroutine(delayInSec, reason));
    }

    /// <summary>
    /// WaitForSecondsRealtime ignores timeScale, so the delay holds even while the game is paused.
    /// timeScale is then set back to 1 so the restarted scenes do not begin frozen.
    /// </summary>
    private static System.Collections.IEnumerator RestartApplicationInDelayCoroutine(int delayInSec, string reason)
    {
        yield return new WaitForSecondsRealtime(delayInSec);
        Time.timeScale = 1f;
        RestartApplication(reason);
    }

    /// <summary>
    /// Prefixes the reason so analytics can tell popup-driven restarts apart. A null or empty
    /// reason becomes the word unknown.
    /// </summary>
    public static void RestartApplicationFromPupup(string reason = null)
    {
		if (StringExtensions.IsNotNullOrEmpty(reason))
		{
			RestartApplication("Restart popup click for reason " + reason);
		}
		else{
			RestartApplication("Restart popup click for reason unknown");
		}
    }

    /// <summary>
    /// Runs the three restart stages in order: tear down and load Empty, load Main and show the
    /// loading screen, then reset the context panel. Each stage is also public.
    /// </summary>
    public static void RestartApplication(string reason = null, bool showLoadingScreen=true)
    {
		RestartApplication_Part1(reason, showLoadingScreen);
		RestartApplication_Part2(reason, showLoadingScreen);
		RestartApplication_Part3(reason, showLoadingScreen);
	}

	/// <summary>
	/// A null reason becomes "undefined" for logging and analytics. This stage clears queued
	/// popups, resets and reconnects GS when it is available, clears the force-disconnect mark,
	/// stops GUI systems, loads Empty, destroys carried-over objects, hides the throbber and resets
	/// all static state marked for app reset.
	/// </summary>
	public static void RestartApplication_Part1(string reason = null, bool showLoadingScreen=true)
    {
		if (reason == null)
		{
			reason = "undefined";
		}
		Debug.LogWarning("DB Reset, Reconnect and Restart Application" + ", reason: " + reason);

		RealtimeAnalyticsManager.SendRestartAppliaction(reason);
        AnalyticsManager.SendRestartAppliaction(reason);

		if (VersionManager.VersionInfo.buildStage == Stage.DEV && FloatingText.instance)
		{
			FloatingText.instance.Show ("[DEV]RestartApplication reason: " + reason);
		}
        if (PopupManager.instance.IsQueueEmpty == false)
        {
            PopupManager.instance.ClearPopupsQueue();
        }
        if (GS.Available)
        {
            GS.Reset();
            GS.Reconnect();
        }
        // Clearing this lets Update make automatic reconnect attempts again after the restart.
        BackendServices.instance.isForceDisconnected = false;

        StopGUIBeforeRestart();

        GameFlowAnalyser.RegisterFlowPoint("LoadScene Empty");
        // Single-mode LoadScene completes on the next frame, so the cleanup below runs while the
        // current scene's objects still exist.
        SceneManager.LoadScene("Empty");
        GameFlowAnalyser.RegisterEndFlowPoint("LoadScene Empty");

        Core.GameManager.ResumeGameplay();
        ClearObjectsFromScene();
		LoadingThrobber.instance.HideThrobber();
        Core.GameManager.ResumeGameplay();
        // Reflection-based reset of static state. It runs after the objects are destroyed so the
        // new scenes start from default values.
        OnAppReset();

        Core.GameManager.ResumeGameplay();
    }

	/// <summary>
	/// Loads Main on top of the Empty scene from the previous stage. When showLoadingScreen is true
	/// the loading screen is shown and reset, and the camera clear flags changed before the restart
	/// are put back.
	/// </summary>
	public static void RestartApplication_Part2(string reason = null, bool showLoadingScreen=true)
	{
		GameFlowAnalyser.RegisterFlowPoint("LoadScene Main");
		Debug.Log("Scene cleaned. Loading Main");
		SceneManager.LoadScene("Main");
		GameFlowAnalyser.RegisterEndFlowPoint("LoadScene Main");


		if (showLoadingScreen)
		{
			LoadingScreen.instance.Show();
			LoadingScreen.instance.Reset();
		}

		// Undoes ChangeCameraClearFlagsToDontClear from StopGUIBeforeRestart.
		GUICommon.instance.RevertCameraClearFlags ();
	}

	/// <summary>
	/// Hides and reinitialises the context panel when one exists; without one this stage does
	/// nothing.
	/// </summary>
	public static void RestartApplication_Part3(string reason = null, bool showLoadingScreen=true)
	{
		if (GUIContextPanel.Instance)
		{
			GUIContextPanel.Instance.Hide();
			GUIContextPanel.Instance.ReInit();
		}
	}

    /// <summary>
    /// Puts the HUD back to the Common hierarchy and stops the camera from clearing, so the last
    /// frame stays on screen while scenes switch. It also stops the tutorial, hides the chest and
    /// hero hall, and halts every running first-time-user event. A missing HUD is logged as an
    /// error but does not stop the restart.
    /// </summary>
    private static void StopGUIBeforeRestart()
    {
        if (PlayerHUD.instance)
        {
			PlayerHUD.instance.ChangeDisplayHierarchy(PlayerHUD.DisplayHierarchy.Common);
		}
        else
        {
            Debug.LogError("PlayerHUD.instance is null during RestartApplication()!");
        }

        GUICommon.instance.ChangeCameraClearFlagsToDontClear();
        GUICommon.instance.OnApplicationRestart();
        if (TutorialManager.instance) TutorialManager.instance.StopTutorial();
        if (ChestAndHeroHall.instance!=null)
            ChestAndHeroHall.instance.HideAll();
        if (FTUEEventsManager.instance)
        {
            FTUEEventsManager.instance.EmergencyStopAllFTUEEvents();
        }
    }

    /// <summary>
    /// FindObjectsOfType returns only active loaded objects, so inactive ones survive this pass.
    /// The whole GameObject is destroyed, not just the component, and Destroy takes effect at the
    /// end of the frame.
    /// </summary>
    private static void ClearObjectsFromScene()
    {
        // Clean DontDestroyOnLoad
        var dontDestroyOnLoads = FindObjectsOfType<DontDestroyOnLoad>();
        for (int i = 0; i < dontDestroyOnLoads.Length; i++)
        {
            // The GameObject carrying GUICommon is kept: later restart stages and the GUICommon
            // calls below still use it. Unity's bool conversion makes GetComponent(...) == false
            // true when the object has no GUICommon.
            if (dontDestroyOnLoads[i] != null && dontDestroyOnLoads[i].gameObject != null && dontDestroyOnLoads[i].gameObject.GetComponent<GUICommon>() == false)
            {
                Destroy(dontDestroyOnLoads[i].gameObject);
            }
        }
        // Clean asset bundle manager
        var assetBundleManagers = FindObjectsOfType<AssetBundleManager>();
        for (int i = 0; i < assetBundleManagers.Length; i++)
        {
            if (assetBundleManagers[i] != null && assetBundleManagers[i].gameObject != null)
            {
                Destroy(assetBundleManagers[i].gameObject);
            }
        }

        // Clean all observable handlers
        ObservableHandler[] observableHandlers = FindObjectsOfType<ObservableHandler>();
        for (int i = 0; i < observableHandlers.Length; i++)
        {
            if (observableHandlers[i] != null && observableHandlers[i].gameObject != null)
            {
                Destroy(observableHandlers[i].gameObject);
            }
        }
        // GUICommon survives the restart, so it drops its tutorial objects itself, and
        // BroadcastMessage lets its own object and children prepare for the restart.
        if (PersistentSingleton<GUICommon>.instance)
        {
            PersistentSingleton<GUICommon>.instance.DestroyTutorialObjects();
            PersistentSingleton<GUICommon>.instance.BroadcastMessage("OnGUICommonPrepareForRestart");
        }
    }

    /// <summary>
    /// Calling after data from network deleting
    /// </summary>
    static void OnAppReset()
    {
        // Scans every type in every loaded assembly. For types marked DefaultValueOnAppResetClass,
        // it assigns each marked property and field its attribute's DefaultValue, empties static
        // events, and calls marked static methods. Members are set with a null target, which
        // addresses static members.
        foreach (var asm in System.AppDomain.CurrentDomain.GetAssemblies())
        {
            foreach (var type in asm.GetTypes())
            {
                if (type.HasAttribute<DefaultValueOnAppResetClass>())
                {
                    var props = type.GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    var fields = type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    // Only public static events are collected, matching the static backing-field
                    // lookup below.
                    var events = type.GetEvents(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                    foreach (var prop in props)
                    {
                        var attrs = prop.GetCustomAttributes(typeof(DefaultValueOnAppReset), false);
                        if (attrs.Length == 0)
                            continue;
                        var defaultValue = ((DefaultValueOnAppReset) attrs[0]).DefaultValue;
                        if (defaultValue == null)
                            if (prop.DeclaringType.IsValueType)
                                defaultValue = System.Activator.CreateInstance(prop.DeclaringType); //basically default(T)
                        prop.SetValue(null, defaultValue, null);
                    }
                    foreach (var field in fields)
                    {
                        var attrs = field.GetCustomAttributes(typeof(DefaultValueOnAppReset), false);
                        if (attrs.Length == 0)
                            continue;
                        var defaultValue = ((DefaultValueOnAppReset) attrs[0]).DefaultValue;
                        if (defaultValue == null)
                            if (field.DeclaringType.IsValueType)
                                defaultValue = System.Activator.CreateInstance(field.DeclaringType); //basically default(T)
                        field.SetValue(null, defaultValue);
                    }
                    foreach (var evt in events)
                    {
                        // A field-like static event keeps its delegate in a private static field
                        // with the event's name; setting that field to null drops every
                        // subscriber.
                        var backingField = type.GetField(evt.Name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                        backingField.SetValue(null, null);
                    }
                    var methods = type.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    foreach (var method in methods)
                    {
                        var attrs = method.GetCustomAttributes(typeof(DefaultValueOnAppResetMethod), false);
                        if (attrs.Length == 0)
                            continue;
                        // Only static methods are invoked, and with no arguments.
                        if (method.IsStatic)
                            method.Invoke(null,null);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Flushes pending settings without blocking other requests, because the app is closing and no
	/// reply will be awaited.
	/// </summary>
	protected void OnApplicationQuit()
	{
        IsShuttingDown = true;
        SendDefendAndAttackSettingsBatch(false);
	}

    /// <summary>
    /// Sends the pending settings when the app goes to the background; returning from pause does
    /// nothing here.
    /// </summary>
    protected void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            SendDefendAndAttackSettingsBatch(false);
        }
	}

	/// <summary>
	/// Each frame does four things in order. First it refreshes lastAvailableTime while connected.
	/// Then it holds the timer while the web config is still loading or game loading is blocked.
	/// Then it shows the soft or the forced reconnect popup. Last it retries the connection.
	/// Nothing here runs after the forced popup has set stopReconnecting, or with the backend off.
	/// </summary>
	protected virtual void Update() {
        // Runs even when stopReconnecting is set, because it sits before the early return. A live
        // connection therefore refreshes the clock, closes a Reconnecting popup and re-arms
        // reconnect handling.
        if (GS.Available && GS.Authenticated == true)
        {
            lastAvailableTime = UnityEngine.Time.realtimeSinceStartup;
            if (PopupWindow.instance != null && PopupWindow.instance.CurrentPopupMessage != null && PopupWindow.instance.CurrentPopupMessage.popupCase == PopupCase.Reconnecting)
            {
                stopReconnecting = false;
                PopupManager.instance.CloseReconnectingPopup();
            }
            // Resets PauseManager's pause time while connected, so the LastPauseTime checks below
            // start fresh.
            PauseManager.instance.ResetPauseTime();
        }

        // With the backend off (a demo build) there is no connection to wait for.
        if (stopReconnecting || !IsEnabled)
        {
            return;
        }
		// Treats the connection as fine while there is no web config, while its data has been
		// downloading for under 20 seconds, or while it blocks game loading. If the config
		// download is still failing after 20 seconds, the disconnect clock starts running.
		if (GameWebConfig.instance == null || ((GameWebConfig.instance.Data == null && GameWebConfig.instance.CurrentDownloadTime < 20) 
		                                       || GameWebConfig.instance.IsGameLoadingBlocked))
        {
            lastAvailableTime = UnityEngine.Time.realtimeSinceStartup;
        }
        
        // No popups during the first 10 realtime seconds after Awake, so start-up connection time
        // is not reported.
        if (UnityEngine.Time.realtimeSinceStartup - awakeRealTime >= 10)
        {
            // The soft popup appears once the threshold is reached, as long as PauseManager's
            // LastPauseTime does not exceed the same threshold. ShowConnectingPopup keeps it from
            // stacking over other popups.
            if(IsTimeToShowReconnect() && PauseManager.instance.LastPauseTime <= GetTimeToShowReconnect())
            {
                ShowConnectingPopup();
            } 
            if(IsTimeToShowForcedReconnect() && PauseManager.instance.LastPauseTime <= GetTimeToShowForcedReconnect())
            {
                var dctime = DisconnectTime;
                Debug.Log("DisconnectTime: "+dctime+", timeToShowForcedReconnect: "+timeToShowForcedReconnect+", ForceShowDisconnectedPopup: "+ForceShowDisconnectedPopup);
                // Set before anything else, so on later frames Update returns early and neither
                // popup nor Reconnect runs again until the connection comes back or the app
                // restarts.
                stopReconnecting = true;

                if (TutorialManager.instance) TutorialManager.instance.StopTutorial();
                if (ForceShowDisconnectedPopup)
                {
					ShowNetworkErrorPopup("ForceShowDisconnectedPopup::" + ForceShowDisconnectedPopupReason);
                }
                else
                {
                    ShowNetworkErrorPopup("Too long disconnect time");
                }
                // Cleared after use so the next forced popup needs a new request or a real
                // timeout.
                ForceShowDisconnectedPopup = false;
            }
        }

        // Retries only after more than 5 s of disconnection, at most once per reconnectTryInterval
        // (3 s of Time.time), and never while force-disconnected or mid-authentication. For
        // example, with LastReconnectTry at 20 the next attempt can start once Time.time passes
        // 23.
        if (IsEnabled && DisconnectTime > 5.0f &&
            LastReconnectTry + reconnectTryInterval < Time.time && !IsForceDisconnected && !IsDeviceAuthenticating)
        {
            Reconnect();
        }
	}
    /// <summary>
    /// Shows the Reconnecting popup only when no popup is open, so it never replaces another popup
    /// and is not re-opened every frame while it is visible.
    /// </summary>
    private void ShowConnectingPopup()
    {
        if(PopupWindow.instance != null && PopupWindow.instance.CurrentPopupMessage != null)
        {
            return;
        }

        PopupWindow.Show(PopupCase.Reconnecting);
    }

    /// <summary>
    /// Fetches a well-known public page and, if that fails or lacks the marker text, a second one.
    /// It returns true when either response's first 80 characters contain the marker. The calls are
    /// synchronous, so the calling frame waits for them.
    /// </summary>
    bool CheckNetworkConnection()
    {
        string htmlText = GetHtmlFromUri("http://www.google.com");
        if (htmlText == string.Empty || htmlText.Contains("schema.org/WebPage") == false)
        {
            htmlText = GetHtmlFromUri("http://www.bing.com");
            if (htmlText == string.Empty || htmlText.Contains("schema.org/WebPage") == false)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Returns the first 80 characters of the body for a 200–298 status, or an empty string for any
    /// other status or any exception. A single Read fills the buffer, and all 80 slots are
    /// appended: if only 50 characters arrive, the last 30 are '\0'.
    /// </summary>
    string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(resource);

        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        char[] cs = new char[80];
                        reader.Read(cs, 0, cs.Length);
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            return string.Empty;
        }
        return html;
    }
    /// <summary>
    /// Called when GameSparks reports it is available. It authenticates when GS is not
    /// authenticated or there is no local user, unless the connection was cut on purpose or an
    /// authentication is already running.
    /// </summary>
    private void OnGameSparkAvailable()
    {
        if (!GS.Authenticated || User.LocalUser == null)
            if (!IsForceDisconnected && !IsDeviceAuthenticating)
            {
                Authenticate();
            }
    }

    /// <summary>
    /// Waits frame by frame until common data is loaded. If the web config is missing it is fetched
    /// first, and while the config blocks game loading it waits in 1-second steps of scaled time.
    /// The login itself is then handed to SocialManager.
    /// </summary>
    IEnumerator Login_Coroutine() 
    {
        while (InitializingState.IsCommonLoaded == false)
        {
            yield return null;
        }
        if (GameWebConfig.instance.Data == null)
        {
            Debug.Log("Waiting for game web config get and availability...");
            yield return StartCoroutine(GameWebConfig.instance.RefreshConfigData());
        }
        if (GameWebConfig.instance.IsGameLoadingBlocked)
            Debug.Log("Broken user login by GameWebConfig");
        while (GameWebConfig.instance.IsGameLoadingBlocked)
        {
            yield return new WaitForSeconds(1);
        }
        SocialManager.instance.Login(false, false);
    }

    /// <summary>
    /// Makes sure the automatic second login through Google Play Games happens once per instance.
    /// </summary>
    bool isAutologgedToGPGS = false;
    /// <summary>
    /// Stores the user, which rebuilds the HUD, tells PlayerPrefsManager, hides the under-attack
    /// popup and checks maintenance. Only then does it mark the login, raise onLoginSuccess, sync
    /// server time and link a missing social ID or repeat the Google Play login once.
    /// </summary>
    void OnLoginSuccess(User user) 
    {
        Debug.Log("OnLoginSuccess");
        User = user;
        PersistentSingleton<PlayerPrefsManager>.instance.OnPlayerLogged();

        if (GUICommon.instance.underAttackPopup.IsVisible)
        {
            GUICommon.instance.underAttackPopup.Hide ();
        }
        ServerMaintenanceData maintenanceData = user.CurrentServerMaintenanceState;
        
        // If maintenance is in progress (start less than 1 away), the login is handed to the
        // maintenance flow and IsLoggedIn stays false. If it is only scheduled, the manager is
        // told and login continues.
        if (maintenanceData != null && user.CurrentServerMaintenanceState.TimeLeftToEnd > 0)
		{
			if (maintenanceData.TimeLeftToStart < 1)
			{
				ServerMaintenanceManager.instance.OnLoginMaintenance ();
				return;
			}
         	else
			{
                ServerMaintenanceManager.instance.OnServerMaintenance(maintenanceData);
			}
		}
        IsLoggedIn = true;
        if (onLoginSuccess != null)
            onLoginSuccess();
        TimeManager.CreateServerTimeDiff(false);
        Debug.LogWarningFormat("LOGIN[{0}] -> PLATFORM: {1}, GC: {2}, GP: {3}",
            SocialManager.instance.IsLoggedIn, SocialManager.instance.CurrentPlatformType, user.GameCenterId, user.GooglePlayId);
        SocialPlatformType socialPlatform = SocialManager.instance.CurrentPlatformType;
        // && binds tighter than ||, so this reads: logged into the platform, and either on Google
        // Play Games with no GooglePlayId stored or on Game Center with no GameCenterId stored.
        // That user then gets the ID linked.
        if (SocialManager.instance.IsLoggedIn &&
            (socialPlatform == SocialPlatformType.GooglePlayGameServices && string.IsNullOrEmpty(user.GooglePlayId) ||
            socialPlatform == SocialPlatformType.GameCenter && string.IsNullOrEmpty(user.GameCenterId)))
        {
            Debug.LogWarning("LOGIN SUCCESS: [1]");
            AddUserSocialID(() =>
            {
                Debug.Log("USER ID LOGGED TO DB2");
            }, () =>
            {
                Debug.Log("FAILED TO ADD USER ID TO DB2");
            });
        }
        else if (socialPlatform == SocialPlatformType.GooglePlayGameServices && 
            string.IsNullOrEmpty(user.GooglePlayId) == false && isAutologgedToGPGS == false && LoadingScreen.instance.IsVisible)
        {
            isAutologgedToGPGS = true;
            Debug.LogWarning("LOGIN SUCCESS: [2]");
            Debug.Log("autolog user gpgs!");
            SocialManager.instance.Login(false, false);
        }
    }

    /// <summary>
    /// A missing user starts registration. Any other reason schedules a new login attempt in 30
    /// scaled seconds, reports analytics and shows the popup for that reason; reasons without their
    /// own popup get the network-error popup.
    /// </summary>
    void OnLoginFailed(LoginFailReasonData reasonData)
    {
        Debug.LogWarning("LOGIN FAILED: [1] - " + reasonData.reason);
        if (reasonData.reason == LoginFailReason.MissingUser)
        {
            TryRegisterMissingUser();
        } 
        else 
        {
            Debug.LogWarning("LOGIN FAILED: [2] - " + reasonData.reason);
            Debug.LogWarning("Login failed, reason: " + reasonData.reason);
            StartCoroutine(RetryLoginAfterTime(30));

            AnalyticsManager.SendLoginFail(reasonData.reason);

            if (reasonData.reason == LoginFailReason.Attacked)
            {
                // For the Attacked reason, battleStartTime is read with .Value, so the server must
                // supply it.
                GUICommon.instance.underAttackPopup.Show(reasonData.battleStartTime.Value, reasonData.currentUserLevel);
            }
            else if (reasonData.reason == LoginFailReason.Banned)
			{
				GUICommon.instance.bannedPopup.Show();
            }
			else if (reasonData.reason == LoginFailReason.MaintenanceSever)
			{
				ServerMaintenanceManager.instance.OnLoginMaintenance ();
            }
			else{
				ShowNetworkErrorPopup("Login fail because of unsupported reason("+reasonData.reason.ToString()+")");
			}
        }
    }

    /// <summary>
    /// Makes a name of "Player" plus a number from 0 to 98,999... (Random.Range's int max is
    /// exclusive, so up to 99998), right-aligned in five characters: 42 gives "Player   42". On
    /// failure it tries again at once with a new number; a call made while a registration is still
    /// pending is ignored by Register.
    /// </summary>
    void TryRegisterMissingUser()
    {
        Register("Player" + string.Format("{0,5}", UnityEngine.Random.Range(0,99999)), user => OnLoginSuccess(user), error => 
        {
            Debug.LogError("Failed to register user, error: " + error);
            TryRegisterMissingUser();
        });
    }

    /// <summary>
    /// Uses scaled time for the wait and skips the attempt if a login succeeded in the meantime.
    /// </summary>
    IEnumerator RetryLoginAfterTime(float time) 
    {
        yield return new WaitForSeconds(time);
        if (IsLoggedIn == false)
        {
            yield return StartCoroutine(Login_Coroutine());
        }
    }

	/// <summary>
	/// Scene names are lowercased before matching. While the local user has not finished the
	/// tutorial, loading a scene whose name contains mapattack or mapdefend sets the hero from the
	/// campaign stage.
	/// </summary>
	void OnSceneLoaded (Scene scene, LoadSceneMode loadMode)
	{
        string sceneName = scene.name.ToLower();
        if (User.LocalUser != null && User.LocalUser.TutorialFinished == false)
        {
            if (sceneName.Contains("mapattack") || sceneName.Contains("mapdefend"))
            {
                User.LocalUser.SetHeroIdDependentOnCampaignStage();
            }
        }
	}
    
    #region Settings

	/// <summary>
	/// Like the other settings methods here, it changes User straight away, records the change in
	/// settingsBatch and asks GameManager to send the batch after 60 seconds. The success callback
	/// is called right away, before any server reply.
	/// </summary>
	public void UpdateDefendSettingsEntities(PlayerDefendSettings settings, System.Action successCallback, System.Action failCallback=null)
	{
        CheckUserLoggedIn();
        PersistentSingleton<GameManager>.instance.UseAfterTime(60, SendDefendAndAttackSettingsBatch);
        User.DefendSettings = UserDefendSettings.FromPlayerDefendSettings (settings);
        // The batch keeps a reference to the same list, so later entity edits are included when
        // the batch is sent.
        settingsBatch.defendSettingsEntities = User.DefendSettings.Entities;
        if (successCallback != null)
            successCallback();
    }

    /// <summary>
    /// Stores the batch entry under "Deck" plus the index, e.g. index 2 gives "Deck2", so a second
    /// edit to the same deck replaces the first pending one.
    /// </summary>
    public void UpdateSettings(int index, PlayerAttackSettings settings, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        PersistentSingleton<GameManager>.instance.UseAfterTime(60, SendDefendAndAttackSettingsBatch);
        User.AttackSettings[index] = UserAttackSettings.FromPlayerAttackSettings(settings);
        string attackKeyName = "Deck" + index;
        settingsBatch.attackSettings[attackKeyName] = User.AttackSettings[index];
        if (successCallback != null)
            successCallback();
    }

	/// <summary>
	/// Package names must not contain '_'. The first name that does is logged, and the method
	/// returns before anything changes, calling neither callback.
	/// </summary>
	public void UpdateDefendDeck(List<string> deckPackageNames, int deckId, System.Action successCallback, System.Action failCallback=null)
	{
        CheckUserLoggedIn();
        foreach (var deckPackageName in deckPackageNames)
        {
            if (deckPackageName.Contains("_"))
            {
                Debug.LogError("In deck is card code name, not package name: " + deckPackageName);
                return;
            }
        }
        User.DefendSettings.SetDeck(deckPackageNames, deckId);
        PersistentSingleton<GameManager>.instance.UseAfterTime(60, SendDefendAndAttackSettingsBatch);

        // Keyed like the attack decks, e.g. deck 1 gives "Deck1", and stores the caller's list
        // itself rather than a copy.
        settingsBatch.deckPackageNames["Deck" + deckId] = deckPackageNames;
        if (successCallback != null)
            successCallback();
    }

    /// <summary>
    /// The batch's deckId counts as pending whenever it is 0 or more, so setting it here makes the
    /// next send include it.
    /// </summary>
    public void UpdateUsedDefendDeckId(int deckId, System.Action successCallback = null, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        PersistentSingleton<GameManager>.instance.UseAfterTime(60, SendDefendAndAttackSettingsBatch);
        settingsBatch.deckId = deckId;
        User.DefendSettings.UsedDeckId = deckId;
        if (successCallback != null)
            successCallback();
    }
    
    /// <summary>
    /// The success callback receives the new entity's list index, which is Count - 1 after the add:
    /// with 4 entities before, it gets 4.
    /// </summary>
    public void AddEntityInstance(EntityInstance entity, System.Action<int> successCallback, System.Action failCallback=null)
    {
        CheckUserLoggedIn();
		PersistentSingleton<GameManager>.instance.UseAfterTime(60, SendDefendAndAttackSettingsBatch);
        User.LocalUser.DefendSettings.Entities.Add(entity);
        User.LocalUser.OnEntitiesListchanged();
        settingsBatch.defendSettingsEntities = User.DefendSettings.Entities;
        if (successCallback != null)
        {
            successCallback(User.DefendSettings.Entities.Count-1);
        }
    }

    /// <summary>
    /// instanceId is a list index. Out of range means no change and only the fail callback,
    /// although the 60-second send is already scheduled. RemoveAt shifts every later entity down
    /// one index, so indices held elsewhere move.
    /// </summary>
    public void RemoveEntityInstance(int instanceId, System.Action successCallback, System.Action failCallback=null)
    {
        CheckUserLoggedIn();
		PersistentSingleton<GameManager>.instance.UseAfterTime(60, SendDefendAndAttackSettingsBatch);
        if (User.DefendSettings.Entities.Count > instanceId)
        {
            User.DefendSettings.Entities.RemoveAt(instanceId);
        }
        else
        {
            if (failCallback != null)
            {
                failCallback();
            }
            
            return;
        }
        User.OnEntitiesListchanged();
        settingsBatch.defendSettingsEntities = User.DefendSettings.Entities;
        if (successCallback != null)
            successCallback();
    }

    /// <summary>
    /// Copies only Position2D, Rotation and IsArmed onto the stored entity; other fields of the
    /// passed entity are ignored. Out of range leads to the fail callback only.
    /// </summary>
    public void UpdateEntityInstance(int instanceId, EntityInstance entity, System.Action successCallback, System.Action failCallback=null)
    {
        CheckUserLoggedIn();
		PersistentSingleton<GameManager>.instance.UseAfterTime(60, SendDefendAndAttackSettingsBatch);
		if (User.DefendSettings.Entities.Count > instanceId)
        {
            var instance = User.DefendSettings.Entities[instanceId];
            instance.Position2D = entity.Position2D;
            instance.Rotation = entity.Rotation;
            instance.IsArmed = entity.IsArmed;
        }
        else
        {
            if (failCallback != null)
            {
                failCallback();
            }
            
            return;
        }
        User.LocalUser.OnEntitiesListchanged();
        // If the batch already carries the whole list, that covers this edit too. Otherwise the
        // change is recorded as a single update under "Instance" plus the index, e.g. "Instance3".
        if (settingsBatch.defendSettingsEntities != null)
            settingsBatch.defendSettingsEntities = User.DefendSettings.Entities;
        else
            settingsBatch.entityInstancesUpdates["Instance" + instanceId] = entity;
        if (successCallback != null)
            successCallback();
    }

	/// <summary>
	/// Blocking overload, used by the 60-second timer and by requests that flush settings first.
	/// </summary>
	public void SendDefendAndAttackSettingsBatch()
    {
        SendDefendAndAttackSettingsBatch(true);
    }

    /// <summary>
    /// Sends only when something is pending: attack decks, a deckId of 0 or more, defend deck
    /// names, single entity updates or the whole entity list. A whole list replaces any single
    /// updates. Either way the batch is replaced afterwards, so unsent changes are not kept.
    /// </summary>
    public void SendDefendAndAttackSettingsBatch(bool blockOtherRequestTillResponse)
    {
        if ((settingsBatch.attackSettings != null && settingsBatch.attackSettings.Count > 0) ||
            settingsBatch.deckId >= 0 ||
            ((settingsBatch.deckPackageNames != null && settingsBatch.deckPackageNames.Count > 0)
            || settingsBatch.entityInstancesUpdates != null && settingsBatch.entityInstancesUpdates.Count > 0
            || settingsBatch.defendSettingsEntities != null))
        {
            if (settingsBatch.defendSettingsEntities != null)
                settingsBatch.entityInstancesUpdates = null;
            // Single updates carry card code names that are swapped for the code name of the
            // user's matching card (with "Card" removed) before sending.
            TryFixEntityInstanceUpdates(settingsBatch.entityInstancesUpdates);

            var tempSwitcher = new Dictionary<UserAttackSettings, string>();
            // Up to the campaign stage that finishes PVP, and while the tutorial is unfinished,
            // attack decks are sent without hero IDs. The real IDs are kept in tempSwitcher.
            if (User.LocalUser.CampaignStage <= InitDataManager.instance.GameSettings.campaignIdFinishedForPVP &&
				!User.LocalUser.TutorialFinished && settingsBatch.attackSettings!=null && settingsBatch.attackSettings.Count>0)
            {
                foreach (var kvp in settingsBatch.attackSettings)
                {
                    tempSwitcher[kvp.Value] = kvp.Value.HeroId;
                    kvp.Value.HeroId = null;
                }
            }
            Debug.Log("Send attack and defend settings batch");
            new UpdateSettingsBatchRequest(settingsBatch, blockOtherRequestTillResponse).Send(() => 
            {
            }, OnSettingsBatchFail);
            // Puts the hero IDs back right after Send returns, so the local User keeps them.
            foreach (var kvp in tempSwitcher)
            {
                kvp.Key.HeroId = kvp.Value;
            }
        }
        settingsBatch = new AttackAndDefendSettingsBatch();
	}

    /// <summary>
    /// Empty or null input does nothing. Each update's card is looked up among the user's cards by
    /// base code name, and its CodeName is replaced by that card's code name without the "Card"
    /// text.
    /// </summary>
    void TryFixEntityInstanceUpdates(Dictionary<string,EntityInstance> entityInstancesUpdates)
    {
        if (entityInstancesUpdates == null || entityInstancesUpdates.Count == 0)
            return;
        foreach (var kvp in entityInstancesUpdates)
        {
            var userCard = User.FindGameCardByBaseCodeName(Card.CardToBaseCodeName(kvp.Value.CodeName), true);
            kvp.Value.CodeName = userCard.CodeName.Replace("Card", string.Empty);
        }
    }

    /// <summary>
    /// Cuts the connection on purpose, so Update stops retrying, then shows the network-error popup
    /// whose button restarts the application.
    /// </summary>
    void OnSettingsBatchFail()
    {
        Debug.Log("Show network error popup because of batch settings send fail");
        ForceDisconnect("Send batch settings fail");
        ShowNetworkErrorPopup("Send batch settings fail");
    }

    /// <summary>
    /// Raised at the end of UpdateLinkedCardsCollection once every entry is rebuilt.
    /// </summary>
    public event System.Action onLinkedListUpdated;

    /// <summary>
    /// One entry per base card code name, combining the user's owned card with the game card
    /// definition.
    /// </summary>
    public Dictionary<string, LinkedCard> LinkedCards = new Dictionary<string, LinkedCard>();

    /// <summary>
    /// Clears every entry, then refills them from the user's owned cards. Game cards nobody owns
    /// are added at their base version only: non-hero cards whose rarity equals their required drop
    /// rarity, and heroes at Common. Deck and inventory usage, the maximum visible rarity and
    /// listeners are refreshed afterwards. Entries are never removed.
    /// </summary>
    public void UpdateLinkedCardsCollection()
    {
        foreach (var kvp in LinkedCards)
        {
            kvp.Value.ClearCard();
        }
        foreach (UserGameCard userCard in User.Cards.Values)
        {
            string baseCodeName = userCard.BaseCodeName;

            if (LinkedCards.ContainsKey(baseCodeName))
            {
                LinkedCards[baseCodeName].UpdateByUserCard(userCard, false);
            }
            else
            {
                LinkedCards.Add(baseCodeName, new LinkedCard(userCard));
            }
        }

        foreach (var card in InitDataManager.instance.GameCards)
        {
            string baseCodeName = card.BaseCodeName;

            if (LinkedCards.ContainsKey(baseCodeName))
            {
                // Only entries still cleared after the owned-card pass (cards the user does not
                // own) take the base definition, so an owned card's entry keeps its user card.
                if (LinkedCards[baseCodeName].wasCleared)
                {
                    if ((card.category != CardCategory.Hero && card.rarity == card.requiredDropRarity) ||
                        (card.category == CardCategory.Hero && card.rarity == Rarity.Common))
                    {
                        LinkedCards[baseCodeName].UpdateByCard(card);
                    }
                }
            }
            else if ((card.category != CardCategory.Hero && card.rarity == card.requiredDropRarity) ||
                (card.category == CardCategory.Hero && card.rarity == Rarity.Common))
            {
                LinkedCards.Add(baseCodeName, new LinkedCard(card));
            }
        }

        UpdateCardsCollectionWithProperIcons();

        LinkedCard.UpdateMaxVisibleRarity();

        if (onLinkedListUpdated != null)
        {
            onLinkedListUpdated();
        }
    }

    /// <summary>
    /// The Where filters are lazy, so each enumeration reflects LinkedCards at that moment.
    /// </summary>
    public IEnumerable<KeyValuePair<string, LinkedCard>> GetOwnedLinkedCards()
    {
        return LinkedCards.Where(card => card.Value.UserCard != null);
    }

    public IEnumerable<KeyValuePair<string, LinkedCard>> GetNotOwnedLinkedCards()
    {
        return LinkedCards.Where(card => card.Value.UserCard == null);
    }

    public IEnumerable<KeyValuePair<string, LinkedCard>> GetOwnedHeroesLinkedCards()
    {
        return LinkedCards.Where(card => card.Value.UserCard != null && card.Value.GetGameCard().category == CardCategory.Hero);
    }

    /// <summary>
    /// The text is always built but written to the log only when isConsole is true.
    /// </summary>
    public void DebugLinkedCardsCollection(bool isConsole = false)
    {
        var sb = new System.Text.StringBuilder();
        foreach (var kvp in LinkedCards)
        {
            sb.AppendLine(string.Format("{0}, {1}, {2}", kvp.Key, 
                kvp.Value.UserCard == null ? "null" : kvp.Value.UserCard.CodeName, 
                kvp.Value.Card == null ? "null" : kvp.Value.Card.codeName));
        }
        if (isConsole)
        {
            Debug.Log(sb.ToString());
        }
    }

    public void ClearLinkedCardsEvents()
    {
        foreach (var kvp in LinkedCards)
        {
            kvp.Value.ClearEvents();
        }
    }

    /// <summary>
    /// Marks the selected attack deck's hero and cards as used in that deck, records which hero
    /// each inventory item is attached to, and marks defend Deck0 cards as used. Every referenced
    /// card must already have a LinkedCards entry, because the indexer throws on a missing key.
    /// </summary>
    private void UpdateCardsCollectionWithProperIcons()
    {
        var userAttackSettings = User.LocalUser.AttackSettings;
        string heroId = userAttackSettings[GUIBuildDeckBuilderMenu.selectedAttackDeck].HeroId;
        if (StringExtensions.IsNotNullOrEmpty(heroId))
        {
            LinkedCards[Card.CardToBaseCodeName(heroId)].SetAttackDeckUsage(GUIBuildDeckBuilderMenu.selectedAttackDeck, true);
        }
        foreach (var cardCodeName in userAttackSettings[GUIBuildDeckBuilderMenu.selectedAttackDeck].Deck)
        {
            LinkedCards[Card.CardToBaseCodeName(cardCodeName)].SetAttackDeckUsage(GUIBuildDeckBuilderMenu.selectedAttackDeck, true);
        }

        foreach (var kvp in User.LocalUser.Inventory.heroPackageNameToInventory)
        {
            var inventoryItems = kvp.Value.GetInventoryItemsEnumerable();
            foreach (var inventoryItem in inventoryItems)
            {
                LinkedCards[Card.CardToBaseCodeName(inventoryItem.itemCodeName)].AttachedToHero = kvp.Key;
            }
        }

        // Deck0 entries are used as keys directly, while the other loops convert code names to
        // base names first.
        foreach (string cardCodeName in User.LocalUser.DefendSettings.Deck0)
        {
            LinkedCards[cardCodeName].SetDefenseDeckUsage(0, true);
        }
    }

    #endregion

    #region User Requests

    /// <summary>
    /// Raised after a request succeeds, once its own success callback has run, with a RequestType
    /// naming the request. Not every wrapper raises it.
    /// </summary>
    public event System.Action<RequestType> onAnyRequestSuccess;
    /// <summary>
    /// Receives currency and price after a validated store purchase.
    /// </summary>
    public event System.Action<string, float> onAnyPaymentSuccess;
    public event System.Action onStarChestOpened;
    public event System.Action onFreeSpinUsed;

    #region Login & Register
    
	/// <summary>
	/// First sets the display name, then adds the user record. registerInProgress is cleared on
	/// every outcome before a callback runs. The response handler gets both successes and errors
	/// and checks HasErrors itself.
	/// </summary>
	public void Register(string username, System.Action<User> successCallback, System.Action<string> failCallback = null)
    {
        if (registerInProgress)
        {
            return;
        }
        registerInProgress = true;
        new ChangeUserDetailsRequest().SetDisplayName(username)
            .Send((response) =>
        {
            if (response.HasErrors)
            {
                registerInProgress = false;
                if (failCallback != null)
                    failCallback(response.Errors.JSON);
            }
            else
            {
                AddUser(user => 
                {
                    registerInProgress = false;
                    if (successCallback != null)
                        successCallback(user);
                },
                () =>
                {
                    registerInProgress = false;
                    if (failCallback != null)
                        failCallback("Failed to add user!");
                });
            }
        });
    }

    /// <summary>
    /// User.Name and the local user's change handler are updated when any response arrives. Only an
    /// error-free response goes on to update the name through UpdateUserName.
    /// </summary>
    public void ChangeUserName(string username, System.Action successCallback, System.Action<string> failCallback)
    {
        new ChangeUserDetailsRequest().SetDisplayName(username)
            .Send((response) =>
        {
            User.Name = username;
            User.LocalUser.HandleUsernameChanged(username);
            if (response.HasErrors)
            {
                if (failCallback != null)
                    failCallback(response.Errors.JSON);
            }
            else
            {
                UpdateUserName(username, successCallback);
            }
        });
    }

    /// <summary>
    /// The single response handler gets both outcomes and picks the callback from HasErrors.
    /// </summary>
    public void ChangePassword(string newPassword, System.Action successCallback, System.Action<string> failCallback)
    {
        new ChangeUserDetailsRequest().SetNewPassword(newPassword)
            .Send((response) =>
        {
            if (response.HasErrors)
            {
                if (failCallback != null)
                    failCallback(response.Errors.JSON);
            }
            else
            {
                if (successCallback != null)
                {
                    successCallback();
                }
            }
        });
    }

    public void GetServerTime(System.Action<System.DateTime> successCallback, System.Action failCallback = null)
    {
        new GetServerTimeRequest().Send(successCallback, failCallback);
    }

    /// <summary>
    /// Time.time of the last ReGetCurrentUser request that went through; 0 means none yet.
    /// </summary>
    private float lastGetUserTime = 0;

    /// <summary>
    /// If a User is already loaded, success is called synchronously with it and nothing is sent.
    /// Otherwise the fail callback is attached to the request itself, which takes
    /// LoginFailReasonData, and Send gets null for its plain fail callback.
    /// </summary>
    public void GetCurrentUser(bool isLogin, System.Action<User> successCallback, System.Action<LoginFailReasonData> failCallback = null)
    {
        if (User != null)
        {
            Debug.Log("Calling succes without logging user");
            successCallback(User);
            return;
        }
        new GetUserRequest(isLogin).SetFailCallback(failCallback).Send(successCallback, null);
    }

    public void GetUserByName(string username, System.Action<User> successCallback, System.Action failCallback = null)
    {
        new FindUserByNameRequest().FindUserByName(username)
            .Send(successCallback, failCallback);
    }

    /// <summary>
    /// OnAddUserSuccess runs only when a success callback was supplied, and after it.
    /// </summary>
    public void AddUser(System.Action<User> successCallback, System.Action failCallback = null)
    {
        new AddUserRequest()
            .Send(newUser =>
        {
            if (successCallback != null)
            {
                successCallback(newUser);

                OnAddUserSuccess();
            }
            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.AddUser);
            }
        }, failCallback);
    }

    public void AddUserStartHero(string heroCardCodeName, System.Action successCallback, System.Action failCallback = null)
    {
        new AddUserStartHeroRequest(heroCardCodeName)
            .Send(() =>
        {
            if (successCallback != null)
            {
                successCallback();
            }
            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.AddUserStartHero);
            }
        }, failCallback);
    }

    /// <summary>
    /// onAnyRequestSuccess is raised only when the data marks the event stage as Finished.
    /// </summary>
    public void SetFTUEData(FTUEEventType type, FTUEData data, System.Action successCallback, System.Action failCallback = null)
    {
        new SetFTUEDataRequest(type, data)
            .Send(() =>
        {
            if (successCallback != null)
            {
                successCallback();
            }

            if (data != null && data.eventStageType == FTUEEventStageType.Finished)
            {
                if (onAnyRequestSuccess != null)
                {
                    onAnyRequestSuccess(RequestType.SetFTUEDataFinished);
                }
            }
        }, failCallback);
    }

    /// <summary>
    /// Sends the name update for the current User.
    /// </summary>
    public void UpdateUserName(string username, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new UpdateUserNameRequest(User)
            .UpdateUserName(username)
            .Send(successCallback, failCallback);
    }

    public void UpdateUserLanguage(Language language, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new UpdateUserGameSettingsRequest()
            .UpdateUserLanguage(language)
            .Send(successCallback, failCallback);
    }

    public void UpdateIPAddress(string ipAddress, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new UpdateIpAddressRequest(ipAddress)
           .Send(successCallback, failCallback);
    }

    public void FindUserByName(string username, System.Action<User> successCallback, System.Action failCallback = null)
    {
		CheckUserLoggedIn();
        new FindUserByNameRequest()
            .FindUserByName(username)
            .Send(successCallback, failCallback);
    }

    public void FindUserById(string uid, System.Action<User> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new FindUserByIdRequest(uid)
            .Send(successCallback, failCallback);
    }

    public void FindPVPUserById(string uid, MatchmakingData matchmakingData, System.Action<User> successCallback = null, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new FindPVPUserByIdRequest(uid, matchmakingData)
            .Send(successCallback, failCallback);
    }

    #endregion Login and Register

    #region Versioning and InitData
    public void GetInitDataFromDB(System.Action<InitData> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new GetInitDataRequest()
            .Send(successCallback, failCallback);
    }

    /// <summary>
    /// The cache is written before the callback, so code in the callback can read
    /// VersionsDataFromDBCache.
    /// </summary>
    public void GetAllVersionsOfDataFromDB(System.Action<VersionsDataFromDB> successCallback, System.Action failCallback = null)
    {
        new GetAllVersionsOfDataFromDBRequest().Send((versions) =>
        {
            VersionsDataFromDBCache = versions;
            if (successCallback != null)
                successCallback(versions);
        }, failCallback);
    }

    /// <summary>
    /// Fetches the version list first only if it is not cached, then loads the init data version it
    /// names.
    /// </summary>
    public void GetInitDataFromWWW(System.Action<InitData> successCallback, System.Action failCallback = null)
    {
        if (VersionsDataFromDBCache == null)
        {
            GetAllVersionsOfDataFromDB(versions =>
            {
                OnGetCurrentInitDataVersionToDownload(VersionsDataFromDBCache.initDataVersion, successCallback, failCallback);
            }, failCallback);
        }
        else
        {
            OnGetCurrentInitDataVersionToDownload(VersionsDataFromDBCache.initDataVersion, successCallback, failCallback);
        }
    }

    /// <summary>
    /// A version of null or -1 means the cached file is used. If no file exists, the saved version
    /// is downloaded instead, and if that is missing too the version cache is cleared and the whole
    /// flow starts over. Any other version is downloaded directly.
    /// </summary>
    private void OnGetCurrentInitDataVersionToDownload(int? version, System.Action<InitData> successCallback, System.Action failCallback = null)
    {
        InitData currentInitData = null;

        // The second test repeats the first; the whole condition is true for null or -1.
        if (version == null || (version == -1 && version != null))
        {
            GameFlowAnalyser.RegisterFlowPoint("Get init data from cache file");
            string compressedInitDataFileText = GalmetecPrefs.GetString("initData");
            if (StringExtensions.IsNotNullOrEmpty(compressedInitDataFileText))
            {
                string initDataFileText = CompressionHelper.Decompress(compressedInitDataFileText);
                currentInitData = JsonConvert.DeserializeObject<InitData>(initDataFileText);
            }
            else
            {
                int initDataFileVersion = GalmetecPrefs.GetInt("initDataVersion", -1);
                if (initDataFileVersion == -1)
                {
                    Debug.LogError("InitData version -1 but empty init data file saved, download retry");
                    VersionsDataFromDBCache = null;
                    GetInitDataFromWWW(successCallback, failCallback);
                    return;
                }
                Debug.LogWarning("Missing init data as a file, redownload");
                version = initDataFileVersion;
            }
            GameFlowAnalyser.RegisterEndFlowPoint("Get init data from cache file");
        }

        if (currentInitData == null)
        {
            GameFlowAnalyser.RegisterFlowPoint("Get init data WWW");
            string apiKey = GameWebConfig.instance.Data.dbApiKey;
            string area = GameSparksSettings.IsLive ? "_l" : "_p";
            // Asks FileDownloader for the file "InitData_" plus the version under the API key with
            // a live or non-live suffix; version 57 gives "InitData_57".
            FileDownloader.instance.DownloadFile(WWWFileCategory.InitData, apiKey + area, "InitData_" + version.Value,
                (url, www) =>
                {
                    GameFlowAnalyser.RegisterEndFlowPoint("Get init data WWW");
                    OnDownloadedWWWInitData(url, www, successCallback, failCallback);
                });
        }
        else
        {
            if (successCallback != null) successCallback(currentInitData);
        }
    }
   
    /// <summary>
    /// A download error calls only the fail callback. On success the text is deserialized and
    /// handed to the callback first, and only then are the version and the compressed text saved,
    /// the text into an encrypted file container.
    /// </summary>
    private void OnDownloadedWWWInitData(string url, WWW www, System.Action<InitData> successCallback, System.Action failCallback)
    {
        if (StringExtensions.IsNotNullOrEmpty(www.error))
        {
            Debug.LogError("Init data download fail because of: " + www.error);
            if (failCallback != null) failCallback();
            return;
        }
        GameFlowAnalyser.RegisterFlowPoint("Deserialize init data");
        InitData initData = JsonConvert.DeserializeObject<InitData>(www.text);      
        Debug.Log("InitData downloaded in version: " + initData.version);
        GameFlowAnalyser.RegisterEndFlowPoint("Deserialize init data");
        if (successCallback != null) successCallback(initData);
        GameFlowAnalyser.RegisterFlowPoint("Save init data to file cache");
        GalmetecPrefs.SetInt("initDataVersion", initData.version);
        GalmetecPrefs.SetString("initData", CompressionHelper.Compress(www.text),ContainerType.FileEncrypted);
        GalmetecPrefs.Save();
        GameFlowAnalyser.RegisterEndFlowPoint("Save init data to file cache");
    }
    #endregion

    #region Tutorial
    /// <summary>
    /// Same pattern as GetInitDataFromWWW, but for tutorial data, whose version is a minimum app
    /// version string.
    /// </summary>
    public void GetTutorialDataFromWWW(System.Action<TutorialData> successCallback, System.Action failCallback = null)
    {
        if (VersionsDataFromDBCache == null)
        {
            GetAllVersionsOfDataFromDB(versions =>
            {
                OnGetCurrentTutorialDataVersionToDownload(VersionsDataFromDBCache.tutorialDataVersion, successCallback, failCallback);
            }, failCallback);
        }
        else
        {
            OnGetCurrentTutorialDataVersionToDownload(VersionsDataFromDBCache.tutorialDataVersion, successCallback, failCallback);
        }
    }

    /// <summary>
    /// An empty version means the cached file is used. Without a file it uses the saved version
    /// string; without that too it fetches the version list again and retries with what it returns.
    /// Otherwise the data is downloaded.
    /// </summary>
    private void OnGetCurrentTutorialDataVersionToDownload(string minAppVersion, System.Action<TutorialData> successCallback, System.Action failCallback = null)
    {
        TutorialData currentData = null;

        if (StringExtensions.IsNullOrEmpty(minAppVersion))
        {
            GameFlowAnalyser.RegisterFlowPoint("Get tutorial data from cache file");
            string compressedInitDataFileText = GalmetecPrefs.GetString("tutorialData");
            if (StringExtensions.IsNotNullOrEmpty(compressedInitDataFileText))
            {
                string initDataFileText = CompressionHelper.Decompress(compressedInitDataFileText);
                currentData = JsonConvert.DeserializeObject<TutorialData>(initDataFileText, new TaskRawDataConverter());
            }
            else
            {
                minAppVersion = GalmetecPrefs.GetString("tutorialDataVersion");
                if (StringExtensions.IsNullOrEmpty(minAppVersion))
                {
                    Debug.LogError("minAppVersion is null but mussing saved file, retry download");
                    GetAllVersionsOfDataFromDB(versions =>
                    {
                        OnGetCurrentTutorialDataVersionToDownload(VersionsDataFromDBCache.tutorialDataVersion, successCallback, failCallback);
                    }, failCallback);
                    return;
                }
                Debug.LogWarning("Redownloading tutorial for version "+ minAppVersion);
            }
            GameFlowAnalyser.RegisterEndFlowPoint("Get tutorial data from cache file");
        }

        if (currentData == null)
        {
            GameFlowAnalyser.RegisterFlowPoint("Get tutorial data WWW");
            string apiKey = GameWebConfig.instance.Data.dbApiKey;
            string area = GameSparksSettings.IsLive ? "_l" : "_p";
            // The file name combines the local user's balance group and the version with dots
            // turned into underscores: group A and version 1.2.3 give "TutorialData_A_1_2_3".
            FileDownloader.instance.DownloadFile(WWWFileCategory.TutorialData, apiKey + area, "TutorialData_" + User.LocalUser.BalanceGroup+"_"+ minAppVersion.Replace('.', '_'),
                (url, www) =>
                {
                    GameFlowAnalyser.RegisterEndFlowPoint("Get tutorial data WWW");
                    OnDownloadedWWWTutorialData(url, www, successCallback, failCallback);
                });
        }
        else
        {
            if (successCallback != null) successCallback(currentData);
        }
    }
    
    /// <summary>
    /// Same steps as OnDownloadedWWWInitData; TaskRawDataConverter handles the task data while
    /// deserializing.
    /// </summary>
    private void OnDownloadedWWWTutorialData(string url, WWW www, System.Action<TutorialData> successCallback, System.Action failCallback)
    {
        if (StringExtensions.IsNotNullOrEmpty(www.error))
        {
            Debug.LogError("Tutorial data download fail because of: " + www.error);
            if (failCallback != null) failCallback();
            return;
        }
        GameFlowAnalyser.RegisterFlowPoint("Deserialize tutorial data");
        TutorialData data = JsonConvert.DeserializeObject<TutorialData>(www.text, new TaskRawDataConverter());
        Debug.Log("TutorialData downloaded in version: " + data.minAppVersion);
        GameFlowAnalyser.RegisterEndFlowPoint("Deserialize tutorial data");
        if (successCallback != null) successCallback(data);
        GameFlowAnalyser.RegisterFlowPoint("Save tutorial data to file cache");
        GalmetecPrefs.SetString("tutorialDataVersion", data.minAppVersion);
        GalmetecPrefs.SetString("tutorialData", CompressionHelper.Compress(www.text), ContainerType.FileEncrypted);
        GalmetecPrefs.Save();
        GameFlowAnalyser.RegisterEndFlowPoint("Save tutorial data to file cache");
    }
    #endregion

    #region Request to DB
    public void CheckIfShouldGetFreeChest(System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new CheckIfShouldGetFreeChestRequest().Send(successCallback, failCallback);
    }
    #endregion

    #region Shop

    public void GetShopItemsList(System.Action<List<ShopItemPriceData>> successCallback, System.Action failCallback = null)
    {
        new GetShopItemsListRequest().Send(successCallback, failCallback);
    }

    /// <summary>
    /// Flushes pending settings first. After success, the RequestType raised depends on the item's
    /// type in ShopManager; an item missing from that lookup is logged and no event is raised.
    /// </summary>
    public void BuyShopItem(string itemId, System.Action successCallback, System.Action failCallback = null)
    {
        SendDefendAndAttackSettingsBatch();
        new BuyShopItemRequest(itemId)
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                ShopItem shopItem;
                if (ShopManager.instance.shopItemsList.shopItemsById.TryGetValue(itemId, out shopItem))
                {
                    if (shopItem.ItemType == ShopItemType.Chest)
                        onAnyRequestSuccess(RequestType.BuyShopItemChest);
                    else
                        onAnyRequestSuccess(RequestType.BuyShopItemOther);
                }
                else
                    Debug.LogError("Could not find shop item of itemId: {0}, in ShopManager.instance.shopItemsList.shopItemsById.".SetArgs(itemId));
            }
        }, failCallback);
    }

    public void BuyGold(int gemsToSpent, int expectedGold, System.Action successCallback, System.Action failCallback = null)
    {
        new BuyGoldRequest(gemsToSpent, expectedGold)
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.BuyGold);
            }
        }, failCallback);
    }

    public void RedeemTier(string tierSpendingId, int tierId, System.Action successCallback, System.Action failCallback = null)
    {
        new RedeemTierRequest(tierSpendingId, tierId)
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.RedeemTier);
            }
        }, failCallback);
    }

    public void TriggerReceiveReward(string triggeredRewardId, System.Action successCallback, System.Action failCallback = null)
    {
        new TriggerReceiveRewardRequest(triggeredRewardId)
            .Send(() =>
            {
                if (successCallback != null)
                    successCallback();

                if (onAnyRequestSuccess != null)
                {
                    onAnyRequestSuccess(RequestType.TriggerReceiveReward);
                }
            }, failCallback);
    }
    #endregion

    #region Growables

    /// <summary>
    /// Passes straight through and raises no onAnyRequestSuccess, unlike RemoveGrowable below.
    /// </summary>
    public void AddGrowable(BuildableEnvironmentInstance growable, System.Action successCallback, System.Action failCallback = null)
    {
        new AddGrowableRequest(growable)
            .Send(successCallback, failCallback);
    }

    public void RemoveGrowable(int growableListId, System.Action successCallback, System.Action failCallback = null)
    {
        new RemoveGrowableRequest(growableListId)
            .Send(() =>
        {
            if(successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.RemoveGrowable);
            }
        }, failCallback);
    }

    #endregion

    /// <summary>
    /// Sends after a one-frame wait in a coroutine. The success handler runs in a try/catch, so an
    /// exception in the caller's callback, the events or the analytics calls is logged instead of
    /// thrown. TransactionCount goes up after the events are raised.
    /// </summary>
    public void ValidateAppStorePurchase(ShopTransaction transaction, System.Action<ShopTransaction> successCallback, System.Action failCallback = null)
    {
        StartCoroutine(ValidateAppStorePurchaseCoroutine(new ValidateAppStorePurchaseRequest(transaction), (shopTransaction) =>
        {
            try
            {
                if (successCallback != null)
                    successCallback(shopTransaction);

                if (onAnyRequestSuccess != null)
                {
                    onAnyRequestSuccess(RequestType.ValidateAppStorePurchase);
                }

                if (onAnyPaymentSuccess != null)
                {
                    onAnyPaymentSuccess(transaction.currency, transaction.price);
                }
                User.LocalUser.TransactionCount++;

                PerformanceAnalyticsManager.instance.SendGAPurchaseEvent(transaction);
                RealtimeAnalyticsManager.SendTransactionHit(transaction);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }, failCallback));
    }

    private IEnumerator ValidateAppStorePurchaseCoroutine(ValidateAppStorePurchaseRequest validateAppStorePurchaseRequest, System.Action<ShopTransaction> successCallback, System.Action failCallback)
    {
        yield return new WaitForEndOfFrame();
        validateAppStorePurchaseRequest.Send(successCallback, failCallback);
    }

	/// <summary>
	/// Same frame-delayed send as the App Store path, without the try/catch around the success
	/// handler.
	/// </summary>
	public void ValidateGooglePlayPurchase(ShopTransaction transaction, System.Action<ShopTransaction> successCallback, System.Action failCallback = null)
	{
        StartCoroutine(ValidateGooglePlayPurchaseCoroutine(new ValidateGooglePlayPurchaseRequest(transaction), (shopTransaction) =>
        {
            if (successCallback != null)
                successCallback(shopTransaction);

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.ValidateGooglePlayPurchase);
            }

            if (onAnyPaymentSuccess != null)
            {
                onAnyPaymentSuccess(transaction.currency, transaction.price);
                User.LocalUser.TransactionCount++;
            }

            PerformanceAnalyticsManager.instance.SendGAPurchaseEvent(transaction);
            RealtimeAnalyticsManager.SendTransactionHit(transaction);
        }, failCallback));
	}
    private IEnumerator ValidateGooglePlayPurchaseCoroutine(ValidateGooglePlayPurchaseRequest validateGooglePlayPurchaseRequest, System.Action<ShopTransaction> successCallback, System.Action failCallback = null)
    {
        yield return new WaitForEndOfFrame();
        validateGooglePlayPurchaseRequest.Send(successCallback, failCallback);
    }

    /// <summary>
    /// Sends the purchase start after a one-frame wait; the caller's callbacks are passed through
    /// unchanged.
    /// </summary>
    public void StartSteamPurchase(ShopTransaction transaction, System.Action<ShopTransaction> successCallback, System.Action failCallback = null)
    {
        StartCoroutine(StartSteamPurchaseCoroutine(new StartSteamPurchaseRequest(transaction), successCallback, failCallback));
    }

    private IEnumerator StartSteamPurchaseCoroutine(StartSteamPurchaseRequest startSteamPurchaseRequest, 
                                                        System.Action<ShopTransaction> successCallback, System.Action failCallback)
    {
        yield return new WaitForEndOfFrame();
        startSteamPurchaseRequest.Send(successCallback, failCallback);
    }

    /// <summary>
    /// Adds onAnyRequestSuccess to the caller's success callback, then sends after a one-frame
    /// wait.
    /// </summary>
    public void FinishSteamPurchase(ShopTransaction transaction, System.Action<ShopTransaction> successCallback, System.Action failCallback = null)
    {
        StartCoroutine(FinishSteamPurchaseCoroutine(new FinishSteamPurchaseRequest(transaction), (shopTransaction) =>
        {
            if (successCallback != null)
                successCallback(shopTransaction);

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.FinishSteamPurchase);
            }
        }, failCallback));
    }

    private IEnumerator FinishSteamPurchaseCoroutine(FinishSteamPurchaseRequest finishSteamPurchaseRequest, System.Action<ShopTransaction> successCallback, System.Action failCallback)
    {
        yield return new WaitForEndOfFrame();
        finishSteamPurchaseRequest.Send(successCallback, failCallback);
    }

    #region Battle
    /// <summary>
    /// Flushes pending settings first so the server fights with the latest decks. Battle failures
    /// reach the caller through the request constructor as BattleFailReason, which is why Send gets
    /// null for its fail callback.
    /// </summary>
    public void InitBattle(GameMode gameMode, EnemyMode enemyMode, string enemyOrCampaignId, bool isRevenge, System.Action<string> successCallback, System.Action<BattleFailReason> failCallback = null)
    {
        CheckUserLoggedIn();
        SendDefendAndAttackSettingsBatch();
        new InitBattleRequest(User, gameMode, enemyMode, enemyOrCampaignId, isRevenge, failCallback)
            .Send(successCallback, null);
    }
    /// <summary>
    /// Battle failures go through the request constructor, as in InitBattle.
    /// </summary>
    public void LoadBattle(System.Action successCallback, System.Action<BattleFailReason> failCallback = null)
    {
        CheckUserLoggedIn();
        new LoadBattleRequest(failCallback)
            .Send(successCallback, null);
    }
    //on first hero entering field
    public void StartBattle(System.Action successCallback, System.Action<BattleFailReason> failCallback = null)
    {
        CheckUserLoggedIn();
        new StartBattleRequest(failCallback)
            .Send(successCallback, null);
    }

    /// <summary>
    /// Shorthand with no triggered traps and willTakeChest false.
    /// </summary>
    public void EndBattle(float winProgress, double attackDeckPower, double defendDeckPower, System.Action successCallback, System.Action failCallback = null)
    {
        EndBattle(winProgress, new int[0], attackDeckPower, defendDeckPower, false, successCallback, failCallback);
    }

    /// <summary>
    /// Packs the result into EndBattleData for the current User and raises onAnyRequestSuccess
    /// after the caller's callback.
    /// </summary>
    public void EndBattle(float winProgress, int[] triggeredTraps, double attackDeckPower, double defendDeckPower, bool willTakeChest, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        EndBattleData batleData = new EndBattleData { winProgress = winProgress, triggeredTraps = triggeredTraps, attackDeckPower = attackDeckPower, defendDeckPower = defendDeckPower, willTakeChest = willTakeChest };
        new EndBattleRequest(User, batleData)
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.EndBattle);
            }
        }, failCallback);
    }

    /// <summary>
    /// Shorthand that reports no triggered traps.
    /// </summary>
    public void ReportBattleProgress(float winProgress, System.Action successCallback, System.Action failCallback = null)
    {
        ReportBattleProgress(winProgress, new int[0],  successCallback, failCallback);
    }

    public void ReportBattleProgress(float winProgress, int[] triggeredTraps, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new ReportBattleProgressRequest(User, new EndBattleData { winProgress = winProgress, triggeredTraps = triggeredTraps })
            .Send(successCallback, failCallback);
    }

    public void PostBattleStealChest(int chestId, UserChest chest, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new PostBattleStealChestRequest(chestId, chest)
            .Send(successCallback, failCallback);
    }
    #endregion
    #region Dragon

    /// <summary>
    /// successCallback is called without a null check, so callers must pass one; the same holds for
    /// TrainDragon and FeedDragon.
    /// </summary>
    public void HappinessDragon(System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new HappinessDragonRequest()
                .Send(() =>
                {
                    successCallback ();
                    if (onAnyRequestSuccess != null)
                    {
                        onAnyRequestSuccess(RequestType.HappinessDragon);
                    }
                }, failCallback);
    }

    public void TrainDragon(System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new TrainingDragonRequest()
                .Send(() =>
                {
                    successCallback ();
                    if (onAnyRequestSuccess != null)
                    {
                        onAnyRequestSuccess(RequestType.TrainingDragon);
                    }
                }, failCallback);
    }

    public void FeedDragon(System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new FeedDragonRequest()
                .Send(() =>
        {
            successCallback ();
            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.FeedDragon);
            }
        }, failCallback);
    }

    public void LevelUpDragon(System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new LevelUpDragonRequest()
                .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.LevelUpDragon);
            }
        }, failCallback);
    }

    /// <summary>
    /// Passes straight through without raising onAnyRequestSuccess.
    /// </summary>
    public void RespawnDragon(System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new RespawnDragonRequest()
                .Send(successCallback, failCallback);
    }

    public void RenameDragon(string nickName, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new RenameDragonRequest(nickName)
            .Send(successCallback, failCallback);
    }

    #endregion

    #region Leaderboard

    public void GetTrophiesRank(System.Action<int> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new GetTrophiesRankRequest()
            .Send(successCallback, failCallback);
    }

	/// <summary>
	/// startRank and entriesCount choose the page of the ranking; addUserRankingData is passed on
	/// as is.
	/// </summary>
	public void GetTrophiesRanking(int startRank, int entriesCount, bool addUserRankingData, System.Action<List<LeaderboardData>> successCallback, System.Action failCallback=null)
    {
        CheckUserLoggedIn();
		new GetTrophiesRankingRequest(startRank, entriesCount, addUserRankingData).
			Send(successCallback, failCallback);
    }

	public void GetClanTrophiesRank(System.Action<int> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new GetClanTrophiesRankRequest()
            .Send(successCallback, failCallback);
    }

	public void GetClanTrophiesRanking(int startRank, int entriesCount, bool addClanRankingData, System.Action<List<ClanLeaderboardData>> successCallback, System.Action failCallback=null)
	{
        CheckUserLoggedIn();
		new GetClanTrophiesRankingRequest(startRank, entriesCount, addClanRankingData).
			Send(successCallback, failCallback);
	}

    #endregion

    #region Matchmaking

    public void CheckIfCanBeAttacked(string userId, System.Action<bool> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new CheckIfCanBeAttackedRequest(userId)
            .Send(successCallback, failCallback);
    }

	/// <summary>
	/// uidsToIgnore keeps those players out of the returned list; isPaid is passed on as is.
	/// </summary>
	public void FindUserMatchmakingList(int entriesCount, List<string> uidsToIgnore, bool isPaid,
        System.Action<List<MatchmakingDataShort>> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
		new FindUserMatchmakingListRequest(entriesCount, uidsToIgnore, isPaid).
		    Send(successCallback, failCallback);
    }

	public void LockUserForMatchmaking(List<string> uidsToCheck, bool isFree, System.Action<MatchmakingData> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new LockUserForMatchmakingRequest(uidsToCheck, isFree)
            .Send(data =>
        {
            if (successCallback != null)
                successCallback(data);

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.LockUserForMatchmaking);
            }
        }, failCallback);
    }

    /// <summary>
    /// Reports success with the same RequestType as LockUserForMatchmaking, so listeners cannot
    /// tell the two apart.
    /// </summary>
    public void LockPvpBotForTutorial(System.Action<MatchmakingData> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new LockPvpBotForTutorialRequest()
            .Send(data =>
            {
                if (successCallback != null)
                    successCallback(data);

                if (onAnyRequestSuccess != null)
                {
                    onAnyRequestSuccess(RequestType.LockUserForMatchmaking);
                }
            }, failCallback);
    }
    #endregion

    #region TutorialStage

    /// <summary>
    /// Flushes pending settings before changing the tutorial stage.
    /// </summary>
    public void SetTutorialStage(TutorialStageType stage, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        SendDefendAndAttackSettingsBatch();
        new SetTutorialStageRequest(stage)
            .Send(successCallback, failCallback);
    }

    #endregion

    #region Chests

    public void StartChestUnlocking(int chestId, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new StartChestUnlockingRequest(chestId)
            .Send(successCallback, failCallback);
    }
    public void FinishChestUnlocking(int chestId, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new FinishChestUnlockingRequest(chestId)
            .Send(successCallback, failCallback);
    }

    /// <summary>
    /// For a gem-paid opening, a local fake response subtracts GameMath.GemsCost(gemsCost) from the
    /// user's gems, so the count changes without waiting for the server.
    /// </summary>
    public void OpenChest(int chestId, bool forceOpenByGems, float gemsCost, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new OpenChestRequest(chestId, forceOpenByGems)
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (forceOpenByGems)
            {
                RequestsAndGlobalResponsesManager.instance.AddFakeRGR(RequestType.FakeForceOpenChest,
                    new GlobalResponseType[] { GlobalResponseType.UserGems}
                    , new int[] { -GameMath.GemsCost(gemsCost) });
            }

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.OpenChest);
            }
        }, failCallback);
    }

    /// <summary>
    /// onStarChestOpened is raised before onAnyRequestSuccess, both after the caller's callback.
    /// </summary>
    public void OpenStarChest(System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new OpenStarChestRequest()
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();
            
            if (onStarChestOpened != null)
            { 
                onStarChestOpened();
            }

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.OpenStarChest);
            }
        }, failCallback);
    }
    #endregion

    #region Inventory

    public void AttachItemToHeroInventory(string heroPackageName, string itemCodeName, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new AttachItemToHeroInventoryRequest(heroPackageName, itemCodeName)
            .Send(successCallback, failCallback);
    }

    public void UnattachItemFromHeroInventory(string heroPackageName, string itemCodeName, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new UnattachItemFromHeroInventoryRequest(heroPackageName, itemCodeName)
            .Send(successCallback, failCallback);
    }

    /// <summary>
    /// changelog maps a hero key to per-slot item actions; the request sends it unchanged.
    /// </summary>
    public void UpdateInventory(Dictionary<string, Dictionary<InventoryItemSlotType, User.InventoryItemAction>> changelog, System.Action successCallback = null, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new UpdateInventoryRequest(changelog)
            .Send(successCallback, failCallback);
    }
    #endregion

    #region Replays

    public void SaveReplayInfo(string battleId, string replayFileName, int replaySizeInBytes, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new SaveReplayRequest(battleId, replayFileName, replaySizeInBytes)
            .Send(successCallback, failCallback);
    }

    public void GetReplaysList(bool useCurrentInitDataVersion, bool attackerIsMe, bool defenderIsMe, 
        System.Action<List<DBReplayData>> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new GetReplaysListRequest(useCurrentInitDataVersion, attackerIsMe, defenderIsMe)
            .Send(successCallback, failCallback);
    }
    #endregion

    #region News and Campaign Scores

    public void GetNewsList(System.Action<List<News>> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new GetNewsRequest()
            .Send(successCallback, failCallback);
    }

    public void GetCampaignScoresList(System.Action<List<CampaignScore>> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new GetUserCampaignScoresListRequest()
            .Send(successCallback, failCallback);
    }
    #endregion

    #region Cards

    public void RemoveThisUser(System.Action successCallback, System.Action failCallback = null)
    {
    }

    /// <summary>
    /// Flushes settings, then watches for the card's evolved code name. A response for a different
    /// name with the same part before the first '_' replaces the first matching entry in each
    /// attack deck, marks that deck dirty and unsubscribes. For example "A_1" becoming "A_2"
    /// updates the decks; a name without '_' uses the whole name as its prefix.
    /// </summary>
    public void EvolveUserGameCard(string cardCodeName, System.Action successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        SendDefendAndAttackSettingsBatch();
        string cardCodeNameFirstPart = cardCodeName.Split('_')[0];
        System.Action<string, int> cardExpChange = null;
        if (StringExtensions.IsNotNullOrEmpty(cardCodeNameFirstPart))
        {
            cardExpChange = (cardNewName, exp) =>
            {
                string cardNewNameFirstPart = cardNewName.Split('_')[0];
                if (!cardCodeName.Equals(cardNewName) && cardCodeNameFirstPart.Equals(cardNewNameFirstPart))
                {
                    foreach (UserAttackSettings attackSettings in User.LocalUser.AttackSettings)
                    {
                        if (attackSettings == null || attackSettings.Deck == null)
                            continue;
                        List<string> deck = attackSettings.Deck;
                        for (int i = 0; i < deck.Count; i++)
                        {
                            if (deck[i].Equals(cardCodeName))
                            {
                                deck[i] = cardNewName;
                                attackSettings.IsDirty = true;
                                break;
                            }
                        }
                    }
                    // The handler removes itself after the first matching change so later
                    // evolutions are not caught by this closure.
                    GlobalResponse.onUserCardExpChange -= cardExpChange;
                }
            };
            GlobalResponse.onUserCardExpChange += cardExpChange;
        }
        new EvolveUserGameCardRequest(cardCodeName)
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.EvolveUserGameCard);
            }
        }, () =>
        {
            // On failure the watcher is removed too, so it cannot act on an unrelated later
            // response.
            GlobalResponse.onUserCardExpChange -= cardExpChange;
            if (failCallback != null)
                failCallback();
        });
    }
    #endregion

    #region User Data

    public void GetProjectionOfUserData(string userId, List<string> fields, System.Action<User, ClanMemberData> successCallback, System.Action failCallback = null)
    {
        new GetProjectionOfUserDataRequest(userId, fields)
            .Send(successCallback, failCallback);
    }

    /// <summary>
    /// Asks only for the fixed list of preview fields below, not the full user document.
    /// </summary>
    public void GetUserPreviewData(string userId, System.Action<User, ClanMemberData> successCallback, System.Action failCallback = null)
    {
        var fields = new List<string> { "Name", "ReferralCode", "Trophies", "WinsAttacks", "Wins", "MaxTrophies", "UniqueCardsCount", "Clan", "clan.givenCards", "ClanName", "ClanAvatar", "UniqueCardsCount" };
        new GetProjectionOfUserDataRequest(userId, fields)
            .Send(successCallback, failCallback);
    }
    #endregion

    #region Achievements

    public void GetUserAchievements(System.Action<Dictionary<string, AchievementUserData>> successCallback, System.Action failCallback = null)
    {
        new GetUserAchievementsRequest()
            .Send(successCallback, failCallback);
    }

    public void SetAchievementStage(string achievementId, int tierStage, System.Action successCallback, System.Action failCallback = null)
    {
        new SetAchievementStageRequest(achievementId, tierStage)
            .Send(successCallback, failCallback);
    }

    public void ClaimAchievementReward(string achievementId, int tierStage, System.Action successCallback, System.Action failCallback = null)
    {
        new ClaimAchievementRewardRequest(achievementId, tierStage)
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.ClaimAchievementReward);
            }
        }, failCallback);
    }

    public void ClaimAllAchievementRewards(string achievementId, System.Action successCallback, System.Action failCallback = null)
    {
        new ClaimAchievementAllRewardsRequest(achievementId)
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.ClaimAllAchievementRewards);
            }
        }, failCallback);
    }
    #endregion

    #region Push Notifications

    /// <summary>
    /// Does nothing while disconnected and calls no callback in that case. Request errors and
    /// thrown exceptions are only logged; successCallback runs only on success.
    /// </summary>
    public void RegisterForPushNotifications(string pushId, System.Action successCallback)
    {
        if (BackendServices.instance.IsDisconnected)
        {
            return;
        }
        try
        {
            if (GS.Instance == null)
            {
                Debug.LogError("Null GS.Instance");
            }
            new PushRegistrationRequest(GS.Instance).SetPushId(pushId)
                .Send(response =>
            {
                if (successCallback != null)
                    successCallback();
            }, error =>
            {
                Debug.LogError("Unable to register push notification");
            });
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to register for push notification: " + e);
        }
    }

    /// <summary>
    /// The callback runs once on each path: while disconnected, on success, on failure and on an
    /// exception. It must not be null.
    /// </summary>
    public void UnregisterFromPushNotifications(System.Action callback)
    {
        if (BackendServices.instance.IsDisconnected)
        {
            callback();
            return;
        }
        try
        {
            new UnregisterPushRequest().Send(callback, () =>
            {
                Debug.LogError("Unable to unregister push notification");
                callback();
            });
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to unregister from push notification: " + e);
            callback();
        }
    }
    #endregion

    #region Promotions and Rewards

    public void GetPromotionsList(System.Action<List<PromotionData>> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new GetPromotionsListRequest()
            .Send(successCallback, failCallback);
    }

    public void StartPromotion(string promotionId, System.Action<string> successCallback, System.Action failCallback = null)
    {
        CheckUserLoggedIn();
        new StartPromotionRequest(promotionId)
            .Send(successCallback, failCallback);
    }

    /// <summary>
    /// The success callback receives an int from the ping response.
    /// </summary>
    public void Ping(System.Action<int> successCallback, System.Action failCallback = null)
    {
        new PingRequest().Send(successCallback, failCallback);
    }

    public void RerollCards(System.Action successCallback, System.Action failCallback = null)
    {
        new RerollCardsRequest()
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.RerollCards);
            }
        }, failCallback);
    }

    public void ValidateRewardedVideoAd(System.Action successCallback, System.Action failCallback = null)
    {
        new ValidateRewardedVideoAdRequest()
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.ValidateRewardedVideoAd);
            }
        }, failCallback);
    }

    public void GetRateUsReward(System.Action successCallback, System.Action failCallback = null)
    {
        new GetRateUsRewardRequest()
            .Send(() =>
        {
            if (successCallback != null)
                successCallback();

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.GetRateUsReward);
            }
        }, failCallback);
    }
    #endregion

    #region Chat

    /// <summary>
    /// A chat ban reaches failCallback through the request constructor as ChatBannedData; Send gets
    /// null for its plain fail callback. The same holds for the clan and user message senders
    /// below.
    /// </summary>
    public void SendRegionMessage(int region, string text, System.Action<ChatMessage> successCallback, System.Action<ChatBannedData> failCallback = null)
    {
        new SendRegionChatMessageRequest(region, text, failCallback)
            .Send(successCallback, null);
    }

    public void SendClanMessage(string text, System.Action<ChatMessage> successCallback, System.Action<ChatBannedData> failCallback = null)
    {
        new SendClanChatMessageRequest(text, failCallback)
            .Send(successCallback, null);
    }

    public void SendUserMessage(string reciverId, string text, System.Action<ChatMessage> successCallback, System.Action<ChatBannedData> failCallback = null)
    {
        new SendUserChatMessageRequest(reciverId, text, failCallback)
            .Send(successCallback, null);
    }

    public void ReciveClanMessage(System.DateTime? since, int limitMessages, int page, System.Action<List<ChatMessage>> successCallback, System.Action failCallback = null)
    {
        new ReciveClanChatMessageRequest(since, limitMessages, page)
            .Send(successCallback, failCallback);
    }

    public void LoginIntoChat(System.Action<List<ChatMessage>> successCallback, System.Action failCallback = null)
    {
        new LoginIntoChatRequest()
            .Send(successCallback, failCallback);
    }

    public void ReciveRegionMessage(int region, System.DateTime? since, int limitMessages, int page, System.Action<List<ChatMessage>> successCallback, System.Action failCallback = null)
    {
        new ReciveRegionChatMessageRequest(region, since, limitMessages, page)
            .Send(successCallback, failCallback);
    }

    public void ReciveUserMessage(string reciverId, System.DateTime? since, int limitMessages, int page, System.Action<List<ChatMessage>> successCallback, System.Action failCallback = null)
    {
        new ReciveUserChatMessageRequest(reciverId, since, limitMessages, page)
            .Send(successCallback, failCallback);
    }
    #endregion

    /// <summary>
    /// Marks every owned card as no longer new, then waits a frame before resetting
    /// LinkedCardsCache's hash to 0.
    /// </summary>
    private void OnAddUserSuccess()
    {
        foreach (var kvp in BackendServices.instance.GetOwnedLinkedCards())
        {
            CardsManager.instance.CardsStatuses.SetCardOld(kvp.Value.Card.BaseCodeName);
        }
        StartCoroutine(WaitFrameToClearLinkderCardsCache());
    }

    /// <summary>
    /// Setting LastUpdateHashCode to 0 one frame later makes the linked-card cache count as
    /// changed.
    /// </summary>
    private IEnumerator WaitFrameToClearLinkderCardsCache()
    {
        yield return null;
        LinkedCardsCache.LastUpdateHashCode = 0;
    }

    #region Campaign Defend Settings

    /// <summary>
    /// Finds the entry by exact settingName, loading all settings first if the cache is empty. No
    /// match logs an error and calls the fail callback.
    /// </summary>
    public void GetCampaignDefendSetting(string settingName, string balanceGroup, System.Action<PlayerDefendSettingsContainerMirror> successCallback, System.Action failCallback = null)
    {
        if (CampaignDefendSettingsCache == null || CampaignDefendSettingsCache.Count == 0)
        {
            GetAllCampaignDefendSettings(balanceGroup, list =>
            {
                foreach (var setting in list)
                {
                    if (setting.settingName == settingName)
                    {
                        if (successCallback != null)
                            successCallback(setting);
                        return;
                    }
                }
                Debug.LogError("Unable to get campaign '" + settingName + "'");
                if (failCallback != null)
                    failCallback();
            }, failCallback);
        }
        else
        {
            foreach (var setting in CampaignDefendSettingsCache)
            {
                if (setting.settingName == settingName)
                {
                    if (successCallback != null)
                        successCallback(setting);
                    return;
                }
            }
            Debug.LogError("Unable to get campaign " + settingName);
            if (failCallback != null)
                failCallback();
        }
    }

    /// <summary>
    /// Serves the cache only when its first entry's balance group matches the request; on a cache
    /// hit successCallback is called without a null check. Versions are refetched when missing or
    /// when the campaign version is -1.
    /// </summary>
    public void GetAllCampaignDefendSettings(string balanceGroup, System.Action<List<PlayerDefendSettingsContainerMirror>> successCallback, System.Action failCallback = null)
    {
        GameFlowAnalyser.RegisterFlowPoint("GetAllCampaignDefendSettings");
        if (CampaignDefendSettingsCache != null && CampaignDefendSettingsCache.Count > 0 && CampaignDefendSettingsCache[0].balanceGroup == balanceGroup)
        {
            successCallback(CampaignDefendSettingsCache);
            GameFlowAnalyser.RegisterEndFlowPoint("GetAllCampaignDefendSettings");
            return;
        }
        if (VersionsDataFromDBCache == null || VersionsDataFromDBCache.campaignDefendSettingsVersion == -1)
        {
            GetAllVersionsOfDataFromDB(versions =>
            {
                OnGetCurrentCampaignSettingsVersionToDownload(VersionsDataFromDBCache.campaignDefendSettingsVersion, balanceGroup, successCallback, failCallback);
            }, failCallback);
        }
        else
        {
            OnGetCurrentCampaignSettingsVersionToDownload(VersionsDataFromDBCache.campaignDefendSettingsVersion, balanceGroup, successCallback, failCallback);
        }
    }

    /// <summary>
    /// A version of null or -1 means the saved file or saved version is used; if neither exists,
    /// the version list is fetched again and this method retries with the new value.
    /// </summary>
    private void OnGetCurrentCampaignSettingsVersionToDownload(int? version, string balanceGroup, System.Action<List<PlayerDefendSettingsContainerMirror>> successCallback, System.Action failCallback = null)
    {
        CampaignDefendSettingsPack campaignSettings = null;

        if (version == null || version.Value == -1)
        {
            if (!GetCampaignsFromFileOrTakeProperVersion(ref version, ref campaignSettings))
            {
                Debug.LogError("Campaign version == -1 but missing in saved files. Download retry");
                GetAllVersionsOfDataFromDB(versions =>
                {
                    OnGetCurrentCampaignSettingsVersionToDownload(versions.campaignDefendSettingsVersion, balanceGroup, successCallback, failCallback);
                }, failCallback);
                return;
            }
        }

        if (campaignSettings == null)
        {
            string apiKey = GameWebConfig.instance.Data.dbApiKey;
            string area = GameSparksSettings.IsLive ? "_l" : "_p";
            // Downloads "Campaign_" plus version and balance group, e.g. version 12 and group b
            // give "Campaign_12_b". If that fails for a group other than default, the method
            // retries once with group default; a failure there reaches
            // OnDownloadedWWWCampaignSettings, which calls the fail callback.
            FileDownloader.instance.DownloadFile(WWWFileCategory.CampaignData, apiKey + area, "Campaign_" + version.Value + "_" + balanceGroup,
                (url, www) =>
                {
                    if (StringExtensions.IsNotNullOrEmpty(www.error) && balanceGroup != "default")
                    {
                        Debug.LogError("Campaign data download fail, trying to get default, error: " + www.error + " url: " + url);
                        OnGetCurrentCampaignSettingsVersionToDownload(version, "default", successCallback, failCallback);
                    }
                    else
                    {
                        OnDownloadedWWWCampaignSettings(url, www, successCallback, failCallback);
                    }
                });
        }
        else
        {
            CampaignDefendSettingsCache = campaignSettings.ToContainers();
            if (successCallback != null) successCallback(CampaignDefendSettingsCache);
            GameFlowAnalyser.RegisterEndFlowPoint("GetAllCampaignDefendSettings", false);
        }
    }

    /// <summary>
    /// Returns true with campaignSettings filled from the saved file, or true with version set to
    /// the saved version when only that exists. Returns false when neither is stored.
    /// </summary>
    private bool GetCampaignsFromFileOrTakeProperVersion(ref int? version, ref CampaignDefendSettingsPack campaignSettings)
    {
        string compressedCampaignFileText = GalmetecPrefs.GetString("campaignDefendSettings");
        if (StringExtensions.IsNotNullOrEmpty(compressedCampaignFileText))
        {
            string campaignFileText = CompressionHelper.Decompress(compressedCampaignFileText);
            campaignSettings = JsonConvert.DeserializeObject<CampaignDefendSettingsPack>(campaignFileText);
        }
        else
        {
            int campaignFileVersion = GalmetecPrefs.GetInt("campaignDefendSettingsVersion", -1);
            if (campaignFileVersion == -1)
            {
                return false;
            }
            version = campaignFileVersion;
        }
        return true;
    }

    /// <summary>
    /// Saves the version and the compressed text into an encrypted file container, then updates the
    /// cache and calls the callback.
    /// </summary>
    private void OnDownloadedWWWCampaignSettings(string url, WWW www, System.Action<List<PlayerDefendSettingsContainerMirror>> successCallback, System.Action failCallback)
    {
        if (StringExtensions.IsNotNullOrEmpty(www.error))
        {
            Debug.LogError("Campaign data download fail because of: " + www.error);
            if (failCallback != null) failCallback();
            return;
        }
        CampaignDefendSettingsPack campaignSettings = JsonConvert.DeserializeObject<CampaignDefendSettingsPack>(www.text);
        Debug.Log("CampaignSettings downloaded in version: " + campaignSettings.version + " balance group: " + campaignSettings.balanceGroup);
        GalmetecPrefs.SetInt("campaignDefendSettingsVersion", campaignSettings.version);
        GalmetecPrefs.SetString("campaignDefendSettings", CompressionHelper.Compress(www.text), ContainerType.FileEncrypted);
        GalmetecPrefs.Save();
        CampaignDefendSettingsCache = campaignSettings.ToContainers();
        if (successCallback != null) successCallback(CampaignDefendSettingsCache);
        GameFlowAnalyser.RegisterEndFlowPoint("GetAllCampaignDefendSettings", false);
    }
    #endregion

    #region Social

    public void AddFriendToIgnored(string friendId, System.Action successCallback, System.Action failCallback = null)
    {
        new AddFriendToIgnoredRequest(friendId)
            .Send(successCallback, failCallback);
    }

    public void RemoveFriendFromIgnored(string friendId, System.Action successCallback, System.Action failCallback = null)
    {
        new RemoveFriendFromIgnoredRequest(friendId)
            .Send(successCallback, failCallback);
    }

    public void AddFriend(string friendId, System.Action successCallback, System.Action failCallback = null)
    {
        new AddFriendRequest(friendId)
            .Send(successCallback, failCallback);
    }

    public void RejectFriendInvitation(string friendId, System.Action successCallback, System.Action failCallback = null)
    {
        new RejectFriendInvitationRequest(friendId)
            .Send(successCallback, failCallback);
    }

    public void AcceptFriendInvitation(string friendId, System.Action successCallback, System.Action failCallback = null)
    {
        new AcceptFriendInvitationRequest(friendId)
            .Send(successCallback, failCallback);
    }

    public void SendFriendInvitation(string friendId, System.Action successCallback, System.Action failCallback = null)
    {
        new SendFriendInvitationRequest(friendId)
            .Send(successCallback, failCallback);
    }

    public void FindUsersByIdFriends(string[] userIds, System.Action<User[]> successCallback, System.Action failCallback = null)
    {
        new FindUsersByIdFriendsRequest(userIds)
            .Send(successCallback, failCallback);
    }

    public void AddFacebookFriends(string[] facebookIds, System.Action<User[]> successCallback, System.Action failCallback = null)
    {
        new AddFacebookFriendsRequest(facebookIds)
            .Send(successCallback, failCallback);
    }

    /// <summary>
    /// Connects Facebook without switching to another player. After success, a user with no stored
    /// FacebookId gets one through AddFacebookIdToUserRequest before success is reported. The flow
    /// point ends as soon as that second request is sent, not when it answers.
    /// </summary>
    public void FacebookConnect(string accessToken, System.Action successCallback, System.Action failCallback = null)
    {
        GameFlowAnalyser.RegisterFlowPoint("DB Facebook Connect");
        new FacebookConnectRequest()
            .SetAccessToken(accessToken).SetSwitchIfPossible(false)
            .SetErrorOnSwitch(true).SetDoNotLinkToCurrentPlayer(false)
            .Send((response) =>
        {
            if (string.IsNullOrEmpty(User.LocalUser.FacebookId))
            {            
                new AddFacebookIdToUserRequest()
                    .Send(user =>
                    {
                        User.LocalUser.FacebookId = user.FacebookId;
                        if (successCallback != null) successCallback();
                    },
                    () =>
                    {
                        Debug.LogError("AddFacebookIdToUserRequest failed");
                        if (failCallback != null) failCallback();
                    });
            }
            else
            {
                if (successCallback != null) successCallback();
            }
            GameFlowAnalyser.RegisterEndFlowPoint("DB Facebook Connect");
        }, (response) =>
        {
            Debug.LogError("FacebookConnectRequest failed " + response.Errors.JSON);
            if (failCallback != null) failCallback();
        });
    }

    public void GetFriendsRequest(System.Action<User[]> successCallback, System.Action failCallback = null)
    {
        new GetFriendsRequest()
            .Send(successCallback, failCallback);
    }

    /// <summary>
    /// A null state array and an empty reward string are passed to the request as given.
    /// </summary>
    public void GetInvites(System.Action<List<InviteData>> successCallback, System.Action failCallback = null, InvitationState[] state = null, string reward = "")
    {
        new GetInvitesRequest(state, reward)
                          .Send(successCallback, failCallback);
    }

    public void InviteRewardCollect(string inviteId, string reward, System.Action successCallback, System.Action failCallback = null)
    {
        new InviteRewardCollectRequest(inviteId, reward)
                            .Send(() =>
            {
                if (successCallback != null)
                    successCallback();

                if (onAnyRequestSuccess != null)
                {
                    onAnyRequestSuccess(RequestType.InviteRewardCollect);
                }
            }, failCallback);
    }

    public void InviteFacebookFriends(string[] facebookIds, System.Action<string[]> successCallback, System.Action failCallback = null)
    {
        new InviteFacebookFriendsRequest(facebookIds)
            .Send(successCallback, failCallback);
    }

    /// <summary>
    /// The removal request is sent from the single response handler, so it follows whatever the
    /// social disconnect answered.
    /// </summary>
    public void RemoveFacebookAuthenticationRequest(System.Action successCallback, System.Action failCallback = null)
    {
        new SocialDisconnectRequest()
            .SetSystemId("FB")
            .Send((responce) =>
        {
            new RemoveFacebookAuthenticationRequest().Send(successCallback, failCallback);
        });
    }

    /// <summary>
    /// On success the Google Play ID is linked when the local user has none, then successCallback
    /// runs. Failure responses are logged with their error JSON before the fail callback is called.
    /// </summary>
    public void GooglePlayConnect(string code, System.Action successCallback, System.Action<bool> failCallback = null, bool setErrorOnSwitch = false, bool switchIfPossible = false)
    {
        Debug.Log("GooglePlay Request " + SocialManager.instance.CurrentPlatformType);

        string displayName = GooglePlayGames.PlayGamesPlatform.Instance.GetUserDisplayName();
        Debug.Log("AUTH CODE " + (string.IsNullOrEmpty(code) ? "empty" : "received"));
        new GooglePlayConnectRequest(GS.Instance).SetCode(code)
                    .SetRedirectUri("http://www.gamesparks.com/oauth2callback")
                    .SetDisplayName("Test")
                    .SetErrorOnSwitch(setErrorOnSwitch)
                    .SetSwitchIfPossible(switchIfPossible)
                    .SetDoNotLinkToCurrentPlayer(false)
                    .Send((response) =>
        {
            Debug.Log("GPGS GS AUTHENTICATED!");
            if (User.LocalUser != null && string.IsNullOrEmpty(User.LocalUser.GooglePlayId))
            {
                AddUserSocialID();
            }
            if (successCallback != null)
                successCallback();
        }, (response) =>
        {
            if (switchIfPossible)
            {
                Debug.LogWarning("GooglePlayConnectRequest failed! Probably account linked to another user. " + response.Errors.JSON);
            }
            else
            {
                Debug.LogWarning("GooglePlayConnectRequest failed " + response.Errors.JSON);
            }
            if (response.Errors.JSON.Contains("NOTAUTHENTICATED") && failCallback != null)
            {
                if (response.ScriptData != null)
                {
                    Debug.Log(response.ScriptData.JSON);
                }
                failCallback(false);
            }

            if (failCallback != null)
            {
                if (response.ScriptData != null)
                {
                    Debug.Log(response.ScriptData.JSON);
                }
                failCallback(true);
            }
        });
    }

    /// <summary>
    /// Without SocialManager the fail callback gets true. Credentials come only from a platform
    /// implementing IGCenerable; if none are available an error is logged and no callback is
    /// called.
    /// </summary>
    public void GameCenterConnect(System.Action successCallback, System.Action<bool> failCallback = null, bool setErrorOnSwitch = false, bool switchIfPossible = false)
    {
        if (SocialManager.instance == null)
        {
            Debug.LogError("Null SocialManager.instance");
            if (failCallback != null)
                failCallback(true);
            return;
        }
        GameCenterUserCredentials credentials = null;
        Debug.Log("GameCenter Request " + SocialManager.instance.CurrentPlatformType);
		if (SocialManager.instance.currentPlatform is IGCenerable) {
			credentials = (SocialManager.instance.currentPlatform as IGCenerable).GetCredentials ();
        }
        if (credentials == null)
        {
            Debug.LogError("GameCenter wrapper not initialized");
           
            return;
        }
        new GameCenterConnectRequest().SetErrorOnSwitch(setErrorOnSwitch)
                    .SetDisplayName("Test")
                    .SetExternalPlayerId(credentials.PlayerID)
                    .SetPublicKeyUrl(credentials.PublicKeyUrl)
                    .SetSalt(credentials.Salt)
                    .SetTimestamp(System.Convert.ToInt64(credentials.TimeStamp))
                    .SetSignature(credentials.Signature)
                    .SetSwitchIfPossible(switchIfPossible)
                    .SetDoNotLinkToCurrentPlayer(false)
                    .Send((res) =>
        {
            OnGameCenterConnectSuccess(res, successCallback);
        }, (res) =>
        {
            OnGameCenterConnectFail(res, failCallback);
        });
    }

    void OnGameCenterConnectSuccess(AuthenticationResponse response, System.Action successCallback)
    {
        if (User.LocalUser != null && string.IsNullOrEmpty(User.LocalUser.GameCenterId))
        {
            AddUserSocialID();
        }
        if (successCallback != null)
            successCallback();
    }

    /// <summary>
    /// A timestamp error of EXPIRED, or error JSON containing EXPIRED, leads to a new social login
    /// in 5 seconds without calling the fail callback. Every other failure calls
    /// failCallback(true).
    /// </summary>
    void OnGameCenterConnectFail(AuthenticationResponse response, System.Action<bool> failCallback)
    {
        if (response.Errors != null)
        {
            Debug.LogWarning("GameCenterConnectRequest failed " + response.Errors.JSON);
            if (response.Errors.ContainsKey("timestamp"))
            {
                Debug.LogWarning("[Social] timestamp: " + response.Errors.GetString("timestamp") + ";");
                if (response.Errors.GetString("timestamp").Equals("EXPIRED"))
                {
                    StartCoroutine(WaitAndReconnect());
                    return;
                }
            }
            else if (response.Errors.JSON.Contains("EXPIRED"))
            {
                Debug.LogWarning("[Social] contains EXPIRED ");
                StartCoroutine(WaitAndReconnect());
                return;
            }
        }

        if (failCallback != null)
            failCallback(true);
    }

    /// <summary>
    /// Waits 5 seconds of scaled time before asking SocialManager to log in again.
    /// </summary>
    IEnumerator WaitAndReconnect()
    {
        Debug.LogWarning("[Social] reconnecting after bad connection");
        yield return new WaitForSeconds(5);
        SocialManager.instance.Login(false, false);
    }

    /// <summary>
    /// Links the platform ID for Game Center or Google Play Games and copies it onto the local
    /// user. On any other platform nothing is sent and neither callback is called.
    /// </summary>
    public void AddUserSocialID(System.Action successCallback = null, System.Action failCallback = null)
    {
        SocialPlatformType usedSocialPlatform = SocialManager.instance.CurrentPlatformType;
        if (usedSocialPlatform == SocialPlatformType.GameCenter)
        {
            new AddGameCenterIdToUserRequest()
                .Send(user =>
                {
                    User.LocalUser.GameCenterId = user.GameCenterId;
                    if (successCallback != null)
                    {
                        successCallback();
                    }
                },
                    () =>
                    {
                        Debug.LogWarning("AddGameCenterIdToUserRequest failed");
                        if (failCallback != null)
                            failCallback();
                    });
        }
        else if (usedSocialPlatform == SocialPlatformType.GooglePlayGameServices)
        {
            new AddGooglePlayIdToUserRequest()
                .Send(user =>
                {
                    User.LocalUser.GooglePlayId = user.GooglePlayId;
                    if (successCallback != null)
                    {
                        successCallback();
                    }
                },
                    () =>
                    {
                        Debug.LogWarning("AddGooglePlayIdToUserRequest failed");
                        if (failCallback != null)
                            failCallback();
                    });
        }
    }

    public void FindSocialAccountId(SocialPlatformType socialPlatform, string value, System.Action<User> successCallback, System.Action failCallback = null)
    {
        new FindSocialAccountIdRequest(socialPlatform, value).Send(successCallback, failCallback);
    }

    /// <summary>
    /// Only Game Center and Google Play Games have system IDs; any other platform sends the request
    /// with an empty ID.
    /// </summary>
    public void DisconnectGameService(SocialPlatformType socialPlatform)
    {
        Debug.Log("DisconnectGameService");
        string systemId = string.Empty;
        if (socialPlatform == SocialPlatformType.GameCenter)
        {
            systemId = "GC";
        }
        else if (socialPlatform == SocialPlatformType.GooglePlayGameServices)
        {
            systemId = "GY";
        }

        new SocialDisconnectRequest()
                    .SetSystemId(systemId)
                    .Send(response =>
          {
              if (response.Errors != null && string.IsNullOrEmpty(response.Errors.JSON) == false)
              {
                  Debug.LogError(response.Errors.JSON);
              }
              else
              {
                  Debug.Log("USER LOGGED OUT");
              }

          });
    }
    #endregion

    #region Spin
    /// <summary>
    /// After the caller's callback, onFreeSpinUsed is raised, then onAnyRequestSuccess.
    /// </summary>
    public void UseFreeTickets(System.Action<Pair<DailyState, string>> successCallback, System.Action failCallback = null)
    {
        new UseFreeTicketsRequest().Send((dailyRewardStateAndRewardNamePair) =>
        {
            if (successCallback != null)
            {
                successCallback(dailyRewardStateAndRewardNamePair);
            }

            if (onFreeSpinUsed != null)
            {
                onFreeSpinUsed();
            }

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.UseFreeTickets);
            }
        }, failCallback);
    }
    public void UsePaidTickets(int tickets, System.Action<Pair<DailyState, string>> successCallback, System.Action failCallback = null)
    {
        new UsePaidTicketsRequest(tickets)
            .Send((dailyRewardStateAndRewardNamePair) =>
        {
            if (successCallback != null)
            {
                successCallback(dailyRewardStateAndRewardNamePair);
            }

            if (onAnyRequestSuccess != null)
            {
                onAnyRequestSuccess(RequestType.UsePaidTickets);
            }
        }, failCallback);
    }
    #endregion

    #region DailyRewards
    public void GetDailyRewardsState(System.Action<DailyState> successCallback, System.Action failCallback = null)
    {
        new GetDailyRewardsStateRequest()
            .Send(successCallback, failCallback);
    }
    #endregion

    #region Clan
    /// <summary>
    /// The clan wrappers below pass their arguments to one request each; those acting on the
    /// player's own clan take its ID from User.LocalUser.Clan.
    /// </summary>
    public void CreateClan(string name, string avatar, ClanLocationType location, string description, ClanRecrutationType recrutationType, int requiredMemberTrophies, System.Action<ClanData> successCallback, System.Action failCallback = null)
    {
        new CreateClanRequest(name, avatar, location, description, recrutationType, requiredMemberTrophies)
            .Send(successCallback, failCallback);
    }

    /// <summary>
    /// Removes the clan stored on the local user.
    /// </summary>
    public void RemoveClan(System.Action successCallback, System.Action failCallback = null)
	{
		new RemoveClanRequest(User.LocalUser.Clan)
            .Send(successCallback, failCallback);
	}

	public void GetClan(string clanId, System.Action<ClanData> successCallback, System.Action failCallback = null)
    {
        new GetClanRequest(clanId)
            .Send(successCallback, failCallback);
    }

    public void SearchClansRequest(ClanSearchParameters searchParams, System.Action<List<ClanData>> successCallback, System.Action failCallback = null)
    {
        new SearchClansRequest(searchParams)
            .Send(successCallback, failCallback);
    }

    public void DonateRequestCardsClan(string cardCodeName, System.Action successCallback, System.Action failCallback = null)
	{
		new DonateRequestCardsClanRequest(cardCodeName)
            .Send(successCallback, failCallback);
	}

	public void DonateCardsClan(string memberTargetId, int countToDonate, System.Action<int> successCallback, System.Action failCallback = null)
	{
        new DonateCardsClanRequest(memberTargetId, countToDonate)
			.Send((amount)=>
            {
                if (successCallback != null)
                    successCallback(amount);

                if (onAnyRequestSuccess != null)
                {
                    onAnyRequestSuccess(RequestType.DonateCardsClan);
                }
            }, failCallback);
	}

	public void RemoveUserFromClan(string userId, System.Action successCallback, System.Action failCallback = null)
	{
		new RemoveUserFromClanRequest(User.LocalUser.Clan, userId)
            .Send(successCallback, failCallback);
	}

	public void SendMemberInvitationToClan(string userId, System.Action successCallback, System.Action failCallback = null)
	{
		new SendMemberInvitationToClanRequest(User.LocalUser.Clan, userId)
            .Send(successCallback, failCallback);
	}

	public void AcceptMemberInvitationToClan(string clanId, System.Action<ClanData> successCallback, System.Action failCallback = null)
	{
		new AcceptMemberInvitationToClanRequest(clanId)
			.Send(successCallback, failCallback);
	}

	public void RemoveMemberInvitationToClan(string clanId, System.Action successCallback, System.Action failCallback = null)
	{
		new RemoveMemberInvitationToClanRequest(clanId)
            .Send(successCallback, failCallback);
	}

	public void SendMemberRequestToClan(string clanId, System.Action successCallback, System.Action failCallback = null)
	{
		new SendMemberRequestToClanRequest(clanId)
            .Send(successCallback, failCallback);
	}

	public void AcceptMemberRequestToClan(string userId, System.Action successCallback, System.Action failCallback = null)
	{
		new AcceptMemberRequestToClanRequest(User.LocalUser.Clan, userId)
            .Send(successCallback, failCallback);
	}

	public void RemoveMemberRequestToClan(string userId, System.Action successCallback, System.Action failCallback = null)
	{
		new RemoveMemberRequestToClanRequest(User.LocalUser.Clan, userId)
            .Send(successCallback, failCallback);
	}

	public void ChangeMemberClanRole(string userId, ClanRoleType role, System.Action successCallback, System.Action failCallback = null)
	{
		new ChangeMemberClanRoleRequest(userId, role)
            .Send(successCallback, failCallback);
	}

	public void ChangeClanDescription(string description, System.Action successCallback, System.Action failCallback = null)
	{
		new ChangeClanDescriptionRequest(User.LocalUser.Clan, description)
            .Send(successCallback, failCallback);
	}
	public void ChangeClanRecrutation(ClanRecrutationType recrutationType, int requiredMemberTrophies, System.Action successCallback, System.Action failCallback = null)
	{
		new ChangeClanRecrutationRequest(User.LocalUser.Clan, recrutationType, requiredMemberTrophies)
            .Send(successCallback, failCallback);
	}

    public void ChangeClanFullData(ClanRecrutationType recrutationType, int requiredMemberTrophies,
                                       string description,
                                       string avatar, ClanLocationType location, System.Action successCallback, System.Action failCallback = null)
    {
        new ChangeClanFullDataRequest(User.LocalUser.Clan, recrutationType, requiredMemberTrophies, description, avatar, location).Send(successCallback, failCallback);
	}
	#endregion

	#region NP Account

	/// <summary>
	/// Passes the token pair to the server for validation.
	/// </summary>
	public void ValidateNPToken(string npSN, string npToken, System.Action successCallback, System.Action failCallback = null)
	{
        new ValidateNPTokenRequest(npSN, npToken).Send(successCallback, failCallback);
	}
	#endregion

	#endregion
}
