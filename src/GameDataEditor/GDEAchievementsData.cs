/*
 * Holds one achievement record: an id, a type, and for each of three tiers a chest reward, two
 * store ids and a list of condition parameters. Values first come from a dictionary of defaults
 * passed to LoadFromDict. Any entries saved through GDEDataManager under keys of the form _key +
 * "_" + field name then override them. The string properties write through to GDEDataManager as
 * soon as a different value is assigned. The three lists are public fields that are stored only
 * when the matching Set_ method is called. The Reset_ methods reset one saved entry and reread
 * that field from the dictionary, and ResetAll does this for every field before reloading.
 */
using System.Collections.Generic;

namespace GameDataEditor
{
/// <summary>
/// _key names this record inside GDEDataManager, and every persisted value is stored under _key, an
/// underscore and one of the key names below. Two instances with the same key therefore read and
/// write the same saved entries.
/// </summary>
public class GDEAchievementsData
	: IGDEData
{
				#region Key Names
	/// <summary>
	/// Each string serves twice: as the lookup key into the defaults dictionary in LoadFromDict and
	/// the Reset_ methods, and as the suffix of the saved-data key. Renaming one means values saved
	/// under the old name are no longer read.
	/// </summary>
	private static string achievementIdKey = "achievementId";
	private static string achievementTypeKey = "achievementType";
	private static string tier1ChestRewardKey = "tier1ChestReward";
	private static string tier1AppStoreIdKey = "tier1AppStoreId";
	private static string tier1GooglePlayIdKey = "tier1GooglePlayId";
	private static string tier2AppStoreIdKey = "tier2AppStoreId";
	private static string tier2GooglePlayIdKey = "tier2GooglePlayId";
	private static string tier2ChestRewardKey = "tier2ChestReward";
	private static string tier3ChestRewardKey = "tier3ChestReward";
	private static string tier3AppStoreIdKey = "tier3AppStoreId";
	private static string tier3GooglePlayIdKey = "tier3GooglePlayId";
	private static string tier1ConditionParamsKey = "tier1ConditionParams";
	private static string tier2ConditionParamsKey = "tier2ConditionParams";
	private static string tier3ConditionParamsKey = "tier3ConditionParams";
				#endregion
				#region Private Vars
	
	private string _achievementId;
	
	
	private string _achievementType;
	
	
	/// <summary>
	/// Assigning or editing this list stores nothing. Call Set_tier1ConditionParams afterwards, or
	/// a saved entry for it replaces the edited list on the next LoadFromSavedData.
	/// </summary>
	public List<string>  tier1ConditionParams;
	
	private string _tier1ChestReward;
	
	
	private string _tier1AppStoreId;
	
	
	private string _tier1GooglePlayId;
	
	
	private string _tier2AppStoreId;
	
	
	private string _tier2GooglePlayId;
	
	
	private string _tier2ChestReward;
	
	
	private string _tier3ChestReward;
	
	
	private string _tier3AppStoreId;
	
	
	private string _tier3GooglePlayId;
	
	
	/// <summary>
	/// Same persistence rule as tier1ConditionParams: this list is saved only through
	/// Set_tier2ConditionParams.
	/// </summary>
	public List<string>  tier2ConditionParams;
	
	
	/// <summary>
	/// Saved only through Set_tier3ConditionParams.
	/// </summary>
	public List<string>  tier3ConditionParams;

#endregion
	
	/// <summary>
	/// The key stays empty until LoadFromDict or LoadFromSavedData assigns the real one.
	/// </summary>
	public GDEAchievementsData()
	{
		_key = string.Empty;
	}

	/// <summary>
	/// Only the key is stored here, and no values are read. Every property and list stays null
	/// until LoadFromDict or LoadFromSavedData runs.
	/// </summary>
	public GDEAchievementsData(string key)
	{
		_key = key;
	}
	

	#region Public Properties
	
	public string achievementId
	{
		get { return _achievementId; }
		set 
		{
			// String inequality compares contents, and null equals null, so assigning an equal
			// value makes no storage call. Example: with _key "A1", setting "x" stores "x" under
			// "A1_achievementId".
			if (_achievementId != value)
			{
				_achievementId = value; 
				GDEDataManager.SetString( _key + "_" + achievementIdKey, _achievementId);
			}
		}		
	}
	
	public string achievementType
	{
		get { return _achievementType; }
		set 
		{
			// Same write-through pattern as achievementId, stored under _key + "_achievementType".
			if (_achievementType != value)
			{
				_achievementType = value; 
				GDEDataManager.SetString( _key + "_" + achievementTypeKey, _achievementType);
			}
		}		
	}
	
	public string tier1ChestReward
	{
		get { return _tier1ChestReward; }
		set 
		{
			if (_tier1ChestReward != value)
			{
				_tier1ChestReward = value; 
				GDEDataManager.SetString( _key + "_" + tier1ChestRewardKey, _tier1ChestReward);
			}
		}		
	}
	
	public string tier1AppStoreId
	{
		get { return _tier1AppStoreId; }
		set 
		{
			if (_tier1AppStoreId != value)
			{
				_tier1AppStoreId = value; 
				GDEDataManager.SetString( _key + "_" + tier1AppStoreIdKey, _tier1AppStoreId);
			}
		}		
	}
	
	public string tier1GooglePlayId
	{
		get { return _tier1GooglePlayId; }
		set 
		{
			if (_tier1GooglePlayId != value)
			{
				_tier1GooglePlayId = value; 
				GDEDataManager.SetString( _key + "_" + tier1GooglePlayIdKey, _tier1GooglePlayId);
			}
		}		
	}
	
	public string tier2AppStoreId
	{
		get { return _tier2AppStoreId; }
		set 
		{
			if (_tier2AppStoreId != value)
			{
				_tier2AppStoreId = value; 
				GDEDataManager.SetString( _key + "_" + tier2AppStoreIdKey, _tier2AppStoreId);
			}
		}		
	}
	
	public string tier2GooglePlayId
	{
		get { return _tier2GooglePlayId; }
		set 
		{
			// Example: with _key "A1", this writes to "A1_tier2GooglePlayId".
			if (_tier2GooglePlayId != value)
			{
				_tier2GooglePlayId = value; 
				GDEDataManager.SetString( _key + "_" + tier2GooglePlayIdKey, _tier2GooglePlayId);
			}
		}		
	}
	
	public string tier2ChestReward
	{
		get { return _tier2ChestReward; }
		set 
		{
			if (_tier2ChestReward != value)
			{
				_tier2ChestReward = value; 
				GDEDataManager.SetString( _key + "_" + tier2ChestRewardKey, _tier2ChestReward);
			}
		}		
	}
	
	public string tier3ChestReward
	{
		get { return _tier3ChestReward; }
		set 
		{
			if (_tier3ChestReward != value)
			{
				_tier3ChestReward = value; 
				GDEDataManager.SetString( _key + "_" + tier3ChestRewardKey, _tier3ChestReward);
			}
		}		
	}
	
	public string tier3AppStoreId
	{
		get { return _tier3AppStoreId; }
		set 
		{
			if (_tier3AppStoreId != value)
			{
				_tier3AppStoreId = value; 
				GDEDataManager.SetString( _key + "_" + tier3AppStoreIdKey, _tier3AppStoreId);
			}
		}		
	}
	
	public string tier3GooglePlayId
	{
		get { return _tier3GooglePlayId; }
		set 
		{
			if (_tier3GooglePlayId != value)
			{
				// The field is updated before the write, so the stored value and the in-memory
				// value match after the setter returns.
				_tier3GooglePlayId = value; 
				GDEDataManager.SetString( _key + "_" + tier3GooglePlayIdKey, _tier3GooglePlayId);
			}
		}		
	}
			#endregion

	#region List Setters
	/// <summary>
	/// Pushes the whole current list to storage. It must be called after any change to
	/// tier1ConditionParams, because the public field has no setter to notice edits.
	/// </summary>
	public void Set_tier1ConditionParams()
	{
		GDEDataManager.SetStringList( _key + "_" + tier1ConditionParamsKey, tier1ConditionParams);
	}
	
	public void Set_tier2ConditionParams()
	{
		// Same as Set_tier1ConditionParams, for the tier 2 list.
		GDEDataManager.SetStringList( _key + "_" + tier2ConditionParamsKey, tier2ConditionParams);
	}
	
	public void Set_tier3ConditionParams()
	{
		GDEDataManager.SetStringList( _key + "_" + tier3ConditionParamsKey, tier3ConditionParams);
	}
	
	#endregion

	#region Save/Load
	public override void LoadFromDict(string dataKey, Dictionary<string,object> dict)
	{
		// The key is assigned before the null check, so the record carries dataKey whichever path
		// is taken.
		_key = dataKey;		
		
		// if we don't have a dictionary buildf rom the xml, nothing else to do
		if (dict == null)
		{
			// Without a dictionary, the fields keep whatever they already held (null on a fresh
			// instance) as fallbacks for saved entries that are missing.
			LoadFromSavedData(dataKey);
			return;
		}
		// An out argument always assigns its field, so each value held before is replaced here by
		// whatever the dictionary lookup yields.
		dict.TryGetString( achievementIdKey, out this._achievementId );
		
		dict.TryGetString( achievementTypeKey, out this._achievementType );
		
		dict.TryGetString( tier1ChestRewardKey, out this._tier1ChestReward );
		
		dict.TryGetString( tier1AppStoreIdKey, out this._tier1AppStoreId );
		
		dict.TryGetString( tier1GooglePlayIdKey, out this._tier1GooglePlayId );
		
		dict.TryGetString( tier2AppStoreIdKey, out this._tier2AppStoreId );
		
		dict.TryGetString( tier2GooglePlayIdKey, out this._tier2GooglePlayId );
		
		dict.TryGetString( tier2ChestRewardKey, out this._tier2ChestReward );
		
		dict.TryGetString( tier3ChestRewardKey, out this._tier3ChestReward );
		
		dict.TryGetString( tier3AppStoreIdKey, out this._tier3AppStoreId );
		
		dict.TryGetString( tier3GooglePlayIdKey, out this._tier3GooglePlayId );
		
		// The lists are read with the list variant so each field receives a string list rather
		// than a single string.
		dict.TryGetStringList( tier1ConditionParamsKey, out  this.tier1ConditionParams );
		
		dict.TryGetStringList( tier2ConditionParamsKey, out  this.tier2ConditionParams );
		
		dict.TryGetStringList( tier3ConditionParamsKey, out  this.tier3ConditionParams );
		
		// Now that we're loaded, check if we have local overrides
		LoadFromSavedData(dataKey);
	}

	public override void LoadFromSavedData(string dataKey)
	{
		_key = dataKey;		
		
		// Each read passes the current field as its fallback, so a field with no saved entry keeps
		// the dictionary value. This is why LoadFromDict fills the fields first and calls this
		// method last. Example: the dictionary gives tier1ChestReward "small"; a saved
		// "A1_tier1ChestReward" of "big" wins, and with none saved the value stays "small".
		this._achievementId = GDEDataManager.GetString( _key + "_" + achievementIdKey, _achievementId );
		this._achievementType = GDEDataManager.GetString( _key + "_" + achievementTypeKey, _achievementType );
		this._tier1ChestReward = GDEDataManager.GetString( _key + "_" + tier1ChestRewardKey, _tier1ChestReward );
		this._tier1AppStoreId = GDEDataManager.GetString( _key + "_" + tier1AppStoreIdKey, _tier1AppStoreId );
		this._tier1GooglePlayId = GDEDataManager.GetString( _key + "_" + tier1GooglePlayIdKey, _tier1GooglePlayId );
		this._tier2AppStoreId = GDEDataManager.GetString( _key + "_" + tier2AppStoreIdKey, _tier2AppStoreId );
		this._tier2GooglePlayId = GDEDataManager.GetString( _key + "_" + tier2GooglePlayIdKey, _tier2GooglePlayId );
		this._tier2ChestReward = GDEDataManager.GetString( _key + "_" + tier2ChestRewardKey, _tier2ChestReward );
		this._tier3ChestReward = GDEDataManager.GetString( _key + "_" + tier3ChestRewardKey, _tier3ChestReward );
		this._tier3AppStoreId = GDEDataManager.GetString( _key + "_" + tier3AppStoreIdKey, _tier3AppStoreId );
		this._tier3GooglePlayId = GDEDataManager.GetString( _key + "_" + tier3GooglePlayIdKey, _tier3GooglePlayId );
		// The lists follow the same fallback rule: a saved list takes the place of the dictionary
		// list, and without one the list loaded from the dictionary stays.
		this.tier1ConditionParams = GDEDataManager.GetStringList( _key + "_" + tier1ConditionParamsKey, tier1ConditionParams );
		this.tier2ConditionParams = GDEDataManager.GetStringList( _key + "_" + tier2ConditionParamsKey, tier2ConditionParams );
		this.tier3ConditionParams = GDEDataManager.GetStringList( _key + "_" + tier3ConditionParamsKey, tier3ConditionParams );
	}

	public void Reset_achievementId()
	{
		// The saved entry for this one field is reset first, and then the field is reread from the
		// dictionary GDEDataManager returns for _key. Saved entries of the other fields are not
		// touched.
		GDEDataManager.ResetToDefault( _key, achievementIdKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		// Unlike LoadFromDict, this rereads only the dictionary and does not apply saved data
		// afterwards.
		_dict.TryGetString( achievementIdKey, out this._achievementId );
	}
	
	public void Reset_achievementType()
	{
		// Same reset-then-reread order as Reset_achievementId, for achievementType.
		GDEDataManager.ResetToDefault( _key, achievementTypeKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetString( achievementTypeKey, out this._achievementType );
	}
	
	public void Reset_tier1ChestReward()
	{
		GDEDataManager.ResetToDefault( _key, tier1ChestRewardKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetString( tier1ChestRewardKey, out this._tier1ChestReward );
	}
	
	public void Reset_tier1AppStoreId()
	{
		GDEDataManager.ResetToDefault( _key, tier1AppStoreIdKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetString( tier1AppStoreIdKey, out this._tier1AppStoreId );
	}
	
	public void Reset_tier1GooglePlayId()
	{
		GDEDataManager.ResetToDefault( _key, tier1GooglePlayIdKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetString( tier1GooglePlayIdKey, out this._tier1GooglePlayId );
	}
	
	public void Reset_tier2AppStoreId()
	{
		GDEDataManager.ResetToDefault( _key, tier2AppStoreIdKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetString( tier2AppStoreIdKey, out this._tier2AppStoreId );
	}
	
	public void Reset_tier2GooglePlayId()
	{
		GDEDataManager.ResetToDefault( _key, tier2GooglePlayIdKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetString( tier2GooglePlayIdKey, out this._tier2GooglePlayId );
	}
	
	public void Reset_tier2ChestReward()
	{
		GDEDataManager.ResetToDefault( _key, tier2ChestRewardKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetString( tier2ChestRewardKey, out this._tier2ChestReward );
	}
	
	public void Reset_tier3ChestReward()
	{
		GDEDataManager.ResetToDefault( _key, tier3ChestRewardKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetString( tier3ChestRewardKey, out this._tier3ChestReward );
	}
	
	public void Reset_tier3AppStoreId()
	{
		GDEDataManager.ResetToDefault( _key, tier3AppStoreIdKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetString( tier3AppStoreIdKey, out this._tier3AppStoreId );
	}
	
	public void Reset_tier3GooglePlayId()
	{
		GDEDataManager.ResetToDefault( _key, tier3GooglePlayIdKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetString( tier3GooglePlayIdKey, out this._tier3GooglePlayId );
	}
	
	/// <summary>
	/// List counterpart of the string resets: the field takes whatever list the dictionary holds
	/// under tier1ConditionParamsKey.
	/// </summary>
	public void Reset_tier1ConditionParams()
	{
		GDEDataManager.ResetToDefault( _key, tier1ConditionParamsKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetStringList( tier1ConditionParamsKey, out  this.tier1ConditionParams );
	}
	
	public void Reset_tier2ConditionParams()
	{
		GDEDataManager.ResetToDefault( _key, tier2ConditionParamsKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetStringList( tier2ConditionParamsKey, out  this.tier2ConditionParams );
	}
	
	public void Reset_tier3ConditionParams()
	{
		// Same sequence as Reset_tier1ConditionParams, for the tier 3 list.
		GDEDataManager.ResetToDefault( _key, tier3ConditionParamsKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		_dict.TryGetStringList( tier3ConditionParamsKey, out  this.tier3ConditionParams );
	}
	
	public void ResetAll()
	{
		// All fourteen stored fields are reset before anything is reloaded. This ordering lets the
		// reload below see the reset state of every field at once, rather than one field at a
		// time.
		GDEDataManager.ResetToDefault( _key, achievementIdKey );
		GDEDataManager.ResetToDefault( _key, achievementTypeKey );
		GDEDataManager.ResetToDefault( _key, tier1ConditionParamsKey );
		GDEDataManager.ResetToDefault( _key, tier1ChestRewardKey );
		GDEDataManager.ResetToDefault( _key, tier1AppStoreIdKey );
		GDEDataManager.ResetToDefault( _key, tier1GooglePlayIdKey );
		GDEDataManager.ResetToDefault( _key, tier2ConditionParamsKey );
		GDEDataManager.ResetToDefault( _key, tier2AppStoreIdKey );
		GDEDataManager.ResetToDefault( _key, tier2GooglePlayIdKey );
		GDEDataManager.ResetToDefault( _key, tier2ChestRewardKey );
		GDEDataManager.ResetToDefault( _key, tier3ConditionParamsKey );
		GDEDataManager.ResetToDefault( _key, tier3ChestRewardKey );
		GDEDataManager.ResetToDefault( _key, tier3AppStoreIdKey );
		GDEDataManager.ResetToDefault( _key, tier3GooglePlayIdKey );
		Dictionary<string, object> _dict;
		GDEDataManager.Get( _key, out _dict );
		// Passing _key keeps the record's key. LoadFromDict refills every field from the
		// dictionary and then applies saved data; if Get yields a null dictionary, it only runs
		// LoadFromSavedData over the current fields.
		LoadFromDict(_key, _dict);
	}
#endregion

}
}
