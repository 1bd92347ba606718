/*
 * Holds two string fields, skin name and package name, for the record named by _key, and writes
 * each change through to GDEDataManager. Stored entries are keyed as the record key, an
 * underscore, then the field key. Loading takes values from a dictionary first, then lets any
 * saved strings override them. The reset methods call ResetToDefault and then reread fields from
 * the data that GDEDataManager.Get returns.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
	public class GDEUserChestWorkersData : IGDEData
	{
		private static string skinNameKey = "skinName";
		private static string packageNameKey = "packageName";

		public GDEUserChestWorkersData()
		{
			_key = string.Empty;
		}

		public GDEUserChestWorkersData(string key)
		{
			_key = key;
		}

		private string _skinName;
	
		public string skinName
		{
			get
			{
				return _skinName;
			}
			set
			{	
				// Assigning an equal value stores nothing; for key "w1", a new skinName is stored
				// under "w1_skinName".
				if(_skinName != value)
				{
					_skinName = value;
					GDEDataManager.SetString(_key + "_" + skinNameKey, _skinName);
				}
			}
		}
	
		private string _packageName;
	
		public string packageName
		{
			get
			{
				return _packageName;
			}
			set
			{	
				if(_packageName != value)
				{
					_packageName = value;
					GDEDataManager.SetString(_key + "_" + packageNameKey, _packageName);
				}
			}
		}
		
		public override void LoadFromDict(string dataKey, Dictionary<string,object> dict)
		{
			_key = dataKey;
		
			if(dict == null)
			{
				LoadFromSavedData(dataKey);
			}
			else
			{
				dict.TryGetString(skinNameKey, out _skinName);
				dict.TryGetString(packageNameKey, out _packageName);
				// Runs after the dictionary reads, so saved strings win; GetString receives the
				// dictionary value as its fallback.
				LoadFromSavedData(dataKey);
			}
		}
		
		public override void LoadFromSavedData(string dataKey)
		{
			_key = dataKey;
			_skinName = GDEDataManager.GetString(_key + "_" + skinNameKey, _skinName);
			_packageName = GDEDataManager.GetString(_key + "_" + packageNameKey, _packageName);
		}
		
		public void Reset_skinName()
		{
			GDEDataManager.ResetToDefault(_key, skinNameKey);
			Dictionary<string,object> data; GDEDataManager.Get(_key, out data);
			// Rereads only this field from the record data fetched after the reset.
			data.TryGetString(skinNameKey, out _skinName);
			
		}
		
		public void Reset_packageName()
		{
			GDEDataManager.ResetToDefault(_key, packageNameKey);
			Dictionary<string,object> data; GDEDataManager.Get(_key, out data);
			data.TryGetString(packageNameKey, out _packageName);
			
		}
		
		public void ResetAll()
		{
			GDEDataManager.ResetToDefault(_key, skinNameKey);
			GDEDataManager.ResetToDefault(_key, packageNameKey);
			
			Dictionary<string,object> data; GDEDataManager.Get(_key, out data);
			// LoadFromDict also reapplies saved values, and with null data it uses saved values
			// alone.
			LoadFromDict(_key, data);
			
		}
	}
}
