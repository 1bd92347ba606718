/*
 * Holds chat-message settings for one record: one int and three float settings. Values come first
 * from a definition dictionary via LoadFromDict, then from GDEDataManager's saved data under
 * record key + "_" + setting name. Setters save a changed value at once, and the Reset methods
 * restore one or all settings to default and reread them. The record key must be set by a
 * constructor or load call before setters and resets, because every saved key is built from it.
 */
namespace GameDataEditor
{
    // WARNING:
    // THIS FILE IS AUTO-GENERATED. DO NOT MODIFY.
    // YOUR CHANGES COULD BE OVERWRITTEN AT COMPILE-TIME!

    using System.Collections.Generic;

    public class GDEChatMessageSettingsData : IGDEData
    {
        public GDEChatMessageSettingsData()
        {
            _key = string.Empty;
        }

        /// <summary>
        /// Sets only the key; the four fields stay 0 or 0f until a load method runs.
        /// </summary>
        public GDEChatMessageSettingsData(string key)
        {
            _key = key;
        }

        /// <summary>
        /// Static name used both as the dictionary lookup key and as the saved-key suffix: record
        /// key "Chat" gives "Chat_banStackMessageAmount".
        /// </summary>
        private static string banStackMessageAmountKey = "banStackMessageAmount";
        private int _banStackMessageAmount;
        public int banStackMessageAmount
        {
            get { return _banStackMessageAmount; }
            set
            {
                // Writes through SetInt only when the value changes; reassigning the same count
                // sends nothing to GDEDataManager.
                if(_banStackMessageAmount != value)
                {
                    _banStackMessageAmount = value;
                    GDEDataManager.SetInt(_key + "_" + banStackMessageAmountKey, _banStackMessageAmount);
                }
            }
        }
        private static string stackMessageTimeInSecKey = "stackMessageTimeInSec";
        private float _stackMessageTimeInSec;
        public float stackMessageTimeInSec
        {
            get { return _stackMessageTimeInSec; }
            set
            {
                // Exact float comparison: setting 5f when it is already 5f writes nothing, while
                // changing it to 5.5f writes through SetFloat.
                if(_stackMessageTimeInSec != value)
                {
                    _stackMessageTimeInSec = value;
                    GDEDataManager.SetFloat(_key + "_" + stackMessageTimeInSecKey, _stackMessageTimeInSec);
                }
            }
        }
        private static string banStackMessageTimeInSecKey = "banStackMessageTimeInSec";
        private float _banStackMessageTimeInSec;
        public float banStackMessageTimeInSec
        {
            get { return _banStackMessageTimeInSec; }
            set
            {
                if(_banStackMessageTimeInSec != value)
                {
                    _banStackMessageTimeInSec = value;
                    GDEDataManager.SetFloat(_key + "_" + banStackMessageTimeInSecKey, _banStackMessageTimeInSec);
                }
            }
        }
        private static string banTimeInSecKey = "banTimeInSec";
        private float _banTimeInSec;
        public float banTimeInSec
        {
            get { return _banTimeInSec; }
            set
            {
                if(_banTimeInSec != value)
                {
                    _banTimeInSec = value;
                    GDEDataManager.SetFloat(_key + "_" + banTimeInSecKey, _banTimeInSec);
                }
            }
        }

        /// <summary>
        /// Loads the dictionary values first, then calls LoadFromSavedData, which passes those
        /// values as defaults. Reversing the two steps would let dictionary values overwrite what
        /// was read from saved data.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
            _key = dataKey;

            if(dict == null)
            {
                LoadFromSavedData(dataKey);
                return;
            }

            // TryGet fills each field through an out parameter, so a field is overwritten even
            // when its key is missing from dict.
            dict.TryGetInt(banStackMessageAmountKey, out _banStackMessageAmount);
            dict.TryGetFloat(stackMessageTimeInSecKey, out _stackMessageTimeInSec);
            dict.TryGetFloat(banStackMessageTimeInSecKey, out _banStackMessageTimeInSec);
            dict.TryGetFloat(banTimeInSecKey, out _banTimeInSec);

            LoadFromSavedData(dataKey);
        }

        public override void LoadFromSavedData(string dataKey)
        {
            _key = dataKey;

            // Example: with record key "Chat" and 3 from the dictionary, GetInt is asked for
            // "Chat_banStackMessageAmount" with 3 as the default.
            _banStackMessageAmount = GDEDataManager.GetInt(_key + "_" + banStackMessageAmountKey, _banStackMessageAmount);
            _stackMessageTimeInSec = GDEDataManager.GetFloat(_key + "_" + stackMessageTimeInSecKey, _stackMessageTimeInSec);
            _banStackMessageTimeInSec = GDEDataManager.GetFloat(_key + "_" + banStackMessageTimeInSecKey, _banStackMessageTimeInSec);
            _banTimeInSec = GDEDataManager.GetFloat(_key + "_" + banTimeInSecKey, _banTimeInSec);
        }

        /// <summary>
        /// Resets the stored default, then copies the value from the dictionary returned by
        /// GDEDataManager.Get straight into the field. This bypasses the setter, so no write
        /// follows and LoadFromSavedData is not consulted.
        /// </summary>
        public void Reset_banStackMessageAmount()
        {
            GDEDataManager.ResetToDefault(_key, banStackMessageAmountKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(banStackMessageAmountKey, out _banStackMessageAmount);
        }

        public void Reset_stackMessageTimeInSec()
        {
            GDEDataManager.ResetToDefault(_key, stackMessageTimeInSecKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(stackMessageTimeInSecKey, out _stackMessageTimeInSec);
        }

        public void Reset_banStackMessageTimeInSec()
        {
            GDEDataManager.ResetToDefault(_key, banStackMessageTimeInSecKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(banStackMessageTimeInSecKey, out _banStackMessageTimeInSec);
        }

        public void Reset_banTimeInSec()
        {
            GDEDataManager.ResetToDefault(_key, banTimeInSecKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(banTimeInSecKey, out _banTimeInSec);
        }

        /// <summary>
        /// Resets all four settings, then reloads through LoadFromDict. That also reruns the
        /// saved-data pass, and falls back to saved data alone if Get returns no dictionary.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, stackMessageTimeInSecKey);
            GDEDataManager.ResetToDefault(_key, banStackMessageTimeInSecKey);
            GDEDataManager.ResetToDefault(_key, banStackMessageAmountKey);
            GDEDataManager.ResetToDefault(_key, banTimeInSecKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            LoadFromDict(_key, dict);
        }
    }
}
