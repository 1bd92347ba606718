/*
 * Mirrors one keyed record as nine fields: two floats (bonus, inSetBonusFactor) and seven strings
 * such as item name, slot type and set code name. Data enters through LoadFromDict, which copies
 * values out of a dictionary and then lets LoadFromSavedData overlay values kept under per-field
 * keys; property setters push each change back out through GDEDataManager under those same keys.
 * Each Reset_ method restores one entry to its default and re-reads that field, while ResetAll
 * restores every entry and reloads through LoadFromDict. Every storage key joins _key, an
 * underscore and the field name, so _key has to be assigned before setters or resets run.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEInventoryItemsData : IGDEData
    {
        /// <summary>
        /// Each of these nine names serves twice: as the lookup key in the dictionary given to
        /// LoadFromDict and as the suffix of the storage key, so key "Sword" with bonusKey gives
        /// "Sword_bonus".
        /// </summary>
        private static string bonusKey = "bonus";
        private static string inSetBonusFactorKey = "inSetBonusFactor";
        private static string itemNameKey = "itemName";
        private static string packageNameKey = "packageName";
        private static string startRarityKey = "startRarity";
        private static string slotTypeKey = "slotType";
        private static string bonusTypeKey = "bonusType";
        private static string setCodeNameKey = "setCodeName";
        private static string descriptionInfoKey = "descriptionInfo";

        /// <summary>
        /// Backing fields; LoadFromDict, LoadFromSavedData and the Reset_ methods assign them
        /// directly or through out arguments, bypassing the setters so loading never writes back to
        /// storage.
        /// </summary>
        private float _bonus;
        private float _inSetBonusFactor;
        private string _itemName;
        private string _packageName;
        private string _startRarity;
        private string _slotType;
        private string _bonusType;
        private string _setCodeName;
        private string _descriptionInfo;

        /// <summary>
        /// Leaves _key empty, and the setters and resets build storage keys from _key as it stands,
        /// so LoadFromDict or LoadFromSavedData is expected to supply the real key first.
        /// </summary>
        public GDEInventoryItemsData()
        {
            _key = string.Empty;
        }
        public GDEInventoryItemsData(string key) { _key = key; }

        public float bonus
        {
            get { return _bonus; }
            set
            {
                // Skips the write when the value is unchanged; because float NaN is never equal to
                // itself, assigning NaN writes every time.
                if (_bonus != value)
                {
                    _bonus = value; GDEDataManager.SetFloat(_key + "_" + bonusKey, _bonus);
                }
            }
        }
        public float inSetBonusFactor
        {
            get { return _inSetBonusFactor; }
            set
            {
                if (_inSetBonusFactor != value)
                {
                    _inSetBonusFactor = value; GDEDataManager.SetFloat(_key + "_" + inSetBonusFactorKey, _inSetBonusFactor);
                }
            }
        }
        public string itemName
        {
            get { return _itemName; }
            set
            {
                // String != compares contents, so an equal string from another source stores
                // nothing; setting null over a non-null value does call SetString with null.
                if (_itemName != value)
                {
                    _itemName = value; GDEDataManager.SetString(_key + "_" + itemNameKey, _itemName);
                }
            }
        }
        public string packageName
        {
            get { return _packageName; }
            set
            {
                if (_packageName != value)
                {
                    _packageName = value; GDEDataManager.SetString(_key + "_" + packageNameKey, _packageName);
                }
            }
        }
        public string startRarity
        {
            get { return _startRarity; }
            set
            {
                if (_startRarity != value)
                {
                    _startRarity = value; GDEDataManager.SetString(_key + "_" + startRarityKey, _startRarity);
                }
            }
        }
        public string slotType
        {
            get { return _slotType; }
            set
            {
                if (_slotType != value)
                {
                    _slotType = value; GDEDataManager.SetString(_key + "_" + slotTypeKey, _slotType);
                }
            }
        }
        public string bonusType
        {
            get { return _bonusType; }
            set
            {
                if (_bonusType != value)
                {
                    _bonusType = value; GDEDataManager.SetString(_key + "_" + bonusTypeKey, _bonusType);
                }
            }
        }
        public string setCodeName
        {
            get { return _setCodeName; }
            set
            {
                if (_setCodeName != value)
                {
                    _setCodeName = value; GDEDataManager.SetString(_key + "_" + setCodeNameKey, _setCodeName);
                }
            }
        }
        public string descriptionInfo
        {
            get { return _descriptionInfo; }
            set
            {
                if (_descriptionInfo != value)
                {
                    _descriptionInfo = value; GDEDataManager.SetString(_key + "_" + descriptionInfoKey, _descriptionInfo);
                }
            }
        }

        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
            // Stored before branching so the null path and the dictionary path both end with _key
            // set, which every later setter and reset relies on.
            _key = dataKey;

            // If we are loading a blank dictionary, then the editor did not load correctly
            if (dict == null)
            {
                // so load from saved data.
                LoadFromSavedData(dataKey);
            }
            else
            {
                // Otherwise, load data from dictionary.
                dict.TryGetFloat(bonusKey, out _bonus);
                // As out arguments, these calls assign their fields whether or not the dictionary
                // has the key, so a missing key does not keep the earlier in-memory value.
                dict.TryGetFloat(inSetBonusFactorKey, out _inSetBonusFactor);
                dict.TryGetString(itemNameKey, out _itemName);
                dict.TryGetString(packageNameKey, out _packageName);
                dict.TryGetString(startRarityKey, out _startRarity);
                dict.TryGetString(slotTypeKey, out _slotType);
                dict.TryGetString(bonusTypeKey, out _bonusType);
                dict.TryGetString(setCodeNameKey, out _setCodeName);
                dict.TryGetString(descriptionInfoKey, out _descriptionInfo);

                // we call LoadFromSavedData in case the game has been updated with changes to 
                // gamedata, which need to be carried with the imported data.
                LoadFromSavedData(dataKey);
            }
        }

        /// <summary>
        /// Loads locally saved values
        /// </summary>
        /// <param name="dataKey">The value to load</param>
        public override void LoadFromSavedData(string dataKey)
        {
            // Sets _key itself, so it can be called directly on a fresh instance and still leave
            // later setters writing under the right prefix.
            _key = dataKey;

            // The second argument is the field's current value, which on the LoadFromDict path is
            // the value just read from the dictionary.
            _bonus = GDEDataManager.GetFloat(_key + "_" + bonusKey, _bonus);
            _inSetBonusFactor = GDEDataManager.GetFloat(_key + "_" + inSetBonusFactorKey, _inSetBonusFactor);
            _itemName = GDEDataManager.GetString(_key + "_" + itemNameKey, _itemName);
            _packageName = GDEDataManager.GetString(_key + "_" + packageNameKey, _packageName);
            _startRarity = GDEDataManager.GetString(_key + "_" + startRarityKey, _startRarity);
            _slotType = GDEDataManager.GetString(_key + "_" + slotTypeKey, _slotType);
            _bonusType = GDEDataManager.GetString(_key + "_" + bonusTypeKey, _bonusType);
            _setCodeName = GDEDataManager.GetString(_key + "_" + setCodeNameKey, _setCodeName);
            _descriptionInfo = GDEDataManager.GetString(_key + "_" + descriptionInfoKey, _descriptionInfo);
        }

        /// <summary>
        /// Resets one stored entry and then re-reads only this field; the other eight fields keep
        /// their in-memory values.
        /// </summary>
        public void Reset_bonus()
        {
            GDEDataManager.ResetToDefault(_key, bonusKey);

            Dictionary<string, object> dict;
            // The field is refreshed from the dictionary Get returns for _key, so it reflects what
            // that dictionary holds after ResetToDefault, not the per-field saved key.
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(bonusKey, out _bonus);
        }
        public void Reset_inSetBonusFactor()
        {
            GDEDataManager.ResetToDefault(_key, inSetBonusFactorKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(inSetBonusFactorKey, out _inSetBonusFactor);
        }
        public void Reset_itemName()
        {
            GDEDataManager.ResetToDefault(_key, itemNameKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(itemNameKey, out _itemName);
        }
        public void Reset_packageName()
        {
            GDEDataManager.ResetToDefault(_key, packageNameKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(packageNameKey, out _packageName);
        }
        public void Reset_startRarity()
        {
            GDEDataManager.ResetToDefault(_key, startRarityKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(startRarityKey, out _startRarity);
        }
        public void Reset_slotType()
        {
            GDEDataManager.ResetToDefault(_key, slotTypeKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(slotTypeKey, out _slotType);
        }
        public void Reset_bonusType()
        {
            GDEDataManager.ResetToDefault(_key, bonusTypeKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(bonusTypeKey, out _bonusType);
        }
        public void Reset_setCodeName()
        {
            GDEDataManager.ResetToDefault(_key, setCodeNameKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(setCodeNameKey, out _setCodeName);
        }
        public void Reset_descriptionInfo()
        {
            GDEDataManager.ResetToDefault(_key, descriptionInfoKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(descriptionInfoKey, out _descriptionInfo);
        }

        /// <summary>
        /// Resets all nine entries, one call per field, and then reloads every field at once
        /// instead of calling the nine Reset_ methods.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, itemNameKey);
            GDEDataManager.ResetToDefault(_key, packageNameKey);
            GDEDataManager.ResetToDefault(_key, startRarityKey);
            GDEDataManager.ResetToDefault(_key, slotTypeKey);
            GDEDataManager.ResetToDefault(_key, bonusKey);
            GDEDataManager.ResetToDefault(_key, bonusTypeKey);
            GDEDataManager.ResetToDefault(_key, setCodeNameKey);
            GDEDataManager.ResetToDefault(_key, inSetBonusFactorKey);
            GDEDataManager.ResetToDefault(_key, descriptionInfoKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // LoadFromDict refills every field from this dictionary and then runs
            // LoadFromSavedData, a step the single-field Reset_ methods do not take; a null
            // dictionary sends it straight to LoadFromSavedData.
            LoadFromDict(_key, dict);
        }
    }
}
