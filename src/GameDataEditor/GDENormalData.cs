/*
 * Keeps one entry's visibility flag, price, base price, discount, item id and currency in memory
 * and writes each change to GDEDataManager under the entry key, an underscore and the field name.
 * For example, "item1" with price gives "item1_price". LoadFromDict reads a dictionary of field
 * names first and then replaces each field with what GDEDataManager returns for its composite key.
 * The Reset methods reset stored values and re-read from the dictionary GDEDataManager.Get
 * supplies. The price fields are stored independently, and nothing here computes one from another.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
    public class GDENormalData : IGDEData
    {
        private bool _isVisible;
        private float _price;
        private float _basePrice;
        private float _discount;
        private string _itemId;
        private string _priceCurrency;
        private static string isVisibleKey = "isVisible";
        private static string priceKey = "price";
        private static string basePriceKey = "basePrice";
        private static string discountKey = "discount";
        private static string itemIdKey = "itemId";
        private static string priceCurrencyKey = "priceCurrency";
    
        /// <summary>
        /// With the empty key, composite keys become "_price", "_itemId" and so on, until a Load
        /// call assigns a real key.
        /// </summary>
        public GDENormalData()
        {
            // default constructor
            _key = string.Empty;
        }

        public GDENormalData(string key)
        {			
			_key = key;
        }

        public bool isVisible
        {
            get { return _isVisible;}
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    GDEDataManager.SetBool(_key + "_" + isVisibleKey, _isVisible);
                }
            }
        }

        public float price
        {
            get { return _price;}
            set
            {
                // Float != treats NaN as unequal to itself, so assigning NaN always writes. 0.0
                // and -0.0 compare equal, so switching between them writes nothing.
                if (_price != value)
                {
                    _price = value;
                    GDEDataManager.SetFloat(_key + "_" + priceKey, _price);
                }
            }
        }

        public float basePrice
        {
            get { return _basePrice;}
            set
            {
                if (_basePrice != value)
                {
                    _basePrice = value;
                    GDEDataManager.SetFloat(_key + "_" + basePriceKey, _basePrice);
                }
            }
        }

        public float discount
        {
            get { return _discount;}
            set
            {
                if (_discount != value)
                {
                    _discount = value;
                    GDEDataManager.SetFloat(_key + "_" + discountKey, _discount);
                }
            }
        }

        public string itemId
        {
            get { return _itemId;}
            set
            {
                if (_itemId != value)
                {
                    _itemId = value;
                    GDEDataManager.SetString(_key + "_" + itemIdKey, _itemId);
                }
            }
        }

        public string priceCurrency
        {
            get { return _priceCurrency;}
            set
            {
                if (_priceCurrency != value)
                {
                    _priceCurrency = value;
                    GDEDataManager.SetString(_key + "_" + priceCurrencyKey, _priceCurrency);
                }
            }
        }


        /// <summary>
        /// Loads from dict or saved/resource data if the dict is null.
        /// </summary>
        /// <param name="dataKey">Data key.</param>
        /// <param name="dict">Dict.</param>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
            _key = dataKey;

            // With a null dictionary, the current field values are what the saved-data lookup
            // receives.
            if (dict == null)
            {
                LoadFromSavedData(dataKey);
            }
            else
            {
                // Out parameters must be assigned by the callee, so each field is overwritten even
                // when its name is absent from the dictionary.
                dict.TryGetBool(isVisibleKey, out _isVisible);
                dict.TryGetFloat(priceKey, out _price);
                dict.TryGetFloat(basePriceKey, out _basePrice);
                dict.TryGetFloat(discountKey, out _discount);
                dict.TryGetString(itemIdKey, out _itemId);
                dict.TryGetString(priceCurrencyKey, out _priceCurrency);

                // Running this last lets the values GDEDataManager returns replace the dictionary
                // values, which go in as the second argument of each lookup.
                LoadFromSavedData(dataKey);
            }
        }

        public override void LoadFromSavedData(string dataKey)
        {
            // The key is set again because this method can also be called on its own, and every
            // composite key below is built from it.
            _key = dataKey;

            _isVisible = GDEDataManager.GetBool(_key + "_" + isVisibleKey, _isVisible);
            _price = GDEDataManager.GetFloat(_key + "_" + priceKey, _price);
            _basePrice = GDEDataManager.GetFloat(_key + "_" + basePriceKey, _basePrice);
            _discount = GDEDataManager.GetFloat(_key + "_" + discountKey, _discount);
            _itemId = GDEDataManager.GetString(_key + "_" + itemIdKey, _itemId);
            _priceCurrency = GDEDataManager.GetString(_key + "_" + priceCurrencyKey, _priceCurrency);
        }

        //Reset
        public void Reset_isVisible()
        {        
            // Resets one stored value and re-reads only that field from the dictionary for _key.
            // There is no null check on the dictionary and no saved-data lookup.
            GDEDataManager.ResetToDefault(_key, isVisibleKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(isVisibleKey, out _isVisible);
        }

        public void Reset_price()
        {        
            GDEDataManager.ResetToDefault(_key, priceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(priceKey, out _price);
        }

        public void Reset_basePrice()
        {        
            GDEDataManager.ResetToDefault(_key, basePriceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(basePriceKey, out _basePrice);
        }

        public void Reset_discount()
        {        
            GDEDataManager.ResetToDefault(_key, discountKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(discountKey, out _discount);
        }

        public void Reset_itemId()
        {        
            GDEDataManager.ResetToDefault(_key, itemIdKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(itemIdKey, out _itemId);
        }

        public void Reset_priceCurrency()
        {        
            GDEDataManager.ResetToDefault(_key, priceCurrencyKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(priceCurrencyKey, out _priceCurrency);
        }


        /// <summary>
        /// Resets all values to defaults, and saves.
        /// </summary>
        public void ResetAll()
        {
            // All six field keys are reset first, so the one reload below covers every field.
            GDEDataManager.ResetToDefault(_key, itemIdKey);
            GDEDataManager.ResetToDefault(_key, priceKey);
            GDEDataManager.ResetToDefault(_key, basePriceKey);
            GDEDataManager.ResetToDefault(_key, discountKey);
            GDEDataManager.ResetToDefault(_key, priceCurrencyKey);
            GDEDataManager.ResetToDefault(_key, isVisibleKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // If Get supplies null, LoadFromDict falls back to reading saved data only.
            LoadFromDict(_key, dict);
        }
    }
}
