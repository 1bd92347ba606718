/*
 * Holds one hero-card shop price record of eight integer prices, one per rarity name, kept in step
 * with GDEDataManager. LoadFromDict copies the prices from a record dictionary and then reads
 * saved values under "<record key>_<price name>", passing each dictionary value as the fallback.
 * Every setter writes a changed price back under that composite key. The Reset_ methods and
 * ResetAll restore stored defaults and then re-read the record dictionary into the affected
 * fields. The record key must be set, by constructor or load, before these calls reach the
 * intended entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDEShopHeroCardsProgressData : IGDEData {
        /// <summary>
        /// The static name is the dictionary key and the saved-key suffix: record key "hero" stores
        /// epicPrice under "hero_epicPrice". The suffixes match those of the shop-card price
        /// record, so only the record key keeps the two records' saved entries apart.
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
        /// An empty record key makes early setter writes use keys like "_rarePrice" until a load
        /// replaces the key.
        /// </summary>
        public GDEShopHeroCardsProgressData() {
            _key = string.Empty;
        }
        
        /// <summary>
        /// Prices stay 0 until a load method fills them.
        /// </summary>
        public GDEShopHeroCardsProgressData(string key) {
            _key = key;
        }
        
        public int commonPrice {
            get {
                return _commonPrice;
            }
            set {
                // A write happens only on change. Setting ancientPrice from 500 to 500 stores
                // nothing, while 500 to 650 stores 650 under "<key>_ancientPrice".
                if (_commonPrice != value) {
                    _commonPrice = value;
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
        /// The key is assigned before any read so that the saved-data lookups use dataKey. A null
        /// dict skips to saved data only.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict) {
            _key = dataKey;
            if (dict == null) {
                LoadFromSavedData(dataKey);
                return;
            }
            // Values go into the backing fields through out, so no setter fires and no SetInt call
            // runs during a load. Because out always assigns, a key absent from dict still
            // overwrites the field.
            dict.TryGetInt(commonPriceKey, out _commonPrice);
            dict.TryGetInt(normalPriceKey, out _normalPrice);
            dict.TryGetInt(uncommonPriceKey, out _uncommonPrice);
            dict.TryGetInt(rarePriceKey, out _rarePrice);
            dict.TryGetInt(epicPriceKey, out _epicPrice);
            dict.TryGetInt(legendaryPriceKey, out _legendaryPrice);
            dict.TryGetInt(mythicalPriceKey, out _mythicalPrice);
            dict.TryGetInt(ancientPriceKey, out _ancientPrice);
            // Saved data comes second and receives each dictionary price as its fallback, so the
            // returned saved value replaces what was copied from dict.
            LoadFromSavedData(dataKey);
        }
        
        /// <summary>
        /// Reads all eight prices under "&lt;dataKey&gt;_&lt;price name&gt;", with the in-memory
        /// prices as fallbacks, which are 0 on a fresh instance.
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
        /// The stored value is restored before the dictionary is fetched, so the re-read reflects
        /// the reset. Only _commonPrice is refreshed in memory.
        /// </summary>
        public void Reset_commonPrice()
        {
            GDEDataManager.ResetToDefault(_key, commonPriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // Assigned through out, not through the setter, so the reset is not written back
            // through SetInt.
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
        /// Restores all eight stored prices, then reloads them together through LoadFromDict.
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
            // LoadFromDict reads the fetched dictionary and then saved data. If dict is null it
            // reads saved data alone.
            LoadFromDict(_key, dict);
        }
    }
}
