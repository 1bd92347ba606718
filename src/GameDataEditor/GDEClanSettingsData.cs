/*
 * Holds one record's seven int clan limits and time spans in private fields and mirrors them to
 * GDEDataManager storage. Each field is stored under the composite key _key + "_" + field name.
 * Setters write to storage only when the value changes. LoadFromDict fills the fields from a
 * dictionary and then runs LoadFromSavedData, which passes those values as defaults to
 * GDEDataManager.GetInt. The Reset methods call GDEDataManager.ResetToDefault and then reread
 * values from the dictionary that GDEDataManager.Get returns. _key must be set by a constructor or
 * a load call before setters or resets are used, since every storage key is built from it.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDataEditor;
namespace GameDataEditor
{
public class GDEClanSettingsData : IGDEData
{
	
	#region Keys
	/// <summary>
	/// These names are used both as lookups in the dictionaries read by LoadFromDict and the Reset
	/// methods and as the suffix of every saved key, so renaming one changes which stored value is
	/// found.
	/// </summary>
	static string maxClanSizeKey = "maxClanSize";
	static string maxClanUserInvitesKey = "maxClanUserInvites";
	static string maxClanRequestsKey = "maxClanRequests";
	static string clanUserInvitesSpanSecondsKey = "clanUserInvitesSpanSeconds";
	static string clanRequestsSpanSecondsKey = "clanRequestsSpanSeconds";
	static string elderRemoveTimeSecondsKey = "elderRemoveTimeSeconds";
	static string requestCacheValidationTimeSecondsKey = "requestCacheValidationTimeSeconds";
	
	#endregion
	
	#region Vars
	
	/// <summary>
	/// Cached values. The getters return these without touching storage, and only the setters, load
	/// methods and Reset methods change them.
	/// </summary>
	private int _maxClanSize;
	private int _maxClanUserInvites;
	private int _maxClanRequests;
	private int _clanUserInvitesSpanSeconds;
	private int _clanRequestsSpanSeconds;
	private int _elderRemoveTimeSeconds;
	private int _requestCacheValidationTimeSeconds;
	
	#endregion
	
	#region Constructors
	
	/// <summary>
	/// Leaves _key empty, so a setter called before any load writes under keys such as
	/// "_maxClanSize". After LoadFromDict("clan", d), the same setter writes "clan_maxClanSize"
	/// instead.
	/// </summary>
	public GDEClanSettingsData()
	{
		_key = string.Empty;
	}
	
	public GDEClanSettingsData(string key)
	{
		_key = key;
	}
	
	#endregion
	
	#region Accessors
	
	public int maxClanSize
	{
		get
		{
			return _maxClanSize;
		}
		set
		{
			// Skips SetInt when the value is unchanged, so assigning the current value causes no
			// storage write.
			if (_maxClanSize != value)
			{
				_maxClanSize = value;
				GDEDataManager.SetInt(_key + "_" + maxClanSizeKey, _maxClanSize);
			}
		}
	}
	public int maxClanUserInvites
	{
		get
		{
			return _maxClanUserInvites;
		}
		set
		{
			if (_maxClanUserInvites != value)
			{
				_maxClanUserInvites = value;
				GDEDataManager.SetInt(_key + "_" + maxClanUserInvitesKey, _maxClanUserInvites);
			}
		}
	}
	public int maxClanRequests
	{
		get
		{
			return _maxClanRequests;
		}
		set
		{
			if (_maxClanRequests != value)
			{
				_maxClanRequests = value;
				GDEDataManager.SetInt(_key + "_" + maxClanRequestsKey, _maxClanRequests);
			}
		}
	}
	public int clanUserInvitesSpanSeconds
	{
		get
		{
			return _clanUserInvitesSpanSeconds;
		}
		set
		{
			if (_clanUserInvitesSpanSeconds != value)
			{
				_clanUserInvitesSpanSeconds = value;
				GDEDataManager.SetInt(_key + "_" + clanUserInvitesSpanSecondsKey, _clanUserInvitesSpanSeconds);
			}
		}
	}
	public int clanRequestsSpanSeconds
	{
		get
		{
			return _clanRequestsSpanSeconds;
		}
		set
		{
			if (_clanRequestsSpanSeconds != value)
			{
				_clanRequestsSpanSeconds = value;
				GDEDataManager.SetInt(_key + "_" + clanRequestsSpanSecondsKey, _clanRequestsSpanSeconds);
			}
		}
	}
	public int elderRemoveTimeSeconds
	{
		get
		{
			return _elderRemoveTimeSeconds;
		}
		set
		{
			if (_elderRemoveTimeSeconds != value)
			{
				_elderRemoveTimeSeconds = value;
				GDEDataManager.SetInt(_key + "_" + elderRemoveTimeSecondsKey, _elderRemoveTimeSeconds);
			}
		}
	}
	public int requestCacheValidationTimeSeconds
	{
		get
		{
			return _requestCacheValidationTimeSeconds;
		}
		set
		{
			if (_requestCacheValidationTimeSeconds != value)
			{
				_requestCacheValidationTimeSeconds = value;
				GDEDataManager.SetInt(_key + "_" + requestCacheValidationTimeSecondsKey, _requestCacheValidationTimeSeconds);
			}
		}
	}

	#endregion
	#region Load
	/// <summary>
	/// Sets _key first because LoadFromSavedData and any later setter or reset build their keys
	/// from it. A null dict skips the dictionary step, so only the saved-data lookups run, with the
	/// current field values as their defaults.
	/// </summary>
	public override void LoadFromDict(string dataKey, Dictionary<string,object> dict)
	{
		_key = dataKey;
		if (dict == null)
		{
			LoadFromSavedData(dataKey);
			return;
		}
		// Each field is passed as out, so this call assigns it whether or not the key is present,
		// and the earlier cached value does not survive this step.
		dict.TryGetInt( maxClanSizeKey, out _maxClanSize );
		dict.TryGetInt( maxClanUserInvitesKey, out _maxClanUserInvites );
		dict.TryGetInt( maxClanRequestsKey, out _maxClanRequests );
		dict.TryGetInt( clanUserInvitesSpanSecondsKey, out _clanUserInvitesSpanSeconds );
		dict.TryGetInt( clanRequestsSpanSecondsKey, out _clanRequestsSpanSeconds );
		dict.TryGetInt( elderRemoveTimeSecondsKey, out _elderRemoveTimeSeconds );
		dict.TryGetInt( requestCacheValidationTimeSecondsKey, out _requestCacheValidationTimeSeconds );
		// Runs after the dictionary reads so that each dictionary value becomes the default
		// argument of the matching GetInt call. For example, a dict value of 30 for maxClanSize is
		// what GetInt receives for "clan_maxClanSize".
		LoadFromSavedData(dataKey);
	}

	/// <summary>
	/// Each GetInt call takes the current field as its default, so callers can fill the fields
	/// first, as LoadFromDict does, and then have saved values looked up on top of them.
	/// </summary>
	public override void LoadFromSavedData( string dataKey )
	{
		_key = dataKey;
		_maxClanSize = GDEDataManager.GetInt( _key + "_" + maxClanSizeKey, _maxClanSize);
		_maxClanUserInvites = GDEDataManager.GetInt( _key + "_" + maxClanUserInvitesKey, _maxClanUserInvites);
		_maxClanRequests = GDEDataManager.GetInt( _key + "_" + maxClanRequestsKey, _maxClanRequests);
		_clanUserInvitesSpanSeconds = GDEDataManager.GetInt( _key + "_" + clanUserInvitesSpanSecondsKey, _clanUserInvitesSpanSeconds);
		_clanRequestsSpanSeconds = GDEDataManager.GetInt( _key + "_" + clanRequestsSpanSecondsKey, _clanRequestsSpanSeconds);
		_elderRemoveTimeSeconds = GDEDataManager.GetInt( _key + "_" + elderRemoveTimeSecondsKey, _elderRemoveTimeSeconds);
		_requestCacheValidationTimeSeconds = GDEDataManager.GetInt( _key + "_" + requestCacheValidationTimeSecondsKey, _requestCacheValidationTimeSeconds);
	}
	
	#endregion
	#region Reset
	/// <summary>
	/// Rereads only this one field from the dictionary returned after ResetToDefault. Unlike
	/// LoadFromDict, no saved-data pass follows, and the other six fields keep their cached values.
	/// </summary>
	public void Reset_maxClanSize()
	{
		GDEDataManager.ResetToDefault(_key,maxClanSizeKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( maxClanSizeKey, out _maxClanSize );
	}

	public void Reset_maxClanUserInvites()
	{
		GDEDataManager.ResetToDefault(_key,maxClanUserInvitesKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( maxClanUserInvitesKey, out _maxClanUserInvites );
	}

	public void Reset_maxClanRequests()
	{
		GDEDataManager.ResetToDefault(_key,maxClanRequestsKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( maxClanRequestsKey, out _maxClanRequests );
	}

	public void Reset_clanUserInvitesSpanSeconds()
	{
		GDEDataManager.ResetToDefault(_key,clanUserInvitesSpanSecondsKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( clanUserInvitesSpanSecondsKey, out _clanUserInvitesSpanSeconds );
	}

	public void Reset_clanRequestsSpanSeconds()
	{
		GDEDataManager.ResetToDefault(_key,clanRequestsSpanSecondsKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( clanRequestsSpanSecondsKey, out _clanRequestsSpanSeconds );
	}

	public void Reset_elderRemoveTimeSeconds()
	{
		GDEDataManager.ResetToDefault(_key,elderRemoveTimeSecondsKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( elderRemoveTimeSecondsKey, out _elderRemoveTimeSeconds );
	}

	public void Reset_requestCacheValidationTimeSeconds()
	{
		GDEDataManager.ResetToDefault(_key,requestCacheValidationTimeSecondsKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		dict.TryGetInt( requestCacheValidationTimeSecondsKey, out _requestCacheValidationTimeSeconds );
	}

	/// <summary>
	/// Resets all seven keys before making a single Get call, then reloads through LoadFromDict, so
	/// every field is refreshed and the saved-data pass runs too. If Get yields a null dictionary,
	/// LoadFromDict falls back to saved data alone.
	/// </summary>
	public void ResetAll()
	{
		GDEDataManager.ResetToDefault(_key,maxClanSizeKey);
		GDEDataManager.ResetToDefault(_key,maxClanUserInvitesKey);
		GDEDataManager.ResetToDefault(_key,maxClanRequestsKey);
		GDEDataManager.ResetToDefault(_key,clanUserInvitesSpanSecondsKey);
		GDEDataManager.ResetToDefault(_key,clanRequestsSpanSecondsKey);
		GDEDataManager.ResetToDefault(_key,elderRemoveTimeSecondsKey);
		GDEDataManager.ResetToDefault(_key,requestCacheValidationTimeSecondsKey);
		Dictionary<string,object> dict;
		GDEDataManager.Get(_key, out dict);
		LoadFromDict(_key, dict);
	}

	#endregion
}
}
