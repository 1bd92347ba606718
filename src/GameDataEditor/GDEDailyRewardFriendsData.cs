/*
 * Holds two int values for one keyed record in private fields and mirrors them to GDEDataManager
 * storage under _key + "_" + field name. Setters write to storage only when the value changes.
 * LoadFromDict takes values from a dictionary and then hands them to LoadFromSavedData as GetInt
 * defaults. The Reset methods restore defaults and reread values from GDEDataManager.Get.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDataEditor;
namespace GameDataEditor
{
public class GDEDailyRewardFriendsData : IGDEData
{
	
	#region Keys
	static string numberOfFriendsKey = "numberOfFriends";
	static string bonusMultiplierKey = "bonusMultiplier";
	
	#endregion
	
	#region Vars
	
	private int _numberOfFriends;
	private int _bonusMultiplier;
	
	#endregion
	
	#region Constructors
	
	/// <summary>
	/// An empty _key means setters used before a load write under keys such as "_numberOfFriends".
	/// </summary>
	public GDEDailyRewardFriendsData()
	{
		_key = string.Empty;
	}
	
	public GDEDailyRewardFriendsData(string key)
	{
		_key = key;
	}
	
	#endregion
	
	#region Accessors
	
	public int numberOfFriends
	{
		get
		{
			return _numberOfFriends;
		}
		set
		{
			if (_numberOfFriends != value)
			{
				_numberOfFriends = value;
				GDEDataManager.SetInt(_key + "_" + numberOfFriendsKey, _numberOfFriends);
			}
		}
	}
	public int bonusMultiplier
	{
		get
		{
			return _bonusMultiplier;
		}
		set
		{
			if (_bonusMultiplier != value)
			{
				_bonusMultiplier = value;
				GDEDataManager.SetInt(_key + "_" + bonusMultiplierKey, _bonusMultiplier);
			}
		}
	}

	#endregion
	#region Load
	public override void LoadFromDict(string dataKey, Dictionary<string,object> dict)
	{
		_key = dataKey;
		if (dict == null)
		{
			LoadFromSavedData(dataKey);
			return;
		}
		// The dictionary values land in the fields first, so the GetInt calls in LoadFromSavedData
		// receive them as defaults.
		dict.TryGetInt( numberOfFriendsKey, out _numberOfFriends );
		dict.TryGetInt( bonusMultiplierKey, out _bonusMultiplier );
		LoadFromSavedData(dataKey);
	}

	public override void LoadFromSavedData( string dataKey )
	{
		_key = dataKey;
		_numberOfFriends = GDEDataManager.GetInt( _key + "_" + numberOfFriendsKey, _numberOfFriends);
		_bonusMultiplier = GDEDataManager.GetInt( _key + "_" + bonusMultiplierKey, _bonusMultiplier);
	}
	
	#endregion
	#region Reset
	/// <summary>
	/// Refreshes only _numberOfFriends from the post-reset dictionary. Saved data is not reread
	/// here, unlike in ResetAll, which goes through LoadFromDict.
	/// </summary>
	public void Reset_numberOfFriends()
	{
		GDEDataManager.ResetToDefault(_key,numberOfFriendsKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( numberOfFriendsKey, out _numberOfFriends );
	}

	public void Reset_bonusMultiplier()
	{
		GDEDataManager.ResetToDefault(_key,bonusMultiplierKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( bonusMultiplierKey, out _bonusMultiplier );
	}

	/// <summary>
	/// Both keys are reset before a single Get call. LoadFromDict then reloads both fields,
	/// including its saved-data pass, and falls back to saved data alone if the dictionary is null.
	/// </summary>
	public void ResetAll()
	{
		GDEDataManager.ResetToDefault(_key,numberOfFriendsKey);
		GDEDataManager.ResetToDefault(_key,bonusMultiplierKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		LoadFromDict(_key, dict);
	}

	#endregion
}
}
