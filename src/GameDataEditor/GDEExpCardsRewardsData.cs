/*
 * Keeps one record with an integer xpForPlayer and a string rarity in two layers managed by
 * GDEDataManager. LoadFromDict copies values from the record's dictionary and then calls
 * LoadFromSavedData, which overlays saved values stored under the record key, an underscore and
 * the field name. Property setters write changed values back under that same key. The reset
 * methods reset saved entries and reread values from the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDataEditor
{
    public class GDEExpCardsRewardsData : IGDEData
    {
        public GDEExpCardsRewardsData()
        {
            _key = string.Empty;
        }

        public GDEExpCardsRewardsData(string key)
        {
            _key = key;
        }
    
        // Attributes
        private static string xpForPlayerKey = "xpForPlayer";
        private static string rarityKey = "rarity";
    
        
        // Variables
        private int _xpForPlayer;
        private string _rarity;
    
        // Properties
    
        public int xpForPlayer
        {
            get
            {
                return _xpForPlayer;
            }
            set
            {
                // Writes only when the value changes, so assigning the current value again stores
                // nothing. With record key reward1, the saved key is reward1_xpForPlayer.
                if(_xpForPlayer != value)
                {
                    _xpForPlayer = value;
                    GDEDataManager.SetInt(_key + "_" + xpForPlayerKey, _xpForPlayer);
                }
            }
        }
    
        public string rarity
        {
            get
            {
                return _rarity;
            }
            set
            {
                if(_rarity != value)
                {
                    _rarity = value;
                    GDEDataManager.SetString(_key + "_" + rarityKey, _rarity);
                }
            }
        }
    
    
    
        // Functions
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
			_key = dataKey;
			
			// With no dictionary, the fields keep their current values as fallbacks and only saved
			// data is read.
			if(dict == null)
			{
				LoadFromSavedData(dataKey);
				return;
			}
    
            dict.TryGetInt(xpForPlayerKey, out _xpForPlayer);
    
            dict.TryGetString(rarityKey, out _rarity);
    
    
			// Runs after the dictionary reads so that saved values, where present, replace the
			// dictionary ones.
			LoadFromSavedData(dataKey);
        }
    
        public override void LoadFromSavedData(string dataKey)
        {
			_key = dataKey;
			
			_xpForPlayer = GDEDataManager.GetInt(_key + "_" + xpForPlayerKey, _xpForPlayer);
    
			_rarity = GDEDataManager.GetString(_key + "_" + rarityKey, _rarity);
    
        }
    
        
        #region Reset Functions
        public void Reset_xpForPlayer()
        {
            // Resets the saved entry, then reads the field straight from the dictionary without
            // the saved-data pass.
            GDEDataManager.ResetToDefault(_key, xpForPlayerKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetInt(xpForPlayerKey, out _xpForPlayer);
    
        }
        
        public void Reset_rarity()
        {
            GDEDataManager.ResetToDefault(_key, rarityKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetString(rarityKey, out _rarity);
    
        }
        
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, rarityKey);
            GDEDataManager.ResetToDefault(_key, xpForPlayerKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // Reloads both fields through the normal dictionary-then-saved path after their
            // entries have been reset.
            LoadFromDict(_key, dict);
        }
        #endregion
    }
}
