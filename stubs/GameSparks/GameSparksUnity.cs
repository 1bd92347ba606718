// Stand-in for the GameSparks SDK's Unity component (GameSparksUnity) and its settings (GameSparksSettings),
// in the global namespace as the game uses them. The component starts the session (Initialize), tells
// when the service is available (onAvailable), gives the device id, and hands out the answers of the
// in-process server stand-in on the main thread, once a frame (in Update), as the SDK does.
using System;
using GameSparks.Core;
using UnityEngine;

public class GameSparksUnity : PersistentSingleton<GameSparksUnity>
{
	private const string DeviceIdKey = "GameSparks.DeviceId";

	private GSInstance hookedInstance;

	public event Action onAvailable;

	/// <summary>
	/// The id of this device, made once and kept in PlayerPrefs.
	/// </summary>
	public string DeviceId
	{
		get { return GetDeviceId(); }
	}

	public static string GetDeviceId()
	{
		string deviceId = PlayerPrefs.GetString(DeviceIdKey, string.Empty);
		if (string.IsNullOrEmpty(deviceId))
		{
			deviceId = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(DeviceIdKey, deviceId);
			PlayerPrefs.Save();
		}
		return deviceId;
	}

	/// <summary>
	/// Connects the session; onAvailable is raised on a later frame.
	/// </summary>
	public void Initialize()
	{
		Unhook();
		hookedInstance = GS.Instance;
		hookedInstance.onAvailable += RaiseAvailable;
		hookedInstance.Connect();
	}

	private void Update()
	{
		GSServerStandIn.Deliver();
	}

	protected override void OnDestroy()
	{
		Unhook();
		onAvailable = null;
		base.OnDestroy();
	}

	private void Unhook()
	{
		if (hookedInstance != null)
		{
			hookedInstance.onAvailable -= RaiseAvailable;
			hookedInstance = null;
		}
	}

	private void RaiseAvailable()
	{
		if (onAvailable != null)
		{
			onAvailable();
		}
	}
}

public static class GameSparksSettings
{
	/// <summary>
	/// True for the live server, false for the preview one (the default here).
	/// </summary>
	public static bool IsLive { get; set; }
}
