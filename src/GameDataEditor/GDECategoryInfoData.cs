/*
 * Holds one category-info record with a single string setting, hateValue. It is loaded from a
 * definition dictionary and then from GDEDataManager's saved data. The setter writes changes back
 * under record key + "_hateValue", and the reset methods restore the default through
 * GDEDataManager.
 */
namespace GameDataEditor
{
    // WARNING:
    // THIS FILE IS AUTO-GENERATED. DO NOT MODIFY.
    // YOUR CHANGES COULD BE OVERWRITTEN AT COMPILE-TIME!

    using System.Collections.Generic;

    public class GDECategoryInfoData : IGDEData
    {
        public GDECategoryInfoData()
        {
            _key = string.Empty;
        }

        public GDECategoryInfoData(string key)
        {
            _key = key;
        }

        private static string hateValueKey = "hateValue";
        private string _hateValue;
        public string hateValue
        {
            get { return _hateValue; }
            set
            {
                if(_hateValue != value)
                {
                    _hateValue = value;
                    GDEDataManager.SetString(_key + "_" + hateValueKey, _hateValue);
                }
            }
        }

        /// <summary>
        /// Dictionary value first, then saved data, since LoadFromSavedData uses the field as its
        /// default. A null dict skips straight to the saved-data read.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
            _key = dataKey;

            if(dict == null)
            {
                LoadFromSavedData(dataKey);
                return;
            }

            dict.TryGetString(hateValueKey, out _hateValue);

            LoadFromSavedData(dataKey);
        }

        public override void LoadFromSavedData(string dataKey)
        {
            _key = dataKey;

            _hateValue = GDEDataManager.GetString(_key + "_" + hateValueKey, _hateValue);
        }

        public void Reset_hateValue()
        {
            GDEDataManager.ResetToDefault(_key, hateValueKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(hateValueKey, out _hateValue);
        }

        /// <summary>
        /// With one setting, ResetAll differs from Reset_hateValue only in reloading through
        /// LoadFromDict, which reruns the saved-data pass and accepts a null dictionary.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, hateValueKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            LoadFromDict(_key, dict);
        }
    }
}
