using UnityEngine;
using ZenleRix;

/// <summary>
/// The player's sound settings: mute flags for music and for effects, and the master, music and
/// effects volumes (0 to 1). They are kept in the player prefs and applied to the AudioPool.
/// </summary>
public class GameSettings : PersistentSingleton<GameSettings>
{
	private const string MusicMutedKey = "settingsMusicMuted";
	private const string SfxMutedKey = "settingsSfxMuted";
	private const string MasterVolumeKey = "settingsMasterVolume";
	private const string MusicVolumeKey = "settingsMusicVolume";
	private const string SfxVolumeKey = "settingsSfxVolume";

	public bool IsMusicMuted
	{
		get { return PlayerPrefsManager.GetInt(MusicMutedKey, 0) != 0; }
		set
		{
			PlayerPrefsManager.SetInt(MusicMutedKey, value ? 1 : 0);
			PlayerPrefsManager.Save();
		}
	}

	public bool IsSfxMuted
	{
		get { return PlayerPrefsManager.GetInt(SfxMutedKey, 0) != 0; }
		set
		{
			PlayerPrefsManager.SetInt(SfxMutedKey, value ? 1 : 0);
			PlayerPrefsManager.Save();
		}
	}

	public float MasterVolume
	{
		get { return PlayerPrefsManager.GetFloat(MasterVolumeKey, 1f); }
	}

	public float MusicVolume
	{
		get { return PlayerPrefsManager.GetFloat(MusicVolumeKey, 1f); }
	}

	public float SfxVolume
	{
		get { return PlayerPrefsManager.GetFloat(SfxVolumeKey, 1f); }
	}

	public bool IsMusicOn()
	{
		return !IsMusicMuted;
	}

	public bool IsSfxOn()
	{
		return !IsSfxMuted;
	}

	/// <summary>
	/// Stores the flag and mutes or unmutes the music being played.
	/// </summary>
	public void MuteMusic(bool mute)
	{
		if (Singleton<AudioPool>.instance != null)
		{
			Singleton<AudioPool>.instance.MuteMusic(mute);
		}
		else
		{
			IsMusicMuted = mute;
		}
	}

	/// <summary>
	/// Stores the flag and mutes or unmutes the effects and GUI sounds being played.
	/// </summary>
	public void MuteSfx(bool mute)
	{
		if (Singleton<AudioPool>.instance != null)
		{
			Singleton<AudioPool>.instance.MuteSfx(mute);
		}
		else
		{
			IsSfxMuted = mute;
		}
	}

	public void SetMasterVolume(float volume)
	{
		SetVolume(MasterVolumeKey, volume);
	}

	public void SetMusicVolume(float volume)
	{
		SetVolume(MusicVolumeKey, volume);
	}

	public void SetSfxVolume(float volume)
	{
		SetVolume(SfxVolumeKey, volume);
	}

	private void Start()
	{
		// The pool starts at full volume; the stored volumes are applied once both exist.
		if (Singleton<AudioPool>.instance != null)
		{
			Singleton<AudioPool>.instance.UpdateSounds();
		}
	}

	private void SetVolume(string key, float volume)
	{
		PlayerPrefsManager.SetFloat(key, Mathf.Clamp01(volume));
		PlayerPrefsManager.Save();

		if (Singleton<AudioPool>.instance != null)
		{
			Singleton<AudioPool>.instance.UpdateSounds();
		}
	}
}
