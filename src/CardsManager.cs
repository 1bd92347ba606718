using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps what the player has seen of the cards on this device: which cards are still new, the
/// upgrades already shown, and the owned cards already looked at. Each list is read from the
/// player prefs (as JSON, under the key its list saves to) the first time it is used.
/// </summary>
public class CardsManager : PersistentSingleton<CardsManager>
{
	public const string CardsStatusesKey = "cardsStatuses";
	public const string LastSeenCardUpgradesKey = "lastSeenCardUpgrades";
	public const string OwnedAndCheckedCardsKey = "ownedAndCheckedCards";

	private CardsStatusesList cardsStatuses;
	private LastSeenCardUpgradesList lastSeenCardUpgrades;
	private OwnedAndCheckedCardsList ownedAndCheckedCards;

	public CardsStatusesList CardsStatuses
	{
		get { return cardsStatuses ?? (cardsStatuses = Load<CardsStatusesList>(CardsStatusesKey)); }
	}

	public LastSeenCardUpgradesList LastSeenCardUpgrades
	{
		get { return lastSeenCardUpgrades ?? (lastSeenCardUpgrades = Load<LastSeenCardUpgradesList>(LastSeenCardUpgradesKey)); }
	}

	public OwnedAndCheckedCardsList OwnedAndCheckedCards
	{
		get { return ownedAndCheckedCards ?? (ownedAndCheckedCards = Load<OwnedAndCheckedCardsList>(OwnedAndCheckedCardsKey)); }
	}

	/// <summary>
	/// Forgets the lists read so far, so the next use reads them from the prefs again (after the
	/// prefs changed, e.g. on another account).
	/// </summary>
	public void Reload()
	{
		cardsStatuses = null;
		lastSeenCardUpgrades = null;
		ownedAndCheckedCards = null;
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
