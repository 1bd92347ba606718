using System;
using UnityEngine;

/// <summary>
/// The graphics quality the game runs at. A quality the player picks in the settings is kept in
/// the player prefs; without one, the engine's current quality level is used. Also keeps the
/// device awake while something (a video ad) must not be interrupted by sleep.
/// </summary>
public class QualityManager : PersistentSingleton<QualityManager>
{
	private const string ForcedQualityKey = "forcedQuality";

	/// <summary>
	/// Whether post-processing effects may run at the highest quality.
	/// </summary>
	[SerializeField]
	private bool isPostprocessEnabled = true;

	private Quality gameQuality;

	public event Action<Quality> onQualitySettingsUpdated;

	public Quality GameQuality
	{
		get { return gameQuality; }
	}

	public bool IsPostprocessEnabled
	{
		get { return isPostprocessEnabled; }
	}

	protected override void Awake()
	{
		base.Awake();

		if (PlayerPrefsManager.HasKey(ForcedQualityKey))
		{
			gameQuality = ClampQuality(PlayerPrefsManager.GetInt(ForcedQualityKey));
		}
		else
		{
			gameQuality = ClampQuality(QualitySettings.GetQualityLevel());
		}
		QualitySettings.SetQualityLevel((int)gameQuality, true);
	}

	/// <summary>
	/// Applies the player's choice, keeps it and tells the listeners.
	/// </summary>
	public void SetForceQuality(Quality quality)
	{
		gameQuality = quality;
		PlayerPrefsManager.SetInt(ForcedQualityKey, (int)quality);
		PlayerPrefsManager.Save();

		QualitySettings.SetQualityLevel((int)quality, true);

		if (onQualitySettingsUpdated != null)
		{
			onQualitySettingsUpdated(quality);
		}
	}

	public static void ForceNeverSleep()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	public static void ForceSystemSleep()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	private static Quality ClampQuality(int level)
	{
		return (Quality)Mathf.Clamp(level, (int)Quality.Lo, (int)Quality.VeryHi);
	}
}
