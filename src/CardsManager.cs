using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps what the player has seen of the cards on this device: which cards are still new and the
/// upgrades already shown. Each list is read from the player prefs (as JSON, under the key its list saves to) the first time it is used.
/// </summary>
public class CardsManager : PersistentSingleton<CardsManager>
{
	public const string CardsStatusesKey = "cardsStatuses";
	public const string LastSeenCardUpgradesKey = "lastSeenCardUpgrades";

	private CardsStatusesList cardsStatuses;
	private LastSeenCardUpgradesList lastSeenCardUpgrades;

	public CardsStatusesList CardsStatuses
	{
		get { return cardsStatuses ?? (cardsStatuses = Load<CardsStatusesList>(CardsStatusesKey)); }
	}

	public LastSeenCardUpgradesList LastSeenCardUpgrades
	{
		get { return lastSeenCardUpgrades ?? (lastSeenCardUpgrades = Load<LastSeenCardUpgradesList>(LastSeenCardUpgradesKey)); }
	}

	/// <summary>
	/// The list saved under the key, or an empty one when nothing (or nothing readable) is saved.
	/// </summary>
	private static T Load<T>(string key) where T : new()
	{
		if (PlayerPrefsManager.HasKey(key))
		{
			string json = PlayerPrefsManager.GetString(key);
			if (!string.IsNullOrEmpty(json))
			{
				try
				{
					T loaded = JsonConvert.DeserializeObject<T>(json);
					if (loaded != null)
					{
						return loaded;
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Unable to read " + key + " from the prefs: " + e.Message);
				}
			}
		}
		return new T();
	}
}
