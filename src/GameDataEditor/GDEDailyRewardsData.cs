/*
 * Holds one keyed reward record made of two ints, two floats and four strings, cached in private
 * fields. Each field is mirrored to GDEDataManager storage through the typed SetInt, SetFloat and
 * SetString calls under _key + "_" + field name. LoadFromDict reads every field with the matching
 * typed TryGet call, then LoadFromSavedData passes those values as defaults to the typed Get
 * calls. Per-field Reset methods restore one default and reread that field from
 * GDEDataManager.Get. ResetAll resets all eight keys and reloads through LoadFromDict.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDataEditor;
namespace GameDataEditor
{
public class GDEDailyRewardsData : IGDEData
{
	
	#region Keys
	/// <summary>
	/// Each name serves as a dictionary lookup and as a saved-key suffix. The field's type decides
	/// which typed TryGet, Get and Set call uses it, so changing a field's type means changing all
	/// of those calls together.
	/// </summary>
	static string dayNumberKey = "dayNumber";
	static string rewardAmountKey = "rewardAmount";
	static string dropChanceKey = "dropChance";
	static string dropPercentKey = "dropPercent";
	static string rewardNameKey = "rewardName";
	static string chestIdKey = "chestId";
	static string iconNameKey = "iconName";
	static string rewardCategoryKey = "rewardCategory";
	
	#endregion
	
	#region Vars
	
	private int _dayNumber;
	private int _rewardAmount;
	private float _dropChance;
	private float _dropPercent;
	private string _rewardName;
	private string _chestId;
	private string _iconName;
	private string _rewardCategory;
	
	#endregion
	
	#region Constructors
	
	/// <summary>
	/// Starts with an empty _key, so until a load call sets it, setters write keys such as
	/// "_dayNumber".
	/// </summary>
	public GDEDailyRewardsData()
	{
		_key = string.Empty;
	}
	
	public GDEDailyRewardsData(string key)
	{
		_key = key;
	}
	
	#endregion
	
	#region Accessors
	
	public int dayNumber
	{
		get
		{
			return _dayNumber;
		}
		set
		{
			if (_dayNumber != value)
			{
				_dayNumber = value;
				GDEDataManager.SetInt(_key + "_" + dayNumberKey, _dayNumber);
			}
		}
	}
	public int rewardAmount
	{
		get
		{
			return _rewardAmount;
		}
		set
		{
			if (_rewardAmount != value)
			{
				_rewardAmount = value;
				GDEDataManager.SetInt(_key + "_" + rewardAmountKey, _rewardAmount);
			}
		}
	}
	public float dropChance
	{
		get
		{
			return _dropChance;
		}
		set
		{
			// Floats are compared with !=. Because NaN never equals itself, assigning NaN calls
			// SetFloat on every set.
			if (_dropChance != value)
			{
				_dropChance = value;
				GDEDataManager.SetFloat(_key + "_" + dropChanceKey, _dropChance);
			}
		}
	}
	public float dropPercent
	{
		get
		{
			return _dropPercent;
		}
		set
		{
			if (_dropPercent != value)
			{
				_dropPercent = value;
				GDEDataManager.SetFloat(_key + "_" + dropPercentKey, _dropPercent);
			}
		}
	}
	public string rewardName
	{
		get
		{
			return _rewardName;
		}
		set
		{
			// String != compares contents, so assigning an equal string skips the write. Null and
			// the empty string count as different values, so switching between them triggers
			// SetString.
			if (_rewardName != value)
			{
				_rewardName = value;
				GDEDataManager.SetString(_key + "_" + rewardNameKey, _rewardName);
			}
		}
	}
	public string chestId
	{
		get
		{
			return _chestId;
		}
		set
		{
			if (_chestId != value)
			{
				_chestId = value;
				GDEDataManager.SetString(_key + "_" + chestIdKey, _chestId);
			}
		}
	}
	public string iconName
	{
		get
		{
			return _iconName;
		}
		set
		{
			if (_iconName != value)
			{
				_iconName = value;
				GDEDataManager.SetString(_key + "_" + iconNameKey, _iconName);
			}
		}
	}
	public string rewardCategory
	{
		get
		{
			return _rewardCategory;
		}
		set
		{
			if (_rewardCategory != value)
			{
				_rewardCategory = value;
				GDEDataManager.SetString(_key + "_" + rewardCategoryKey, _rewardCategory);
			}
		}
	}

	#endregion
	#region Load
	/// <summary>
	/// A null dict skips the dictionary step and loads saved data only, with the current field
	/// values serving as defaults.
	/// </summary>
	public override void LoadFromDict(string dataKey, Dictionary<string,object> dict)
	{
		_key = dataKey;
		if (dict == null)
		{
			LoadFromSavedData(dataKey);
			return;
		}
		dict.TryGetInt( dayNumberKey, out _dayNumber );
		dict.TryGetInt( rewardAmountKey, out _rewardAmount );
		// The float and string fields use TryGetFloat and TryGetString. Each out field is assigned
		// by its call whether or not the key is present.
		dict.TryGetFloat( dropChanceKey, out _dropChance );
		dict.TryGetFloat( dropPercentKey, out _dropPercent );
		dict.TryGetString( rewardNameKey, out _rewardName );
		dict.TryGetString( chestIdKey, out _chestId );
		dict.TryGetString( iconNameKey, out _iconName );
		dict.TryGetString( rewardCategoryKey, out _rewardCategory );
		// Runs after all eight dictionary reads so that each typed Get call in LoadFromSavedData
		// receives the dictionary value as its default.
		LoadFromSavedData(dataKey);
	}

	public override void LoadFromSavedData( string dataKey )
	{
		_key = dataKey;
		_dayNumber = GDEDataManager.GetInt( _key + "_" + dayNumberKey, _dayNumber);
		_rewardAmount = GDEDataManager.GetInt( _key + "_" + rewardAmountKey, _rewardAmount);
		_dropChance = GDEDataManager.GetFloat( _key + "_" + dropChanceKey, _dropChance);
		_dropPercent = GDEDataManager.GetFloat( _key + "_" + dropPercentKey, _dropPercent);
		_rewardName = GDEDataManager.GetString( _key + "_" + rewardNameKey, _rewardName);
		_chestId = GDEDataManager.GetString( _key + "_" + chestIdKey, _chestId);
		_iconName = GDEDataManager.GetString( _key + "_" + iconNameKey, _iconName);
		_rewardCategory = GDEDataManager.GetString( _key + "_" + rewardCategoryKey, _rewardCategory);
	}
	
	#endregion
	#region Reset
	/// <summary>
	/// Rereads only _dayNumber from the dictionary returned after ResetToDefault. No saved-data
	/// pass follows, so this differs from how ResetAll reloads.
	/// </summary>
	public void Reset_dayNumber()
	{
		GDEDataManager.ResetToDefault(_key,dayNumberKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( dayNumberKey, out _dayNumber );
	}

	public void Reset_rewardAmount()
	{
		GDEDataManager.ResetToDefault(_key,rewardAmountKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( rewardAmountKey, out _rewardAmount );
	}

	public void Reset_dropChance()
	{
		GDEDataManager.ResetToDefault(_key,dropChanceKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetFloat( dropChanceKey, out _dropChance );
	}

	public void Reset_dropPercent()
	{
		GDEDataManager.ResetToDefault(_key,dropPercentKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetFloat( dropPercentKey, out _dropPercent );
	}

	public void Reset_rewardName()
	{
		GDEDataManager.ResetToDefault(_key,rewardNameKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetString( rewardNameKey, out _rewardName );
	}

	public void Reset_chestId()
	{
		GDEDataManager.ResetToDefault(_key,chestIdKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetString( chestIdKey, out _chestId );
	}

	public void Reset_iconName()
	{
		GDEDataManager.ResetToDefault(_key,iconNameKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetString( iconNameKey, out _iconName );
	}

	public void Reset_rewardCategory()
	{
		GDEDataManager.ResetToDefault(_key,rewardCategoryKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetString( rewardCategoryKey, out _rewardCategory );
	}

	/// <summary>
	/// All eight keys are reset, in an order unlike the field order, before a single Get call.
	/// Because the reload happens only after every reset, LoadFromDict then refreshes all fields
	/// together, including its saved-data pass.
	/// </summary>
	public void ResetAll()
	{
		GDEDataManager.ResetToDefault(_key,rewardNameKey);
		GDEDataManager.ResetToDefault(_key,dayNumberKey);
		GDEDataManager.ResetToDefault(_key,dropChanceKey);
		GDEDataManager.ResetToDefault(_key,dropPercentKey);
		GDEDataManager.ResetToDefault(_key,chestIdKey);
		GDEDataManager.ResetToDefault(_key,iconNameKey);
		GDEDataManager.ResetToDefault(_key,rewardAmountKey);
		GDEDataManager.ResetToDefault(_key,rewardCategoryKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		LoadFromDict(_key, dict);
	}

	#endregion
}
}
