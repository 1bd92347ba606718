/*
 * Wraps Unity PlayerPrefs so that every key listed in regionSpecificPrefs is stored under a prefix
 * made from the server code in GameWebConfig, while other keys pass through unchanged. Start waits
 * until that config exists, moves old unprefixed values to their prefixed keys when the stored
 * prefs version is missing or older, records the current version, and then loads the session
 * counter and rate-us flag into fields. OnPlayerLogged later bumps the session counter and decides
 * from the game settings whether the rate-us prompt should follow a win. The forced server code
 * and build stage go through AppPreferences instead, so they are never prefixed.
 */
using Core.InitData;
using ZenleRix;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[DefaultValueOnAppResetClass]
public class PlayerPrefsManager : PersistentSingleton<PlayerPrefsManager>
{
	/// <summary>
	/// A stored prefsVersion below this value (or none at all) makes CheckPrefsVersion run the
	/// migration; afterwards this value is written back.
	/// </summary>
	private const int currentPrefsManagerVersion = 1;

	/// <summary>
	/// Cached copy of the stored session counter, filled by GetPrefs and updated together with
	/// storage by IncrementSessionCounter and SetSessionCounter.
	/// </summary>
	private int sessionCounter;

	/// <summary>
	/// Stored as 0 or 1 to match the int pref; ShowRateUsAfterWin turns any nonzero value into
	/// true.
	/// </summary>
	private int showRateUsAfterWin;

	/// <summary>
	/// GetPrefsKey prefixes a key only on an exact, case-sensitive match with an entry here, so a
	/// new region-specific key must be added verbatim.
	/// </summary>
	private static string[] regionSpecificPrefs = new string[] { "lastSeenShopItemsV2", "lastSeenCardUpgrades", "ownedAndCheckedCards", "sessionCounter", "showRateUsAfterWin", "hasClickedRateUs", "shownPromotionsList", "showLevelUpWindow", "currentBaseLevel", "currentArenaCodeName", "wasForcedDragonEvolvePrefsKey", "LastPromotions", "FailedInvites", "pendingTransactions", "userEmailAddress", "cardsStatuses", "highestUnlockedArena", "analyticsOneTimeKeys", "baseShieldPopupShown" };

	/// <summary>
	/// GetPrefsKey and Start both rely on this before reading ServerCode, which dereferences the
	/// instance and its Data without checking for null.
	/// </summary>
	public static bool IsServerCodeReady
	{
		get
		{
			if (PersistentSingleton<GameWebConfig>.instance != null && PersistentSingleton<GameWebConfig>.instance.Data != null)
			{
				return true;
			}
			return false;
		}
	}

	public int SessionCounter
	{
		get
		{
			return sessionCounter;
		}
	}

	public bool ShowRateUsAfterWin
	{
		get
		{
			return (showRateUsAfterWin != 0) ? true : false;
		}
	}

	public bool HasFinished3StarsBattle { get; set; }

	private static string ServerCode
	{
		get
		{
			return PersistentSingleton<GameWebConfig>.instance.Data.serverCode;
		}
	}

	public PlayerPrefsManager()
	{
		HasFinished3StarsBattle = false;
	}

	/// <summary>
	/// The counter must be incremented first, because the rate-us check compares the new counter
	/// value against the trigger sessions.
	/// </summary>
	public void OnPlayerLogged()
	{
		IncrementSessionCounter();
		CheckRateUsAfterWinPrefsCache();
	}

	/// <summary>
	/// Reads the stored value rather than the cached field, so a stored 4 becomes 5 in both places;
	/// with no stored key it starts at 1. Unlike SetSessionCounter, the increment path does not
	/// call Save.
	/// </summary>
	public void IncrementSessionCounter()
	{
		if (HasKey("sessionCounter"))
		{
			sessionCounter = GetInt("sessionCounter");
			sessionCounter++;
			SetInt("sessionCounter", sessionCounter);
		}
		else
		{
			SetSessionCounter(1);
		}
	}

	/// <summary>
	/// A missing key is first stored as false. If the flag is still false and the current counter
	/// is one of rateUsPVPTriggerSessions, it turns true: with triggers {3, 10} and counter 3 it is
	/// set, with counter 4 it is left alone. This method never clears a true flag.
	/// </summary>
	public void CheckRateUsAfterWinPrefsCache()
	{
		if (!HasKey("showRateUsAfterWin"))
		{
			SetShowRateUsAfterWin(false);
		}
		if (!ShowRateUsAfterWin && PersistentSingleton<InitDataManager>.instance.GameSettings.rateUsPVPTriggerSessions.Contains(sessionCounter))
		{
			SetShowRateUsAfterWin(true);
		}
	}

	/// <summary>
	/// Keeps the field and the stored value in step and flushes to disk right away.
	/// </summary>
	public void SetShowRateUsAfterWin(bool value)
	{
		showRateUsAfterWin = (value ? 1 : 0);
		SetInt("showRateUsAfterWin", showRateUsAfterWin);
		Save();
	}

	/// <summary>
	/// Stored as 1 or 0 but not flushed; it is written to disk on the next Save or when Unity saves
	/// prefs itself.
	/// </summary>
	public void SetHasClickedRateUs(bool value)
	{
		SetInt("hasClickedRateUs", value ? 1 : 0);
	}

	/// <summary>
	/// A missing key counts as false; any nonzero stored value counts as true.
	/// </summary>
	public bool GetHasClickedRateUs()
	{
		if (HasKey("hasClickedRateUs"))
		{
			return (GetInt("hasClickedRateUs") == 0) ? false : true;
		}
		return false;
	}

	/// <summary>
	/// The forced server code lives in AppPreferences, outside PlayerPrefs and its region prefix,
	/// and the two GalmetecPrefs version ints are set to -1 at the same time.
	/// </summary>
	public void SetForcedServerCode(string selectedServer)
	{
		Debug.Log("Set selected server in prefs to: " + selectedServer);
		AppPreferences.SetValue("forcedServerCode", selectedServer);
		GalmetecPrefs.SetInt("initDataVersion", -1, ContainerType.Prefs);
		GalmetecPrefs.SetInt("campaignDefendSettingsVersion", -1, ContainerType.Prefs);
	}

	public string GetForcedServerCode()
	{
		return AppPreferences.GetValue("forcedServerCode");
	}

	public void SetBuildStage(string selectedServer)
	{
		Debug.Log("Set build stage in prefs to: " + selectedServer);
		AppPreferences.SetValue("buildStage", VersionManager.VersionInfo.buildStage.ToString());
	}

	/// <summary>
	/// An empty or missing value gives DEV; a stored string that is not a Stage name makes
	/// Enum.Parse throw.
	/// </summary>
	public Stage GetBuildStage()
	{
		string value = AppPreferences.GetValue("buildStage");
		if (value.IsNotNullOrEmpty())
		{
			return (Stage)Enum.Parse(typeof(Stage), value);
		}
		return Stage.DEV;
	}

	/// <summary>
	/// Each key goes through GetPrefsKey, so only the entries of the current server code are
	/// deleted and other regions' prefixed entries remain.
	/// </summary>
	public void DeleteAllRegionSpecificPrefs()
	{
		foreach (string key in regionSpecificPrefs)
		{
			DeleteKey(key);
		}
	}

	/// <summary>
	/// Clears every PlayerPrefs entry of every region, including prefsVersion, so the next Start
	/// treats prefs as old and runs the migration again.
	/// </summary>
	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// All static accessors below pass the key through GetPrefsKey, so callers always use the bare
	/// key name.
	/// </summary>
	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(GetPrefsKey(key));
	}

	public static float GetFloat(string key)
	{
		return PlayerPrefs.GetFloat(GetPrefsKey(key));
	}

	public static float GetFloat(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(GetPrefsKey(key), defaultValue);
	}

	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(GetPrefsKey(key));
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(GetPrefsKey(key), defaultValue);
	}

	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(GetPrefsKey(key));
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(GetPrefsKey(key), defaultValue);
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(GetPrefsKey(key));
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetFloat(GetPrefsKey(key), value);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(GetPrefsKey(key), value);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(GetPrefsKey(key), value);
	}

	/// <summary>
	/// With server code S, "sessionCounter" maps to "S_sessionCounter" while an unlisted key such
	/// as "prefsVersion" is returned as is. Before the config is ready a listed key is logged as an
	/// error and falls back to its bare name, so a read or write at that point hits the unprefixed
	/// entry.
	/// </summary>
	private static string GetPrefsKey(string key)
	{
		if (regionSpecificPrefs.Contains(key))
		{
			if (!IsServerCodeReady)
			{
				Debug.LogError("PlayerPrefsManager is not ready yet!");
				return key;
			}
			return string.Format("{0}_{1}", ServerCode, key);
		}
		return key;
	}

	/// <summary>
	/// Polls once per frame. The version check runs before GetPrefs so that values just migrated to
	/// prefixed keys are the ones loaded.
	/// </summary>
	private IEnumerator Start()
	{
		while (PersistentSingleton<GameWebConfig>.instance == null || PersistentSingleton<GameWebConfig>.instance.Data == null)
		{
			yield return null;
		}
		CheckPrefsVersion();
		GetPrefs();
	}

	/// <summary>
	/// Writing the version afterwards on both branches makes the migration run only once per
	/// version bump.
	/// </summary>
	private void CheckPrefsVersion()
	{
		if (!HasKey("prefsVersion"))
		{
			ChangePrefsToRegionSpecific();
		}
		else
		{
			int prefsVersion = GetInt("prefsVersion");
			if (prefsVersion < currentPrefsManagerVersion)
			{
				ChangePrefsToRegionSpecific();
			}
		}
		SetInt("prefsVersion", currentPrefsManagerVersion);
	}

	/// <summary>
	/// Each value is read from the raw unprefixed key and written to the prefixed key. Passing an
	/// already prefixed key to SetString leaves it unchanged, because the prefixed name is not
	/// itself in regionSpecificPrefs. Deleting the raw key afterwards keeps the old value from
	/// being copied again.
	/// </summary>
	private void ChangePrefsToRegionSpecific()
	{
		Debug.Log("Old prefs version. Changing prefs to region specific");
		if (PlayerPrefs.HasKey("lastSeenShopItemsV2"))
		{
			SetString(GetPrefsKey("lastSeenShopItemsV2"), PlayerPrefs.GetString("lastSeenShopItemsV2"));
			PlayerPrefs.DeleteKey("lastSeenShopItemsV2");
		}
		if (PlayerPrefs.HasKey("lastSeenCardUpgrades"))
		{
			SetString(GetPrefsKey("lastSeenCardUpgrades"), PlayerPrefs.GetString("lastSeenCardUpgrades"));
			PlayerPrefs.DeleteKey("lastSeenCardUpgrades");
		}
		if (PlayerPrefs.HasKey("ownedAndCheckedCards"))
		{
			SetString(GetPrefsKey("ownedAndCheckedCards"), PlayerPrefs.GetString("ownedAndCheckedCards"));
			PlayerPrefs.DeleteKey("ownedAndCheckedCards");
		}
		if (PlayerPrefs.HasKey("sessionCounter"))
		{
			SetInt(GetPrefsKey("sessionCounter"), PlayerPrefs.GetInt("sessionCounter"));
			PlayerPrefs.DeleteKey("sessionCounter");
		}
		if (PlayerPrefs.HasKey("showRateUsAfterWin"))
		{
			SetInt(GetPrefsKey("showRateUsAfterWin"), PlayerPrefs.GetInt("showRateUsAfterWin"));
			PlayerPrefs.DeleteKey("showRateUsAfterWin");
		}
		if (PlayerPrefs.HasKey("hasClickedRateUs"))
		{
			SetInt(GetPrefsKey("hasClickedRateUs"), PlayerPrefs.GetInt("hasClickedRateUs"));
			PlayerPrefs.DeleteKey("hasClickedRateUs");
		}
		if (PlayerPrefs.HasKey("shownPromotionsList"))
		{
			SetString(GetPrefsKey("shownPromotionsList"), PlayerPrefs.GetString("shownPromotionsList"));
			PlayerPrefs.DeleteKey("shownPromotionsList");
		}
		if (PlayerPrefs.HasKey("showLevelUpWindow"))
		{
			SetInt(GetPrefsKey("showLevelUpWindow"), PlayerPrefs.GetInt("showLevelUpWindow"));
			PlayerPrefs.DeleteKey("showLevelUpWindow");
		}
		if (PlayerPrefs.HasKey("currentBaseLevel"))
		{
			SetInt(GetPrefsKey("currentBaseLevel"), PlayerPrefs.GetInt("currentBaseLevel"));
			PlayerPrefs.DeleteKey("currentBaseLevel");
		}
		if (PlayerPrefs.HasKey("currentArenaCodeName"))
		{
			SetString(GetPrefsKey("currentArenaCodeName"), PlayerPrefs.GetString("currentArenaCodeName"));
			PlayerPrefs.DeleteKey("currentArenaCodeName");
		}
		if (PlayerPrefs.HasKey("wasForcedDragonEvolvePrefsKey"))
		{
			SetInt(GetPrefsKey("wasForcedDragonEvolvePrefsKey"), PlayerPrefs.GetInt("wasForcedDragonEvolvePrefsKey"));
			PlayerPrefs.DeleteKey("wasForcedDragonEvolvePrefsKey");
		}
		if (PlayerPrefs.HasKey("LastPromotions"))
		{
			SetString(GetPrefsKey("LastPromotions"), PlayerPrefs.GetString("LastPromotions"));
			PlayerPrefs.DeleteKey("LastPromotions");
		}
		if (PlayerPrefs.HasKey("FailedInvites"))
		{
			SetString(GetPrefsKey("FailedInvites"), PlayerPrefs.GetString("FailedInvites"));
			PlayerPrefs.DeleteKey("FailedInvites");
		}
		if (PlayerPrefs.HasKey("pendingTransactions"))
		{
			SetString(GetPrefsKey("pendingTransactions"), PlayerPrefs.GetString("pendingTransactions"));
			PlayerPrefs.DeleteKey("pendingTransactions");
		}
		if (PlayerPrefs.HasKey("userEmailAddress"))
		{
			SetString(GetPrefsKey("userEmailAddress"), PlayerPrefs.GetString("userEmailAddress"));
			PlayerPrefs.DeleteKey("userEmailAddress");
		}
	}

	/// <summary>
	/// A missing session counter is stored as 0 and saved, so OnPlayerLogged's first increment
	/// gives 1.
	/// </summary>
	private void GetPrefs()
	{
		if (HasKey("sessionCounter"))
		{
			sessionCounter = GetInt("sessionCounter");
		}
		else
		{
			SetSessionCounter(0);
		}
		if (HasKey("sessionCounter"))
		{
			showRateUsAfterWin = GetInt("showRateUsAfterWin");
		}
		else
		{
			SetShowRateUsAfterWin(false);
		}
	}

	/// <summary>
	/// Sets the field, the stored value and flushes in one step, unlike the increment path.
	/// </summary>
	private void SetSessionCounter(int value)
	{
		sessionCounter = value;
		SetInt("sessionCounter", sessionCounter);
		Save();
	}
}
