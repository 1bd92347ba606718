/*
 * Holds one promotion record's ten fields, two floats and eight strings, and keeps them in step
 * with GDEDataManager. LoadFromDict fills the fields from a record dictionary and then calls
 * LoadFromSavedData, which reads each field from GDEDataManager under a key made of the record
 * key, an underscore and the field name. Every property setter writes a changed value back through
 * GDEDataManager under that same key. The Reset_ methods and ResetAll ask GDEDataManager to
 * restore defaults for the record key, fetch the record dictionary again and re-read the affected
 * fields. The record key must be set first, by a constructor or a load, so that all of these calls
 * address the right entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEPromotionsData : IGDEData {
        /// <summary>
        /// Each static name is used in two ways. It is the lookup key inside the record dictionary
        /// read by LoadFromDict and the Reset_ methods. It is also the suffix of the saved-data
        /// key: record key "promo1" gives "promo1_discount".
        /// </summary>
        private static string discountKey = "discount";
        private float _discount;
        private static string durationKey = "duration";
        private float _duration;
        private static string itemsGroupKey = "itemsGroup";
        private string _itemsGroup;
        private static string promotionTypeKey = "promotionType";
        private string _promotionType;
        private static string targetTypeKey = "targetType";
        private string _targetType;
        private static string targetsKey = "targets";
        private string _targets;
        private static string startDateKey = "startDate";
        private string _startDate;
        private static string endDateKey = "endDate";
        private string _endDate;
        private static string triggerConditionKey = "triggerCondition";
        private string _triggerCondition;
        private static string contextTypeKey = "contextType";
        private string _contextType;
        
        /// <summary>
        /// The record key starts empty, so a setter called before any load writes under a key that
        /// is only the underscore and the field name, such as "_discount". Either load method
        /// replaces the key.
        /// </summary>
        public GDEPromotionsData() {
            _key = string.Empty;
        }
        
        /// <summary>
        /// Only the record key is stored. The fields keep their type defaults, 0 for the floats and
        /// null for the strings, until a load method runs.
        /// </summary>
        public GDEPromotionsData(string key) {
            _key = key;
        }
        
        public float discount {
            get {
                return _discount;
            }
            set {
                // The write-through is skipped when the value is unchanged. The float test is
                // exact, so assigning 0.25f over 0.25f stores nothing, while any bit difference
                // triggers a store. NaN never equals itself, so assigning NaN always writes.
                if (_discount != value) {
                    _discount = value;
                    // The key is rebuilt from the current _key on every write, so a later load
                    // with a different dataKey redirects all future writes to that record's
                    // entries.
                    GDEDataManager.SetFloat(_key + "_" + discountKey, _discount);
                }
            }
        }
        
        public float duration {
            get {
                return _duration;
            }
            set {
                if (_duration != value) {
                    _duration = value;
                    GDEDataManager.SetFloat(_key + "_" + durationKey, _duration);
                }
            }
        }
        
        public string itemsGroup {
            get {
                return _itemsGroup;
            }
            set {
                // For strings, != compares contents, so assigning an equal string built elsewhere
                // writes nothing. Assigning null over null also writes nothing, but null over "x"
                // does write.
                if (_itemsGroup != value) {
                    _itemsGroup = value;
                    GDEDataManager.SetString(_key + "_" + itemsGroupKey, _itemsGroup);
                }
            }
        }
        
        public string promotionType {
            get {
                return _promotionType;
            }
            set {
                if (_promotionType != value) {
                    _promotionType = value;
                    GDEDataManager.SetString(_key + "_" + promotionTypeKey, _promotionType);
                }
            }
        }
        
        public string targetType {
            get {
                return _targetType;
            }
            set {
                if (_targetType != value) {
                    _targetType = value;
                    GDEDataManager.SetString(_key + "_" + targetTypeKey, _targetType);
                }
            }
        }
        
        public string targets {
            get {
                return _targets;
            }
            set {
                if (_targets != value) {
                    _targets = value;
                    GDEDataManager.SetString(_key + "_" + targetsKey, _targets);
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
        
        public string triggerCondition {
            get {
                return _triggerCondition;
            }
            set {
                if (_triggerCondition != value) {
                    _triggerCondition = value;
                    GDEDataManager.SetString(_key + "_" + triggerConditionKey, _triggerCondition);
                }
            }
        }
        
        public string contextType {
            get {
                return _contextType;
            }
            set {
                if (_contextType != value) {
                    _contextType = value;
                    GDEDataManager.SetString(_key + "_" + contextTypeKey, _contextType);
                }
            }
        }
        
        /// <summary>
        /// A null dict gives no record values to start from, so only saved data is read, with the
        /// fields' current values passed as fallbacks.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict) {
            _key = dataKey;
            if (dict == null) {
                LoadFromSavedData(dataKey);
                return;
            }
            // Each TryGet writes straight into a backing field through out, bypassing the setters,
            // so loading never writes back to GDEDataManager. Out arguments are always assigned,
            // so a key missing from dict still replaces the field with whatever the TryGet method
            // assigns in that case.
            dict.TryGetFloat(discountKey, out _discount);
            dict.TryGetFloat(durationKey, out _duration);
            dict.TryGetString(itemsGroupKey, out _itemsGroup);
            dict.TryGetString(promotionTypeKey, out _promotionType);
            dict.TryGetString(targetTypeKey, out _targetType);
            dict.TryGetString(targetsKey, out _targets);
            dict.TryGetString(startDateKey, out _startDate);
            dict.TryGetString(endDateKey, out _endDate);
            dict.TryGetString(triggerConditionKey, out _triggerCondition);
            dict.TryGetString(contextTypeKey, out _contextType);
            // Saved data is read last, so whatever GDEDataManager returns for each composite key
            // replaces the value just taken from dict. That dict value is passed as the fallback
            // argument.
            LoadFromSavedData(dataKey);
        }
        
        /// <summary>
        /// Each field is read under "&lt;dataKey&gt;_&lt;field name&gt;", for example
        /// "promo1_duration", and its current value is passed as the fallback. Called alone on a
        /// fresh instance, the fallbacks are therefore 0 or null.
        /// </summary>
        public override void LoadFromSavedData(string dataKey) {
            _key = dataKey;
            _discount = GDEDataManager.GetFloat(_key + "_" + discountKey, _discount);
            _duration = GDEDataManager.GetFloat(_key + "_" + durationKey, _duration);
            _itemsGroup = GDEDataManager.GetString(_key + "_" + itemsGroupKey, _itemsGroup);
            _promotionType = GDEDataManager.GetString(_key + "_" + promotionTypeKey, _promotionType);
            _targetType = GDEDataManager.GetString(_key + "_" + targetTypeKey, _targetType);
            _targets = GDEDataManager.GetString(_key + "_" + targetsKey, _targets);
            _startDate = GDEDataManager.GetString(_key + "_" + startDateKey, _startDate);
            _endDate = GDEDataManager.GetString(_key + "_" + endDateKey, _endDate);
            _triggerCondition = GDEDataManager.GetString(_key + "_" + triggerConditionKey, _triggerCondition);
            _contextType = GDEDataManager.GetString(_key + "_" + contextTypeKey, _contextType);
        }
        
        /// <summary>
        /// Restoring one field takes three steps in this order: reset the stored value for this
        /// record key and field name, fetch the record dictionary again, then re-read only this
        /// field. The read comes after the reset so that it sees the dictionary as it stands
        /// afterwards.
        /// </summary>
        public void Reset_discount()
        {
            GDEDataManager.ResetToDefault(_key, discountKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // Only _discount is refreshed, and other fields keep their in-memory values. The
            // setter is not used, so nothing is written back through SetFloat.
            dict.TryGetFloat(discountKey, out _discount);
        }
        public void Reset_duration()
        {
            GDEDataManager.ResetToDefault(_key, durationKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(durationKey, out _duration);
        }
        public void Reset_itemsGroup()
        {
            GDEDataManager.ResetToDefault(_key, itemsGroupKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // String fields follow the same reset, fetch and re-read pattern as the floats above,
            // but use TryGetString for the single field.
            dict.TryGetString(itemsGroupKey, out _itemsGroup);
        }
        public void Reset_promotionType()
        {
            GDEDataManager.ResetToDefault(_key, promotionTypeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(promotionTypeKey, out _promotionType);
        }
        public void Reset_targetType()
        {
            GDEDataManager.ResetToDefault(_key, targetTypeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(targetTypeKey, out _targetType);
        }
        public void Reset_targets()
        {
            GDEDataManager.ResetToDefault(_key, targetsKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(targetsKey, out _targets);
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
        public void Reset_triggerCondition()
        {
            GDEDataManager.ResetToDefault(_key, triggerConditionKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(triggerConditionKey, out _triggerCondition);
        }
        public void Reset_contextType()
        {
            GDEDataManager.ResetToDefault(_key, contextTypeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(contextTypeKey, out _contextType);
        }
        
        /// <summary>
        /// Resets the stored value of all ten fields for this record, then reloads every field at
        /// once through LoadFromDict instead of the per-field Reset_ methods. These calls run in a
        /// different order from the field declarations, but each names a distinct field key.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, itemsGroupKey);
            GDEDataManager.ResetToDefault(_key, promotionTypeKey);
            GDEDataManager.ResetToDefault(_key, targetTypeKey);
            GDEDataManager.ResetToDefault(_key, targetsKey);
            GDEDataManager.ResetToDefault(_key, discountKey);
            GDEDataManager.ResetToDefault(_key, startDateKey);
            GDEDataManager.ResetToDefault(_key, endDateKey);
            GDEDataManager.ResetToDefault(_key, triggerConditionKey);
            GDEDataManager.ResetToDefault(_key, contextTypeKey);
            GDEDataManager.ResetToDefault(_key, durationKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // LoadFromDict re-reads the fetched dictionary and then saved data. If Get leaves dict
            // null, LoadFromDict reads saved data alone.
            LoadFromDict(_key, dict);
        }
    }
}
