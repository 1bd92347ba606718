using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// Works out where the player is, to pick the database server nearest to them. No service is
/// asked: the region follows from the device's time zone (America: "NA", Europe, Africa and the
/// Middle East: "EU", Asia and Oceania: "AS") and the address is the device's own network address
/// (empty without a network).
/// </summary>
public class GeographyChecker : PersistentSingleton<GeographyChecker>
{
	public class GeographyData
	{
		public string preferedDBServer;
		public string ip;
		public double utcOffsetHours;
		/// <summary>
		/// Seconds the check took.
		/// </summary>
		public float checkTime;
	}

	public GeographyData Data { get; private set; }

	protected override void Awake()
	{
		base.Awake();

		if (instance != this)
		{
			return;
		}

		float startTime = Time.realtimeSinceStartup;

		GeographyData data = new GeographyData();
		data.utcOffsetHours = TimeZoneInfo.Local.BaseUtcOffset.TotalHours;
		data.preferedDBServer = GetServerForOffset(data.utcOffsetHours);
		data.ip = GetLocalAddress();
		data.checkTime = Time.realtimeSinceStartup - startTime;
		Data = data;

		Debug.Log("Geography: server " + data.preferedDBServer + ", UTC offset " + data.utcOffsetHours + ", ip " + data.ip);
	}

	/// <summary>
	/// Offsets west of UTC-2 are America, east of UTC+4.5 Asia and Oceania, the rest Europe.
	/// </summary>
	private static string GetServerForOffset(double utcOffsetHours)
	{
		if (utcOffsetHours <= -2.5)
		{
			return "NA";
		}

		if (utcOffsetHours >= 4.5)
		{
			return "AS";
		}

		return "EU";
	}

	/// <summary>
	/// The first IPv4 address of a working, non-loopback network interface.
	/// </summary>
	private static string GetLocalAddress()
	{
		try
		{
			foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (networkInterface.OperationalStatus != OperationalStatus.Up ||
					networkInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback)
				{
					continue;
				}

				foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
				{
					if (address.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						return address.Address.ToString();
					}
				}
			}
		}
		catch (NetworkInformationException e)
		{
			Debug.LogWarning("Unable to read the network interfaces: " + e.Message);
		}

		return string.Empty;
	}
}
