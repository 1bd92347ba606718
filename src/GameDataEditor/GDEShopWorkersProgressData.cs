/*
 * Holds one worker-progress entry's integer price as an IGDEData record. The setter stores a
 * changed price under "<key>_price" through GDEDataManager. The load methods refresh the cached
 * field from a definition dictionary first and saved data second, and the reset methods reset the
 * store before rereading.
 */
using System.Collections.Generic;
using System;

namespace GameDataEditor
{
    [System.Serializable]
    public class GDEShopWorkersProgressData : IGDEData
    {
        public GDEShopWorkersProgressData()
        {
            _key = string.Empty;
        }

        public GDEShopWorkersProgressData( string key )
        {
            _key = key;
        }

        public int price
        {
            set {
                if (_price != value) {
					_price = value;
					GDEDataManager.SetInt(_key + "_" + priceKey, _price) ;
                }
            }
            get { return _price; }
        }

        private int _price;

        private static string priceKey = "price";

        public override void LoadFromDict( string dataKey, Dictionary< string, object > dict )
        {
            _key = dataKey;
            // if dict is null, just try to load data
            if (dict == null) {
                LoadFromSavedData(dataKey);
                return;
            }

			// Seeds price from the definition dictionary before the saved-data lookup below.
			dict.TryGetInt( priceKey, out _price );
            LoadFromSavedData(dataKey);
        }

        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
			 // The seeded price is passed as the fallback to GetInt, so a value saved under
			 // "<key>_price" takes its place.
			 _price = GDEDataManager.GetInt( _key + "_" + priceKey, _price);
        }

        /// <summary>
        /// Reloads price from the dictionary returned after the reset, bypassing the setter's
        /// write-back.
        /// </summary>
        public void Reset_price()
        {
			GDEDataManager.ResetToDefault( _key, priceKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetInt( priceKey, out _price );
        }

        public void ResetAll()
        {
			GDEDataManager.ResetToDefault( _key,  priceKey );

            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			LoadFromDict( _key, dict );
        }
    }
}
