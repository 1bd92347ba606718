/*
 * Keeps one record of two flags and three strings, backed both by the record's dictionary from
 * GDEDataManager and by separately saved values. LoadFromDict fills the fields from the dictionary
 * and then calls LoadFromSavedData. That method replaces each field with a saved value keyed as
 * record key plus underscore plus field name, passing the current field as the fallback. Setters
 * persist only changed values under that same key. Each reset method resets one or all saved
 * entries before rereading from the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDataEditor
{
    public class GDEFTUEData : IGDEData
    {
        /// <summary>
        /// Setters and resets build their keys from _key, so they address this record only after a
        /// load call has assigned it.
        /// </summary>
        public GDEFTUEData()
        {
            _key = string.Empty;
        }

        public GDEFTUEData(string key)
        {
            _key = key;
        }
    
        // Attributes
        private static string isEnabledKey = "isEnabled";
        /// <summary>
        /// Each field name serves both as the dictionary key and as the suffix of the saved key, so
        /// renaming one stops values saved under the old name from being read.
        /// </summary>
        private static string isSkipableKey = "isSkipable";
        private static string eventTypeKey = "eventType";
        private static string chestRewardKey = "chestReward";
        private static string iconNameKey = "iconName";
    
        
        // Variables
        private bool _isEnabled;
        private bool _isSkipable;
        private string _eventType;
        private string _chestReward;
        private string _iconName;
    
        // Properties
    
        public bool isEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                // Skips the save when the flag is unchanged, so setting true twice writes once.
                if(_isEnabled != value)
                {
                    _isEnabled = value;
                    GDEDataManager.SetBool(_key + "_" + isEnabledKey, _isEnabled);
                }
            }
        }
    
        public bool isSkipable
        {
            get
            {
                return _isSkipable;
            }
            set
            {
                if(_isSkipable != value)
                {
                    _isSkipable = value;
                    GDEDataManager.SetBool(_key + "_" + isSkipableKey, _isSkipable);
                }
            }
        }
    
        public string eventType
        {
            get
            {
                return _eventType;
            }
            set
            {
                // Strings compare by value, so assigning an equal string built elsewhere does not
                // trigger a write.
                if(_eventType != value)
                {
                    _eventType = value;
                    GDEDataManager.SetString(_key + "_" + eventTypeKey, _eventType);
                }
            }
        }
    
        public string chestReward
        {
            get
            {
                return _chestReward;
            }
            set
            {
                if(_chestReward != value)
                {
                    _chestReward = value;
                    GDEDataManager.SetString(_key + "_" + chestRewardKey, _chestReward);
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
                if(_iconName != value)
                {
                    _iconName = value;
                    GDEDataManager.SetString(_key + "_" + iconNameKey, _iconName);
                }
            }
        }
    
    
    
        // Functions
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
			_key = dataKey;
			
			// With a null dictionary there are no defaults to read, so only saved values are read,
			// each falling back to the field's current value.
			if(dict == null)
			{
				LoadFromSavedData(dataKey);
				return;
			}
    
            // Each read uses an out argument, so the call overwrites the field even when the key
            // is absent.
            dict.TryGetBool(isEnabledKey, out _isEnabled);
    
            dict.TryGetBool(isSkipableKey, out _isSkipable);
    
            dict.TryGetString(eventTypeKey, out _eventType);
    
            dict.TryGetString(chestRewardKey, out _chestReward);
    
            dict.TryGetString(iconNameKey, out _iconName);
    
    
			// Order matters: saved values must be read after the dictionary so that they override
			// it.
			LoadFromSavedData(dataKey);
        }
    
        public override void LoadFromSavedData(string dataKey)
        {
			_key = dataKey;
			
			// For record key intro, this reads intro_isEnabled and passes the dictionary value as
			// the default.
			_isEnabled = GDEDataManager.GetBool(_key + "_" + isEnabledKey, _isEnabled);
    
			_isSkipable = GDEDataManager.GetBool(_key + "_" + isSkipableKey, _isSkipable);
    
			_eventType = GDEDataManager.GetString(_key + "_" + eventTypeKey, _eventType);
    
			_chestReward = GDEDataManager.GetString(_key + "_" + chestRewardKey, _chestReward);
    
			_iconName = GDEDataManager.GetString(_key + "_" + iconNameKey, _iconName);
    
        }
    
        
        #region Reset Functions
        public void Reset_isEnabled()
        {
            // Resets the saved entry first, then takes the flag from the freshly fetched
            // dictionary; no saved-data pass runs here.
            GDEDataManager.ResetToDefault(_key, isEnabledKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetBool(isEnabledKey, out _isEnabled);
    
        }
        
        public void Reset_isSkipable()
        {
            GDEDataManager.ResetToDefault(_key, isSkipableKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetBool(isSkipableKey, out _isSkipable);
    
        }
        
        public void Reset_eventType()
        {
            GDEDataManager.ResetToDefault(_key, eventTypeKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetString(eventTypeKey, out _eventType);
    
        }
        
        public void Reset_chestReward()
        {
            GDEDataManager.ResetToDefault(_key, chestRewardKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetString(chestRewardKey, out _chestReward);
    
        }
        
        public void Reset_iconName()
        {
            GDEDataManager.ResetToDefault(_key, iconNameKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetString(iconNameKey, out _iconName);
    
        }
        
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, eventTypeKey);
            GDEDataManager.ResetToDefault(_key, isEnabledKey);
            GDEDataManager.ResetToDefault(_key, chestRewardKey);
            GDEDataManager.ResetToDefault(_key, iconNameKey);
            GDEDataManager.ResetToDefault(_key, isSkipableKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // Rereads all five fields through LoadFromDict, which also reapplies the saved-data
            // pass after the resets.
            LoadFromDict(_key, dict);
        }
        #endregion
    }
}
