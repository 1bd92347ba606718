/*
 * Keeps one keyed record of two float prices and a string product id in step with GDEDataManager.
 * LoadFromDict fills the fields from a dictionary and then lets LoadFromSavedData overlay values
 * stored under per-field keys, and the setters write changes back under those same keys. The Reset
 * methods restore stored entries to their defaults and re-read them, and ResetAll does this for
 * all three fields through LoadFromDict.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEIAP_SteamData : IGDEData
    {
        /// <summary>
        /// These names serve as lookup keys in the dictionary and as suffixes of storage keys; for
        /// a record keyed "Gold", priceEUR is stored under "Gold_priceEUR".
        /// </summary>
        private static string priceEURKey = "priceEUR";
		private static string priceUSDKey = "priceUSD";
		private static string productIdKey = "productId";

		private float _priceEUR;
		private float _priceUSD;
		private string _productId;

        public GDEIAP_SteamData()
        {
            _key = string.Empty;
        }
        public GDEIAP_SteamData(string key) { _key = key; }

        public float priceEUR
		{
			get { return _priceEUR; }
			set 
			{
			    // Writes through to GDEDataManager only when the value changes, so assigning the
			    // current value stores nothing; float NaN never equals itself, so assigning NaN
			    // writes every time.
			    if (_priceEUR != value)
			    {
			        _priceEUR = value; GDEDataManager.SetFloat( _key + "_" + priceEURKey, _priceEUR);
			    }
			}
		}
        public float priceUSD
		{
			get { return _priceUSD; }
			set 
			{
			    if (_priceUSD != value)
			    {
			        _priceUSD = value; GDEDataManager.SetFloat( _key + "_" + priceUSDKey, _priceUSD);
			    }
			}
		}
        public string productId
		{
			get { return _productId; }
			set 
			{
			    if (_productId != value)
			    {
			        _productId = value; GDEDataManager.SetString( _key + "_" + productIdKey, _productId);
			    }
			}
		}

        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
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
				dict.TryGetFloat(priceEURKey, out _priceEUR);
				dict.TryGetFloat(priceUSDKey, out _priceUSD);
				dict.TryGetString(productIdKey, out _productId);
				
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
            _key = dataKey;
			
			// Each read passes the field's current value as the second argument, which on the
			// LoadFromDict path is the value just taken from the dictionary.
			_priceEUR = GDEDataManager.GetFloat(_key + "_" + priceEURKey, _priceEUR);
			_priceUSD = GDEDataManager.GetFloat(_key + "_" + priceUSDKey, _priceUSD);
			_productId = GDEDataManager.GetString(_key + "_" + productIdKey, _productId);
        }

        public void Reset_priceEUR() 
       	{
       		GDEDataManager.ResetToDefault( _key, priceEURKey );

       		// After the stored entry is reset, the field is refreshed from the dictionary Get
       		// returns for _key, not from the per-field saved key.
       		Dictionary<string, object> dict;
       		GDEDataManager.Get(_key, out dict);
       		dict.TryGetFloat(priceEURKey, out _priceEUR);
       	}
        public void Reset_priceUSD() 
       	{
       		GDEDataManager.ResetToDefault( _key, priceUSDKey );

       		Dictionary<string, object> dict;
       		GDEDataManager.Get(_key, out dict);
       		dict.TryGetFloat(priceUSDKey, out _priceUSD);
       	}
        public void Reset_productId() 
       	{
       		GDEDataManager.ResetToDefault( _key, productIdKey );

       		Dictionary<string, object> dict;
       		GDEDataManager.Get(_key, out dict);
       		dict.TryGetString(productIdKey, out _productId);
       	}

		public void ResetAll()
   		{
   			GDEDataManager.ResetToDefault( _key, productIdKey );
   			GDEDataManager.ResetToDefault( _key, priceEURKey );
   			GDEDataManager.ResetToDefault( _key, priceUSDKey );

			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			// LoadFromDict reloads all three fields from this dictionary and then runs
			// LoadFromSavedData as well, a step the single-field resets do not take.
			LoadFromDict(_key, dict);
		}
    }
}
