/*
 * Keeps the shop's single promotionGroup string as an IGDEData record, loaded and written back
 * like the other GDE records. LoadFromDict seeds it from a definition dictionary, and
 * LoadFromSavedData then looks up the value saved under "<key>_promotionGroup", passing the seeded
 * string as the fallback. The setter writes back only when the string differs.
 */
using System.Collections.Generic;
using System;

namespace GameDataEditor
{
    [System.Serializable]
    public class GDEShopSettingsData : IGDEData
    {
        public GDEShopSettingsData()
        {
            _key = string.Empty;
        }

        public GDEShopSettingsData( string key )
        {
            _key = key;
        }

        public string promotionGroup
        {
            set {
                if (_promotionGroup != value) {
					_promotionGroup = value;
					GDEDataManager.SetString(_key + "_" + promotionGroupKey, _promotionGroup) ;
                }
            }
            get { return _promotionGroup; }
        }

        private string _promotionGroup;

        private static string promotionGroupKey = "promotionGroup";

        /// <summary>
        /// A null dictionary skips seeding and loads saved data alone, with the current field
        /// passed as fallback.
        /// </summary>
        public override void LoadFromDict( string dataKey, Dictionary< string, object > dict )
        {
            _key = dataKey;
            // if dict is null, just try to load data
            if (dict == null) {
                LoadFromSavedData(dataKey);
                return;
            }

			dict.TryGetString( promotionGroupKey, out _promotionGroup );
            LoadFromSavedData(dataKey);
        }

        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
			_promotionGroup = GDEDataManager.GetString( _key + "_" + promotionGroupKey, _promotionGroup);
        }

        /// <summary>
        /// Rereads only promotionGroup from the dictionary returned after the reset, writing the
        /// backing field directly rather than through the setter.
        /// </summary>
        public void Reset_promotionGroup()
        {
			GDEDataManager.ResetToDefault( _key, promotionGroupKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( promotionGroupKey, out _promotionGroup );
        }

        /// <summary>
        /// The reset runs before the reload so the saved-data lookup reads the store after it.
        /// </summary>
        public void ResetAll()
        {
			GDEDataManager.ResetToDefault( _key,  promotionGroupKey );

            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			LoadFromDict( _key, dict );
        }
    }
}
