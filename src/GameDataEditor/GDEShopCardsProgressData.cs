/*
 * Holds one shop price record of eight integer prices, one per rarity name, and keeps them in step
 * with GDEDataManager. LoadFromDict copies prices from the record dictionary and then overlays
 * values read by LoadFromSavedData, which looks up "<record key>_<price name>". Each setter writes
 * a changed price back under that same composite key. The Reset_ methods restore one stored price
 * and re-read it from a freshly fetched record dictionary, while ResetAll restores all eight and
 * reloads through LoadFromDict.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEShopCardsProgressData : IGDEData {
        /// <summary>
        /// Each static name is both the dictionary key and the saved-key suffix: record key "shop"
        /// stores rarePrice under "shop_rarePrice". The composite key does not include the class
        /// name, so two records sharing one key share these saved entries.
        /// </summary>
        private static string commonPriceKey = "commonPrice";
        private int _commonPrice;
        private static string normalPriceKey = "normalPrice";
        private int _normalPrice;
        private static string uncommonPriceKey = "uncommonPrice";
        private int _uncommonPrice;
        private static string rarePriceKey = "rarePrice";
        private int _rarePrice;
        private static string epicPriceKey = "epicPrice";
        private int _epicPrice;
        private static string legendaryPriceKey = "legendaryPrice";
        private int _legendaryPrice;
        private static string mythicalPriceKey = "mythicalPrice";
        private int _mythicalPrice;
        private static string ancientPriceKey = "ancientPrice";
        private int _ancientPrice;
        
        /// <summary>
        /// With no record key, writes land under keys like "_commonPrice" until a load supplies the
        /// key.
        /// </summary>
        public GDEShopCardsProgressData() {
            _key = string.Empty;
        }
        
        /// <summary>
        /// Prices start at 0 here until LoadFromDict or LoadFromSavedData fills them.
        /// </summary>
        public GDEShopCardsProgressData(string key) {
            _key = key;
        }
        
        public int commonPrice {
            get {
                return _commonPrice;
            }
            set {
                // An unchanged price is not written. Setting commonPrice from 100 to 120 stores
                // 120 under "<key>_commonPrice", and setting 120 again does nothing.
                if (_commonPrice != value) {
                    _commonPrice = value;
                    // The composite key is rebuilt from the current _key on every write, so it
                    // follows whichever record was loaded last.
                    GDEDataManager.SetInt(_key + "_" + commonPriceKey, _commonPrice);
                }
            }
        }
        
        public int normalPrice {
            get {
                return _normalPrice;
            }
            set {
                if (_normalPrice != value) {
                    _normalPrice = value;
                    GDEDataManager.SetInt(_key + "_" + normalPriceKey, _normalPrice);
                }
            }
        }
        
        public int uncommonPrice {
            get {
                return _uncommonPrice;
            }
            set {
                if (_uncommonPrice != value) {
                    _uncommonPrice = value;
                    GDEDataManager.SetInt(_key + "_" + uncommonPriceKey, _uncommonPrice);
                }
            }
        }
        
        public int rarePrice {
            get {
                return _rarePrice;
            }
            set {
                if (_rarePrice != value) {
                    _rarePrice = value;
                    GDEDataManager.SetInt(_key + "_" + rarePriceKey, _rarePrice);
                }
            }
        }
        
        public int epicPrice {
            get {
                return _epicPrice;
            }
            set {
                if (_epicPrice != value) {
                    _epicPrice = value;
                    GDEDataManager.SetInt(_key + "_" + epicPriceKey, _epicPrice);
                }
            }
        }
        
        public int legendaryPrice {
            get {
                return _legendaryPrice;
            }
            set {
                if (_legendaryPrice != value) {
                    _legendaryPrice = value;
                    GDEDataManager.SetInt(_key + "_" + legendaryPriceKey, _legendaryPrice);
                }
            }
        }
        
        public int mythicalPrice {
            get {
                return _mythicalPrice;
            }
            set {
                if (_mythicalPrice != value) {
                    _mythicalPrice = value;
                    GDEDataManager.SetInt(_key + "_" + mythicalPriceKey, _mythicalPrice);
                }
            }
        }
        
        public int ancientPrice {
            get {
                return _ancientPrice;
            }
            set {
                if (_ancientPrice != value) {
                    _ancientPrice = value;
                    GDEDataManager.SetInt(_key + "_" + ancientPriceKey, _ancientPrice);
                }
            }
        }
        
        /// <summary>
        /// The record key is set first so that the saved-data reads that follow use it. A null dict
        /// means only saved data is read, with current prices as fallbacks.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict) {
            _key = dataKey;
            if (dict == null) {
                LoadFromSavedData(dataKey);
                return;
            }
            // TryGetInt assigns the backing field directly through out, so no setter runs and
            // nothing is written back. Out arguments are always assigned, so a missing key still
            // replaces the field with whatever the method assigns in that case.
            dict.TryGetInt(commonPriceKey, out _commonPrice);
            dict.TryGetInt(normalPriceKey, out _normalPrice);
            dict.TryGetInt(uncommonPriceKey, out _uncommonPrice);
            dict.TryGetInt(rarePriceKey, out _rarePrice);
            dict.TryGetInt(epicPriceKey, out _epicPrice);
            dict.TryGetInt(legendaryPriceKey, out _legendaryPrice);
            dict.TryGetInt(mythicalPriceKey, out _mythicalPrice);
            dict.TryGetInt(ancientPriceKey, out _ancientPrice);
            // Saved data is read last, and the price taken from the dictionary is passed as its
            // fallback, so the returned saved value replaces it.
            LoadFromSavedData(dataKey);
        }
        
        /// <summary>
        /// Each of the eight prices is read under "&lt;dataKey&gt;_&lt;price name&gt;", with its
        /// current in-memory price as the fallback. On a fresh instance that fallback is 0.
        /// </summary>
        public override void LoadFromSavedData(string dataKey) {
            _key = dataKey;
            _commonPrice = GDEDataManager.GetInt(_key + "_" + commonPriceKey, _commonPrice);
            _normalPrice = GDEDataManager.GetInt(_key + "_" + normalPriceKey, _normalPrice);
            _uncommonPrice = GDEDataManager.GetInt(_key + "_" + uncommonPriceKey, _uncommonPrice);
            _rarePrice = GDEDataManager.GetInt(_key + "_" + rarePriceKey, _rarePrice);
            _epicPrice = GDEDataManager.GetInt(_key + "_" + epicPriceKey, _epicPrice);
            _legendaryPrice = GDEDataManager.GetInt(_key + "_" + legendaryPriceKey, _legendaryPrice);
            _mythicalPrice = GDEDataManager.GetInt(_key + "_" + mythicalPriceKey, _mythicalPrice);
            _ancientPrice = GDEDataManager.GetInt(_key + "_" + ancientPriceKey, _ancientPrice);
        }
        
        /// <summary>
        /// Reset before fetching: the stored commonPrice is restored first, then the dictionary is
        /// fetched and only _commonPrice is re-read from it. Other prices keep their values.
        /// </summary>
        public void Reset_commonPrice()
        {
            GDEDataManager.ResetToDefault(_key, commonPriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // The value is assigned through out, not through the setter, so no SetInt call follows
            // the reset.
            dict.TryGetInt(commonPriceKey, out _commonPrice);
        }
        public void Reset_normalPrice()
        {
            GDEDataManager.ResetToDefault(_key, normalPriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(normalPriceKey, out _normalPrice);
        }
        public void Reset_uncommonPrice()
        {
            GDEDataManager.ResetToDefault(_key, uncommonPriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(uncommonPriceKey, out _uncommonPrice);
        }
        public void Reset_rarePrice()
        {
            GDEDataManager.ResetToDefault(_key, rarePriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(rarePriceKey, out _rarePrice);
        }
        public void Reset_epicPrice()
        {
            GDEDataManager.ResetToDefault(_key, epicPriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(epicPriceKey, out _epicPrice);
        }
        public void Reset_legendaryPrice()
        {
            GDEDataManager.ResetToDefault(_key, legendaryPriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(legendaryPriceKey, out _legendaryPrice);
        }
        public void Reset_mythicalPrice()
        {
            GDEDataManager.ResetToDefault(_key, mythicalPriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(mythicalPriceKey, out _mythicalPrice);
        }
        public void Reset_ancientPrice()
        {
            GDEDataManager.ResetToDefault(_key, ancientPriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(ancientPriceKey, out _ancientPrice);
        }
        
        /// <summary>
        /// Restores the stored value of all eight prices, then LoadFromDict reloads every field,
        /// dictionary first and saved data second.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, commonPriceKey);
            GDEDataManager.ResetToDefault(_key, normalPriceKey);
            GDEDataManager.ResetToDefault(_key, uncommonPriceKey);
            GDEDataManager.ResetToDefault(_key, rarePriceKey);
            GDEDataManager.ResetToDefault(_key, epicPriceKey);
            GDEDataManager.ResetToDefault(_key, legendaryPriceKey);
            GDEDataManager.ResetToDefault(_key, mythicalPriceKey);
            GDEDataManager.ResetToDefault(_key, ancientPriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // If Get leaves dict null, LoadFromDict reads saved data alone, using the prices
            // currently held as fallbacks.
            LoadFromDict(_key, dict);
        }
    }
}
