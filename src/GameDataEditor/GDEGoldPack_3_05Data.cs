/*
 * Keeps one record with the same six fields as GDEFirstTimeData: a visibility flag, three float
 * amounts and two strings. A load call reads the record's dictionary values into the fields and
 * then lets values saved through GDEDataManager replace them. Each saved value is keyed by the
 * record key, an underscore and the field name. Setters save a changed value immediately under
 * that key. Single-field resets and ResetAll reset saved entries and then reread from the
 * dictionary, and ResetAll also reruns the saved-data pass.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDataEditor
{
    public class GDEGoldPack_3_05Data : IGDEData
    {
        public GDEGoldPack_3_05Data()
        {
            _key = string.Empty;
        }

        /// <summary>
        /// The key given here is what setters and resets use until a load call replaces it.
        /// </summary>
        public GDEGoldPack_3_05Data(string key)
        {
            _key = key;
        }
    
        // Attributes
        private static string isVisibleKey = "isVisible";
        private static string priceKey = "price";
        private static string basePriceKey = "basePrice";
        private static string discountKey = "discount";
        private static string itemIdKey = "itemId";
        private static string priceCurrencyKey = "priceCurrency";
    
        
        // Variables
        private bool _isVisible;
        private float _price;
        private float _basePrice;
        private float _discount;
        private string _itemId;
        private string _priceCurrency;
    
        // Properties
    
        public bool isVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if(_isVisible != value)
                {
                    _isVisible = value;
                    // With record key packB, setting isVisible to false when it was true saves
                    // under packB_isVisible.
                    GDEDataManager.SetBool(_key + "_" + isVisibleKey, _isVisible);
                }
            }
        }
    
        public float price
        {
            get
            {
                return _price;
            }
            set
            {
                // The float comparison is exact: setting 1.5 when the field is already 1.5 saves
                // nothing, but any tiny difference writes.
                if(_price != value)
                {
                    _price = value;
                    GDEDataManager.SetFloat(_key + "_" + priceKey, _price);
                }
            }
        }
    
        public float basePrice
        {
            get
            {
                return _basePrice;
            }
            set
            {
                if(_basePrice != value)
                {
                    _basePrice = value;
                    GDEDataManager.SetFloat(_key + "_" + basePriceKey, _basePrice);
                }
            }
        }
    
        public float discount
        {
            get
            {
                return _discount;
            }
            set
            {
                if(_discount != value)
                {
                    _discount = value;
                    // Stored as given, with no range check, so discount is not tied to price or
                    // basePrice here.
                    GDEDataManager.SetFloat(_key + "_" + discountKey, _discount);
                }
            }
        }
    
        public string itemId
        {
            get
            {
                return _itemId;
            }
            set
            {
                if(_itemId != value)
                {
                    _itemId = value;
                    GDEDataManager.SetString(_key + "_" + itemIdKey, _itemId);
                }
            }
        }
    
        public string priceCurrency
        {
            get
            {
                return _priceCurrency;
            }
            set
            {
                // Equal currency strings compare equal by value, so reassigning the same text
                // causes no write.
                if(_priceCurrency != value)
                {
                    _priceCurrency = value;
                    GDEDataManager.SetString(_key + "_" + priceCurrencyKey, _priceCurrency);
                }
            }
        }
    
    
    
        // Functions
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
			_key = dataKey;
			
			// No dictionary means no defaults to read, so only saved values are loaded over the
			// current fields.
			if(dict == null)
			{
				LoadFromSavedData(dataKey);
				return;
			}
    
            dict.TryGetBool(isVisibleKey, out _isVisible);
    
            // Every TryGet here writes its out field, so a key missing from the dictionary still
            // changes the field.
            dict.TryGetFloat(priceKey, out _price);
    
            dict.TryGetFloat(basePriceKey, out _basePrice);
    
            dict.TryGetFloat(discountKey, out _discount);
    
            dict.TryGetString(itemIdKey, out _itemId);
    
            dict.TryGetString(priceCurrencyKey, out _priceCurrency);
    
    
			// Runs last so that saved values win; for example, dictionary basePrice 10 with saved
			// basePrice 8 leaves 8.
			LoadFromSavedData(dataKey);
        }
    
        public override void LoadFromSavedData(string dataKey)
        {
			// Sets the key again because this method can also be called on its own, not only from
			// LoadFromDict.
			_key = dataKey;
			
			_isVisible = GDEDataManager.GetBool(_key + "_" + isVisibleKey, _isVisible);
    
			_price = GDEDataManager.GetFloat(_key + "_" + priceKey, _price);
    
			_basePrice = GDEDataManager.GetFloat(_key + "_" + basePriceKey, _basePrice);
    
			_discount = GDEDataManager.GetFloat(_key + "_" + discountKey, _discount);
    
			_itemId = GDEDataManager.GetString(_key + "_" + itemIdKey, _itemId);
    
			_priceCurrency = GDEDataManager.GetString(_key + "_" + priceCurrencyKey, _priceCurrency);
    
        }
    
        
        #region Reset Functions
        public void Reset_isVisible()
        {
            GDEDataManager.ResetToDefault(_key, isVisibleKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetBool(isVisibleKey, out _isVisible);
    
        }
        
        public void Reset_price()
        {
            // Resets the saved price before refetching the dictionary, then takes price from it;
            // the saved-data pass is skipped.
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
            
			// Only itemId changes here; the other five fields keep their values.
			dict.TryGetString(itemIdKey, out _itemId);
    
        }
        
        public void Reset_priceCurrency()
        {
            GDEDataManager.ResetToDefault(_key, priceCurrencyKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            
			dict.TryGetString(priceCurrencyKey, out _priceCurrency);
    
        }
        
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, itemIdKey);
            GDEDataManager.ResetToDefault(_key, priceKey);
            GDEDataManager.ResetToDefault(_key, basePriceKey);
            GDEDataManager.ResetToDefault(_key, discountKey);
            GDEDataManager.ResetToDefault(_key, priceCurrencyKey);
            GDEDataManager.ResetToDefault(_key, isVisibleKey);
            
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // Passing the freshly fetched dictionary rereads all six fields and then reruns the
            // saved-data pass over them.
            LoadFromDict(_key, dict);
        }
        #endregion
    }
}
