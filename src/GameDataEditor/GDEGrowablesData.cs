/*
 * Holds one growable record from the game data editor and keeps its fields in step with
 * GDEDataManager's saved values. LoadFromDict fills the fields from a data dictionary and then
 * lets LoadFromSavedData overwrite them with any values saved under composite keys of the form
 * _key + "_" + field name. Scalar property setters write straight back to GDEDataManager, while
 * the three lists are public fields that reach storage only through their Set_ methods. Each
 * Reset_ method and ResetAll restore defaults in GDEDataManager and then re-read the fields from
 * the dictionary that GDEDataManager.Get returns.
 */
namespace GameDataEditor
{
    public class GDEGrowablesData : IGDEData
    {
        /// <summary>
        /// Backing fields are filled by LoadFromDict, LoadFromSavedData and the Reset_ methods
        /// without going through the setters, so those paths never trigger a save.
        /// </summary>
        private bool _generateSkinNames;
        private bool _isRotable;
        private int _gridSize;
        private int _removeCostInGold;
        private int _removeCostInGems;
        private int _expReward;
        private int _goldReward;
        private int _gemsReward;
        private float _growChanceWeight;
        private string _codeName;
        /// <summary>
        /// These three lists have no setter: replacing or changing them in place is not saved until
        /// the matching Set_ method is called.
        /// </summary>
        public System.Collections.Generic.List<float> growPatternsWeights;
        public System.Collections.Generic.List<string> skins;
        public System.Collections.Generic.List<string> growPatterns;
        /// <summary>
        /// Each key name serves twice: as the lookup key in the data dictionary, and as the suffix
        /// of the saved key. For example, with _key "tree", gridSize is saved under
        /// "tree_gridSize".
        /// </summary>
        private static string generateSkinNamesKey = "generateSkinNames";
        private static string isRotableKey = "isRotable";
        private static string gridSizeKey = "gridSize";
        private static string removeCostInGoldKey = "removeCostInGold";
        private static string removeCostInGemsKey = "removeCostInGems";
        private static string expRewardKey = "expReward";
        private static string goldRewardKey = "goldReward";
        private static string gemsRewardKey = "gemsReward";
        private static string growChanceWeightKey = "growChanceWeight";
        private static string codeNameKey = "codeName";
        private static string growPatternsWeightsKey = "growPatternsWeights";
        private static string skinsKey = "skins";
        private static string growPatternsKey = "growPatterns";
        /// <summary>
        /// With this constructor _key stays empty until a Load method runs, so any setter used
        /// before that saves under keys such as "_gridSize".
        /// </summary>
        public GDEGrowablesData()
        {
            _key = string.Empty;
        }
        public GDEGrowablesData(string key)
        {
            _key = key;
        }
        public bool generateSkinNames
        {
            get { return _generateSkinNames; }
            set
            {
                // The equality check skips the save when the value is unchanged, so assigning the
                // same value again costs no GDEDataManager write.
                if(_generateSkinNames != value)
                {
                    _generateSkinNames = value;
                    GameDataEditor.GDEDataManager.SetBool(_key + "_" + generateSkinNamesKey, _generateSkinNames);
                }
            }
        }
        public bool isRotable
        {
            get { return _isRotable; }
            set
            {
                if(_isRotable != value)
                {
                    _isRotable = value;
                    GameDataEditor.GDEDataManager.SetBool(_key + "_" + isRotableKey, _isRotable);
                }
            }
        }
        public int gridSize
        {
            get { return _gridSize; }
            set
            {
                if(_gridSize != value)
                {
                    _gridSize = value;
                    GameDataEditor.GDEDataManager.SetInt(_key + "_" + gridSizeKey, _gridSize);
                }
            }
        }
        public int removeCostInGold
        {
            get { return _removeCostInGold; }
            set
            {
                if(_removeCostInGold != value)
                {
                    _removeCostInGold = value;
                    GameDataEditor.GDEDataManager.SetInt(_key + "_" + removeCostInGoldKey, _removeCostInGold);
                }
            }
        }
        public int removeCostInGems
        {
            get { return _removeCostInGems; }
            set
            {
                if(_removeCostInGems != value)
                {
                    _removeCostInGems = value;
                    GameDataEditor.GDEDataManager.SetInt(_key + "_" + removeCostInGemsKey, _removeCostInGems);
                }
            }
        }
        public int expReward
        {
            get { return _expReward; }
            set
            {
                if(_expReward != value)
                {
                    _expReward = value;
                    GameDataEditor.GDEDataManager.SetInt(_key + "_" + expRewardKey, _expReward);
                }
            }
        }
        public int goldReward
        {
            get { return _goldReward; }
            set
            {
                if(_goldReward != value)
                {
                    _goldReward = value;
                    GameDataEditor.GDEDataManager.SetInt(_key + "_" + goldRewardKey, _goldReward);
                }
            }
        }
        public int gemsReward
        {
            get { return _gemsReward; }
            set
            {
                if(_gemsReward != value)
                {
                    _gemsReward = value;
                    GameDataEditor.GDEDataManager.SetInt(_key + "_" + gemsRewardKey, _gemsReward);
                }
            }
        }
        /// <summary>
        /// Uses the same change-then-save pattern as the int properties, with SetFloat as the
        /// store.
        /// </summary>
        public float growChanceWeight
        {
            get { return _growChanceWeight; }
            set
            {
                if(_growChanceWeight != value)
                {
                    _growChanceWeight = value;
                    GameDataEditor.GDEDataManager.SetFloat(_key + "_" + growChanceWeightKey, _growChanceWeight);
                }
            }
        }
        public string codeName
        {
            get { return _codeName; }
            set
            {
                // String != compares contents, not references, so an equal string from another
                // source does not cause a save.
                if(_codeName != value)
                {
                    _codeName = value;
                    GameDataEditor.GDEDataManager.SetString(_key + "_" + codeNameKey, _codeName);
                }
            }
        }
        /// <summary>
        /// Call after changing growPatternsWeights, whether by assigning a new list or editing it
        /// in place; this writes the whole current list under _key + "_growPatternsWeights".
        /// </summary>
        public void Set_growPatternsWeights()
        {
            GameDataEditor.GDEDataManager.SetFloatList(_key + "_" + growPatternsWeightsKey, growPatternsWeights);
        }
        /// <summary>
        /// Saves the current skins list; edits to the list are lost across a reload unless this
        /// runs first.
        /// </summary>
        public void Set_skins()
        {
            GameDataEditor.GDEDataManager.SetStringList(_key + "_" + skinsKey, skins);
        }
        /// <summary>
        /// Saves the current growPatterns list in the same way Set_skins saves skins.
        /// </summary>
        public void Set_growPatterns()
        {
            GameDataEditor.GDEDataManager.SetStringList(_key + "_" + growPatternsKey, growPatterns);
        }
        /// <summary>
        /// Loads in two layers: first the dictionary values, then saved values, which win wherever
        /// they exist. For example, if the dictionary gives gridSize 3 and 5 is saved under
        /// "tree_gridSize", the field ends as 5; with nothing saved it stays 3.
        /// </summary>
        public override void LoadFromDict(string dataKey, System.Collections.Generic.Dictionary<string, object> dict)
        {
            // _key must be set first, because LoadFromSavedData and all later setters and Set_
            // calls build their storage keys from it.
            _key = dataKey;
            // With no dictionary there are no defaults to apply, so only saved values are read,
            // using the fields' current contents as fallbacks.
            if (dict == null)
            {
                LoadFromSavedData(dataKey);
                return;
            }
            // Each out argument must be assigned by the callee, so every field here is overwritten
            // even when its key is missing from the dictionary, and the three lists may be
            // replaced with new objects.
            dict.TryGetBool(generateSkinNamesKey, out _generateSkinNames);
            dict.TryGetBool(isRotableKey, out _isRotable);
            dict.TryGetInt(gridSizeKey, out _gridSize);
            dict.TryGetInt(removeCostInGoldKey, out _removeCostInGold);
            dict.TryGetInt(removeCostInGemsKey, out _removeCostInGems);
            dict.TryGetInt(expRewardKey, out _expReward);
            dict.TryGetInt(goldRewardKey, out _goldReward);
            dict.TryGetInt(gemsRewardKey, out _gemsReward);
            dict.TryGetFloat(growChanceWeightKey, out _growChanceWeight);
            dict.TryGetString(codeNameKey, out _codeName);
            dict.TryGetFloatList(growPatternsWeightsKey, out growPatternsWeights);
            dict.TryGetStringList(skinsKey, out skins);
            dict.TryGetStringList(growPatternsKey, out growPatterns);

            // Runs after the dictionary pass so that the dictionary values become the fallbacks
            // for any key with no saved value.
            LoadFromSavedData(dataKey);
        }
        public override void LoadFromSavedData(string dataKey)
        {
            _key = dataKey;
            // Each Get call passes the field's current value as its fallback, so a field keeps its
            // dictionary or earlier value when nothing is saved under its composite key.
            _generateSkinNames = GameDataEditor.GDEDataManager.GetBool(_key + "_" + generateSkinNamesKey, _generateSkinNames);
            _isRotable = GameDataEditor.GDEDataManager.GetBool(_key + "_" + isRotableKey, _isRotable);
            _gridSize = GameDataEditor.GDEDataManager.GetInt(_key + "_" + gridSizeKey, _gridSize);
            _removeCostInGold = GameDataEditor.GDEDataManager.GetInt(_key + "_" + removeCostInGoldKey, _removeCostInGold);
            _removeCostInGems = GameDataEditor.GDEDataManager.GetInt(_key + "_" + removeCostInGemsKey, _removeCostInGems);
            _expReward = GameDataEditor.GDEDataManager.GetInt(_key + "_" + expRewardKey, _expReward);
            _goldReward = GameDataEditor.GDEDataManager.GetInt(_key + "_" + goldRewardKey, _goldReward);
            _gemsReward = GameDataEditor.GDEDataManager.GetInt(_key + "_" + gemsRewardKey, _gemsReward);
            _growChanceWeight = GameDataEditor.GDEDataManager.GetFloat(_key + "_" + growChanceWeightKey, _growChanceWeight);
            _codeName = GameDataEditor.GDEDataManager.GetString(_key + "_" + codeNameKey, _codeName);
            // The three list fields are replaced with whatever GetFloatList or GetStringList
            // returns, so any earlier reference to the old list no longer tracks this object.
            growPatternsWeights = GameDataEditor.GDEDataManager.GetFloatList(_key + "_" + growPatternsWeightsKey, growPatternsWeights);
            skins = GameDataEditor.GDEDataManager.GetStringList(_key + "_" + skinsKey, skins);
            growPatterns = GameDataEditor.GDEDataManager.GetStringList(_key + "_" + growPatternsKey, growPatterns);
        }
        /// <summary>
        /// Clears the saved override for one field, then re-reads the field from the dictionary
        /// that GDEDataManager.Get returns for _key. The property setter is not used, so nothing is
        /// written back.
        /// </summary>
        public void Reset_generateSkinNames()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, generateSkinNamesKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            // The out argument always reassigns the field, including when the dictionary lacks
            // this key.
            dict.TryGetBool(generateSkinNamesKey, out _generateSkinNames);
        }
        public void Reset_isRotable()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, isRotableKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(isRotableKey, out _isRotable);
        }
        public void Reset_gridSize()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, gridSizeKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(gridSizeKey, out _gridSize);
        }
        public void Reset_removeCostInGold()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, removeCostInGoldKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(removeCostInGoldKey, out _removeCostInGold);
        }
        public void Reset_removeCostInGems()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, removeCostInGemsKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(removeCostInGemsKey, out _removeCostInGems);
        }
        public void Reset_expReward()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, expRewardKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(expRewardKey, out _expReward);
        }
        public void Reset_goldReward()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, goldRewardKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(goldRewardKey, out _goldReward);
        }
        public void Reset_gemsReward()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, gemsRewardKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(gemsRewardKey, out _gemsReward);
        }
        public void Reset_growChanceWeight()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, growChanceWeightKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(growChanceWeightKey, out _growChanceWeight);
        }
        public void Reset_codeName()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, codeNameKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetString(codeNameKey, out _codeName);
        }
        /// <summary>
        /// Resetting a list also replaces the list object, so code holding the old
        /// growPatternsWeights reference will not see the default values.
        /// </summary>
        public void Reset_growPatternsWeights()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, growPatternsWeightsKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetFloatList(growPatternsWeightsKey, out growPatternsWeights);
        }
        /// <summary>
        /// Restores the default skins list from the data dictionary; afterwards Set_skins is not
        /// needed unless the list is edited again.
        /// </summary>
        public void Reset_skins()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, skinsKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetStringList(skinsKey, out skins);
        }
        /// <summary>
        /// Restores the default growPatterns list the same way Reset_skins restores skins.
        /// </summary>
        public void Reset_growPatterns()
        {
            GameDataEditor.GDEDataManager.ResetToDefault(_key, growPatternsKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            dict.TryGetStringList(growPatternsKey, out growPatterns);
        }
        /// <summary>
        /// Resets all 13 stored keys, then reloads every field at once through LoadFromDict rather
        /// than calling each Reset_ method separately.
        /// </summary>
        public void ResetAll()
        {
            // The order of these calls is not the order of the fields, but each call touches only
            // its own key, so the order does not change the result.
            GameDataEditor.GDEDataManager.ResetToDefault(_key, codeNameKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, skinsKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, generateSkinNamesKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, growPatternsKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, growPatternsWeightsKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, gridSizeKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, growChanceWeightKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, removeCostInGoldKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, removeCostInGemsKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, isRotableKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, expRewardKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, goldRewardKey);
            GameDataEditor.GDEDataManager.ResetToDefault(_key, gemsRewardKey);
            System.Collections.Generic.Dictionary<string, object> dict;
            GameDataEditor.GDEDataManager.Get(_key, out dict);
            // LoadFromDict applies the dictionary values and then runs LoadFromSavedData, so any
            // value that GDEDataManager still holds under a composite key takes precedence over
            // the dictionary value.
            LoadFromDict(_key, dict);
        }
    }
}
