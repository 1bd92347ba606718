/*
 * Holds one rotation record's six string fields, among them three card slots and a start and end
 * date, and keeps them in step with GDEDataManager. A load copies values from the record
 * dictionary and then from saved data, which is read under "<record key>_<field name>". Each
 * setter writes a changed value back under that same composite key. The Reset_ methods and
 * ResetAll restore stored defaults through GDEDataManager and then re-read the record dictionary
 * into the affected fields.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDERotationData : IGDEData {
        /// <summary>
        /// The static names double as dictionary keys and as composite-key suffixes: record key
        /// "rot1" stores card2 under "rot1_card2".
        /// </summary>
        private static string itemsGroupKey = "itemsGroup";
        private string _itemsGroup;
        private static string card1Key = "card1";
        private string _card1;
        private static string card2Key = "card2";
        private string _card2;
        private static string card3Key = "card3";
        private string _card3;
        private static string startDateKey = "startDate";
        private string _startDate;
        private static string endDateKey = "endDate";
        private string _endDate;
        
        /// <summary>
        /// With an empty record key, setters write under keys like "_card1" until LoadFromDict or
        /// LoadFromSavedData sets the real key.
        /// </summary>
        public GDERotationData() {
            _key = string.Empty;
        }
        
        public GDERotationData(string key) {
            _key = key;
        }
        
        public string itemsGroup {
            get {
                return _itemsGroup;
            }
            set {
                // String != compares contents, so reassigning an equal card id does not write.
                // Changing "a" to "b" stores "b" under "<key>_itemsGroup".
                if (_itemsGroup != value) {
                    _itemsGroup = value;
                    GDEDataManager.SetString(_key + "_" + itemsGroupKey, _itemsGroup);
                }
            }
        }
        
        public string card1 {
            get {
                return _card1;
            }
            set {
                if (_card1 != value) {
                    _card1 = value;
                    GDEDataManager.SetString(_key + "_" + card1Key, _card1);
                }
            }
        }
        
        public string card2 {
            get {
                return _card2;
            }
            set {
                if (_card2 != value) {
                    _card2 = value;
                    GDEDataManager.SetString(_key + "_" + card2Key, _card2);
                }
            }
        }
        
        public string card3 {
            get {
                return _card3;
            }
            set {
                if (_card3 != value) {
                    _card3 = value;
                    GDEDataManager.SetString(_key + "_" + card3Key, _card3);
                }
            }
        }
        
        public string startDate {
            get {
                return _startDate;
            }
            set {
                if (_startDate != value) {
                    _startDate = value;
                    GDEDataManager.SetString(_key + "_" + startDateKey, _startDate);
                }
            }
        }
        
        public string endDate {
            get {
                return _endDate;
            }
            set {
                if (_endDate != value) {
                    _endDate = value;
                    GDEDataManager.SetString(_key + "_" + endDateKey, _endDate);
                }
            }
        }
        
        /// <summary>
        /// Sets the record key before anything else, so the saved-data reads and later setter
        /// writes all use dataKey. A null dict skips straight to saved data.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict) {
            _key = dataKey;
            if (dict == null) {
                LoadFromSavedData(dataKey);
                return;
            }
            // Values are copied through out into the backing fields, not through the setters, so
            // the load writes nothing back to GDEDataManager.
            dict.TryGetString(itemsGroupKey, out _itemsGroup);
            dict.TryGetString(card1Key, out _card1);
            dict.TryGetString(card2Key, out _card2);
            dict.TryGetString(card3Key, out _card3);
            dict.TryGetString(startDateKey, out _startDate);
            dict.TryGetString(endDateKey, out _endDate);
            // Saved values are read after the dictionary values, each of which is passed as the
            // fallback for its field.
            LoadFromSavedData(dataKey);
        }
        
        /// <summary>
        /// All six fields are read under "&lt;dataKey&gt;_&lt;field name&gt;". On a fresh instance
        /// the fallbacks are all null.
        /// </summary>
        public override void LoadFromSavedData(string dataKey) {
            _key = dataKey;
            _itemsGroup = GDEDataManager.GetString(_key + "_" + itemsGroupKey, _itemsGroup);
            _card1 = GDEDataManager.GetString(_key + "_" + card1Key, _card1);
            _card2 = GDEDataManager.GetString(_key + "_" + card2Key, _card2);
            _card3 = GDEDataManager.GetString(_key + "_" + card3Key, _card3);
            _startDate = GDEDataManager.GetString(_key + "_" + startDateKey, _startDate);
            _endDate = GDEDataManager.GetString(_key + "_" + endDateKey, _endDate);
        }
        
        /// <summary>
        /// The reset runs before the dictionary is fetched so that the re-read sees the dictionary
        /// after the reset. Only _itemsGroup changes in memory.
        /// </summary>
        public void Reset_itemsGroup()
        {
            GDEDataManager.ResetToDefault(_key, itemsGroupKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(itemsGroupKey, out _itemsGroup);
        }
        public void Reset_card1()
        {
            GDEDataManager.ResetToDefault(_key, card1Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(card1Key, out _card1);
        }
        public void Reset_card2()
        {
            GDEDataManager.ResetToDefault(_key, card2Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(card2Key, out _card2);
        }
        public void Reset_card3()
        {
            GDEDataManager.ResetToDefault(_key, card3Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(card3Key, out _card3);
        }
        public void Reset_startDate()
        {
            GDEDataManager.ResetToDefault(_key, startDateKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(startDateKey, out _startDate);
        }
        public void Reset_endDate()
        {
            GDEDataManager.ResetToDefault(_key, endDateKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(endDateKey, out _endDate);
        }
        
        /// <summary>
        /// Restores all six stored fields, then one LoadFromDict call reloads all of them:
        /// dictionary first, saved data second.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, itemsGroupKey);
            GDEDataManager.ResetToDefault(_key, card1Key);
            GDEDataManager.ResetToDefault(_key, card2Key);
            GDEDataManager.ResetToDefault(_key, card3Key);
            GDEDataManager.ResetToDefault(_key, startDateKey);
            GDEDataManager.ResetToDefault(_key, endDateKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            LoadFromDict(_key, dict);
        }
    }
}
