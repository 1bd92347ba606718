/*
 * Keeps one record of three string lists exposed as public fields. They are loaded from the
 * record's dictionary and then overridden by lists saved through GDEDataManager. Because the
 * fields are plain lists, changing them saves nothing; the matching Set_ method must be called to
 * store the current list under the record key, an underscore and the field name. The reset methods
 * reset saved entries and reread lists from the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDataEditor
{
    public class GDEFractionInfoData : IGDEData
    {
        public GDEFractionInfoData()
        {
            _key = string.Empty;
        }

        public GDEFractionInfoData(string key)
        {
            _key = key;
        }
    
        // Attributes
        private static string TargetFractionsKey = "TargetFractions";
        private static string BonusKey = "Bonus";
        private static string FractionSkillCodeNameKey = "FractionSkillCodeName";
    
        
        /// <summary>
        /// These are public and writable, so callers may replace or mutate the lists directly;
        /// either way, the change stays in memory until the matching Set_ call.
        /// </summary>
        public List<string> TargetFractions;
        public List<string> Bonus;
        public List<string> FractionSkillCodeName;
    
    
        
        // Functions
        public void Set_TargetFractions()
        {
            // Saves the whole list as it is now; with record key f1, it goes under
            // f1_TargetFractions.
            GDEDataManager.SetStringList(_key + "_" + TargetFractionsKey, TargetFractions);
        }
        
        public void Set_Bonus()
        {
            GDEDataManager.SetStringList(_key + "_" + BonusKey, Bonus);
        }
        
        public void Set_FractionSkillCodeName()
        {
            GDEDataManager.SetStringList(_key + "_" + FractionSkillCodeNameKey, FractionSkillCodeName);
        }
        
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
			_key = dataKey;
			
			if(dict == null)
			{
				LoadFromSavedData(dataKey);
				return;
			}
    
            // The out argument replaces the list reference, so a list a caller held earlier is no
            // longer the field.
            dict.TryGetStringList(TargetFractionsKey, out TargetFractions);
    
            dict.TryGetStringList(BonusKey, out Bonus);
    
            dict.TryGetStringList(FractionSkillCodeNameKey, out FractionSkillCodeName);
    
    
			LoadFromSavedData(dataKey);
        }
    
        public override void LoadFromSavedData(string dataKey)
        {
			_key = dataKey;
			
			// The current list is passed as the fallback, so it is the dictionary list that the
			// call falls back to.
			TargetFractions = GDEDataManager.GetStringList(_key + "_" + TargetFractionsKey, TargetFractions);
    
			Bonus = GDEDataManager.GetStringList(_key + "_" + BonusKey, Bonus);
    
			FractionSkillCodeName = GDEDataManager.GetStringList(_key + "_" + FractionSkillCodeNameKey, FractionSkillCodeName);
    
        }
    
        
        #region Reset Functions
        public void Reset_TargetFractions()
        {
            GDEDataManager.ResetToDefault(_key, TargetFractionsKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			// Assigns the dictionary list, so edits to the old list that were never saved through
			// Set_TargetFractions are dropped.
			dict.TryGetStringList(TargetFractionsKey, out TargetFractions);
    
        }
        
        public void Reset_Bonus()
        {
            GDEDataManager.ResetToDefault(_key, BonusKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetStringList(BonusKey, out Bonus);
    
        }
        
        public void Reset_FractionSkillCodeName()
        {
            GDEDataManager.ResetToDefault(_key, FractionSkillCodeNameKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetStringList(FractionSkillCodeNameKey, out FractionSkillCodeName);
    
        }
        
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, TargetFractionsKey);
            GDEDataManager.ResetToDefault(_key, BonusKey);
            GDEDataManager.ResetToDefault(_key, FractionSkillCodeNameKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            LoadFromDict(_key, dict);
        }
        #endregion
    }
}
