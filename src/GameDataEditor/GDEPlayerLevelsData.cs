/*
 * Keeps one level entry's five integer and three float values in memory and writes each change to
 * GDEDataManager under the entry key, an underscore and the field name. For example, "level3" with
 * Mana gives "level3_Mana". LoadFromDict reads the values from a dictionary keyed by field name,
 * then LoadFromSavedData replaces each one with what GDEDataManager returns for its composite key.
 * Setters write only on change. The Reset methods reset stored values through
 * GDEDataManager.ResetToDefault and re-read from the dictionary GDEDataManager.Get returns.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEPlayerLevelsData : IGDEData
    {
        /// <summary>
        /// Each field is always read and written with calls matching its C# type: the int fields
        /// use SetInt, GetInt and TryGetInt, and the float fields use the Float variants. Changing
        /// a field's type means changing its setter, its LoadFromDict line, its LoadFromSavedData
        /// line and its Reset method together.
        /// </summary>
        private int _Level;
        private int _ExpRequired;
        private int _Mana;
        private int _BaseLevel;
        private int _LevelUpHeroGoldCost;
        private float _ManaRegen;
        private float _BuildLengthLimit;
        private float _DefenseTimeLimit;
        /// <summary>
        /// These names are both the dictionary lookup names and the suffixes of the storage keys.
        /// Their capitalisation is part of both, so "Level" and "level" would address different
        /// entries.
        /// </summary>
        private static string LevelKey = "Level";
        private static string ExpRequiredKey = "ExpRequired";
        private static string ManaKey = "Mana";
        private static string BaseLevelKey = "BaseLevel";
        private static string LevelUpHeroGoldCostKey = "LevelUpHeroGoldCost";
        private static string ManaRegenKey = "ManaRegen";
        private static string BuildLengthLimitKey = "BuildLengthLimit";
        private static string DefenseTimeLimitKey = "DefenseTimeLimit";
    
        /// <summary>
        /// An empty key makes composite keys like "_Level" until a Load call sets a real one.
        /// </summary>
        public GDEPlayerLevelsData()
        {
            // default constructor
            _key = string.Empty;
        }

        /// <summary>
        /// Fields stay at zero until LoadFromDict or LoadFromSavedData fills them.
        /// </summary>
        public GDEPlayerLevelsData(string key)
        {			
			_key = key;
        }

        public int Level
        {
            get { return _Level;}
            set
            {
                // Int comparison is exact, so only a different number reaches SetInt.
                if (_Level != value)
                {
                    _Level = value;
                    GDEDataManager.SetInt(_key + "_" + LevelKey, _Level);
                }
            }
        }

        public int ExpRequired
        {
            get { return _ExpRequired;}
            set
            {
                if (_ExpRequired != value)
                {
                    _ExpRequired = value;
                    GDEDataManager.SetInt(_key + "_" + ExpRequiredKey, _ExpRequired);
                }
            }
        }

        public int Mana
        {
            get { return _Mana;}
            set
            {
                if (_Mana != value)
                {
                    _Mana = value;
                    GDEDataManager.SetInt(_key + "_" + ManaKey, _Mana);
                }
            }
        }

        public int BaseLevel
        {
            get { return _BaseLevel;}
            set
            {
                if (_BaseLevel != value)
                {
                    _BaseLevel = value;
                    GDEDataManager.SetInt(_key + "_" + BaseLevelKey, _BaseLevel);
                }
            }
        }

        public int LevelUpHeroGoldCost
        {
            get { return _LevelUpHeroGoldCost;}
            set
            {
                if (_LevelUpHeroGoldCost != value)
                {
                    _LevelUpHeroGoldCost = value;
                    GDEDataManager.SetInt(_key + "_" + LevelUpHeroGoldCostKey, _LevelUpHeroGoldCost);
                }
            }
        }

        public float ManaRegen
        {
            get { return _ManaRegen;}
            set
            {
                // For the float fields, assigning NaN always writes, because NaN never equals
                // itself.
                if (_ManaRegen != value)
                {
                    _ManaRegen = value;
                    GDEDataManager.SetFloat(_key + "_" + ManaRegenKey, _ManaRegen);
                }
            }
        }

        public float BuildLengthLimit
        {
            get { return _BuildLengthLimit;}
            set
            {
                if (_BuildLengthLimit != value)
                {
                    _BuildLengthLimit = value;
                    GDEDataManager.SetFloat(_key + "_" + BuildLengthLimitKey, _BuildLengthLimit);
                }
            }
        }

        public float DefenseTimeLimit
        {
            get { return _DefenseTimeLimit;}
            set
            {
                if (_DefenseTimeLimit != value)
                {
                    _DefenseTimeLimit = value;
                    GDEDataManager.SetFloat(_key + "_" + DefenseTimeLimitKey, _DefenseTimeLimit);
                }
            }
        }


        /// <summary>
        /// Loads from dict or saved/resource data if the dict is null.
        /// </summary>
        /// <param name="dataKey">Data key.</param>
        /// <param name="dict">Dict.</param>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
            _key = dataKey;

            // A null dictionary leaves the fields as they are, and those values become the second
            // argument of each saved-data lookup.
            if (dict == null)
            {
                LoadFromSavedData(dataKey);
            }
            else
            {
                // Each out assignment overwrites its field even when the name is missing from the
                // dictionary, since C# requires out parameters to be set.
                dict.TryGetInt(LevelKey, out _Level);
                dict.TryGetInt(ExpRequiredKey, out _ExpRequired);
                dict.TryGetInt(ManaKey, out _Mana);
                dict.TryGetInt(BaseLevelKey, out _BaseLevel);
                dict.TryGetInt(LevelUpHeroGoldCostKey, out _LevelUpHeroGoldCost);
                dict.TryGetFloat(ManaRegenKey, out _ManaRegen);
                dict.TryGetFloat(BuildLengthLimitKey, out _BuildLengthLimit);
                dict.TryGetFloat(DefenseTimeLimitKey, out _DefenseTimeLimit);

                // This comes after the dictionary read so storage results replace dictionary
                // values rather than the reverse.
                LoadFromSavedData(dataKey);
            }
        }

        public override void LoadFromSavedData(string dataKey)
        {
            // The key is repeated here because callers can use this method directly, and the
            // composite keys below depend on it.
            _key = dataKey;

            // For example, with _key "level3" this reads "level3_Level", passing the current
            // _Level along.
            _Level = GDEDataManager.GetInt(_key + "_" + LevelKey, _Level);
            _ExpRequired = GDEDataManager.GetInt(_key + "_" + ExpRequiredKey, _ExpRequired);
            _Mana = GDEDataManager.GetInt(_key + "_" + ManaKey, _Mana);
            _BaseLevel = GDEDataManager.GetInt(_key + "_" + BaseLevelKey, _BaseLevel);
            _LevelUpHeroGoldCost = GDEDataManager.GetInt(_key + "_" + LevelUpHeroGoldCostKey, _LevelUpHeroGoldCost);
            _ManaRegen = GDEDataManager.GetFloat(_key + "_" + ManaRegenKey, _ManaRegen);
            _BuildLengthLimit = GDEDataManager.GetFloat(_key + "_" + BuildLengthLimitKey, _BuildLengthLimit);
            _DefenseTimeLimit = GDEDataManager.GetFloat(_key + "_" + DefenseTimeLimitKey, _DefenseTimeLimit);
        }

        //Reset
        public void Reset_Level()
        {        
            // Only this field is reset and re-read from the dictionary for _key. The dictionary is
            // used without a null check, and no saved-data lookup follows.
            GDEDataManager.ResetToDefault(_key, LevelKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(LevelKey, out _Level);
        }

        public void Reset_ExpRequired()
        {        
            GDEDataManager.ResetToDefault(_key, ExpRequiredKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(ExpRequiredKey, out _ExpRequired);
        }

        public void Reset_Mana()
        {        
            GDEDataManager.ResetToDefault(_key, ManaKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(ManaKey, out _Mana);
        }

        public void Reset_BaseLevel()
        {        
            GDEDataManager.ResetToDefault(_key, BaseLevelKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(BaseLevelKey, out _BaseLevel);
        }

        public void Reset_LevelUpHeroGoldCost()
        {        
            GDEDataManager.ResetToDefault(_key, LevelUpHeroGoldCostKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(LevelUpHeroGoldCostKey, out _LevelUpHeroGoldCost);
        }

        public void Reset_ManaRegen()
        {        
            GDEDataManager.ResetToDefault(_key, ManaRegenKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(ManaRegenKey, out _ManaRegen);
        }

        public void Reset_BuildLengthLimit()
        {        
            GDEDataManager.ResetToDefault(_key, BuildLengthLimitKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(BuildLengthLimitKey, out _BuildLengthLimit);
        }

        public void Reset_DefenseTimeLimit()
        {        
            GDEDataManager.ResetToDefault(_key, DefenseTimeLimitKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(DefenseTimeLimitKey, out _DefenseTimeLimit);
        }


        /// <summary>
        /// Resets all values to defaults, and saves.
        /// </summary>
        public void ResetAll()
        {
            // All eight field keys are reset before the single reload below, so every field is
            // re-read in its reset state.
            GDEDataManager.ResetToDefault(_key, LevelKey);
            GDEDataManager.ResetToDefault(_key, ExpRequiredKey);
            GDEDataManager.ResetToDefault(_key, ManaKey);
            GDEDataManager.ResetToDefault(_key, ManaRegenKey);
            GDEDataManager.ResetToDefault(_key, BaseLevelKey);
            GDEDataManager.ResetToDefault(_key, BuildLengthLimitKey);
            GDEDataManager.ResetToDefault(_key, DefenseTimeLimitKey);
            GDEDataManager.ResetToDefault(_key, LevelUpHeroGoldCostKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // LoadFromDict re-reads all eight fields and then runs the saved-data lookup. A null
            // dictionary from Get sends it down the saved-data-only branch.
            LoadFromDict(_key, dict);
        }
    }
}
