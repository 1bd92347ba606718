/*
 * Holds one shop item's fourteen values (two ints, one float, eleven strings) as an IGDEData
 * record tied to a key in GDEDataManager. LoadFromDict seeds the fields from a definition
 * dictionary. It then calls LoadFromSavedData, which looks up each value saved under
 * "<key>_<field>" and passes the seeded value as the fallback. Each property setter writes a
 * changed value back through GDEDataManager under that same composite key, so the key must be set
 * before any property is assigned. The Reset methods ask GDEDataManager to restore defaults and
 * then reread fields from the dictionary it returns.
 */
using System.Collections.Generic;
using System;

namespace GameDataEditor
{
    [System.Serializable]
    public class GDEShopItemsData : IGDEData
    {
        /// <summary>
        /// Leaves the key empty; LoadFromDict or LoadFromSavedData assigns the real one, and
        /// setters used before that write under a key with no record prefix.
        /// </summary>
        public GDEShopItemsData()
        {
            _key = string.Empty;
        }

        /// <summary>
        /// Binds to a record key without loading anything, so fields keep their type defaults (0,
        /// 0f, null) until a Load method runs.
        /// </summary>
        public GDEShopItemsData( string key )
        {
            _key = key;
        }

        /// <summary>
        /// The setter calls SetInt only when the value changes, so repeating the same number costs
        /// no store call; with key "shopA" the saved key is "shopA_cardCount".
        /// </summary>
        public int cardCount
        {
            set {
                if (_cardCount != value) {
					_cardCount = value;
					GDEDataManager.SetInt(_key + "_" + cardCountKey, _cardCount) ;
                }
            }
            get { return _cardCount; }
        }

        /// <summary>
        /// Same write-on-change pattern as cardCount, stored as an int under
        /// "&lt;key&gt;_resourceValue".
        /// </summary>
        public int resourceValue
        {
            set {
                if (_resourceValue != value) {
					_resourceValue = value;
					GDEDataManager.SetInt(_key + "_" + resourceValueKey, _resourceValue) ;
                }
            }
            get { return _resourceValue; }
        }

        /// <summary>
        /// Compared with exact float inequality, so a value that differs only in its last bit still
        /// triggers a SetFloat write.
        /// </summary>
        public float workTimeInSeconds
        {
            set {
                if (_workTimeInSeconds != value) {
					_workTimeInSeconds = value;
					GDEDataManager.SetFloat(_key + "_" + workTimeInSecondsKey, _workTimeInSeconds) ;
                }
            }
            get { return _workTimeInSeconds; }
        }

        /// <summary>
        /// String setters compare by value with !=, so assigning an equal string held in a
        /// different instance writes nothing, and setting null when the field is already null also
        /// writes nothing.
        /// </summary>
        public string itemId
        {
            set {
                if (_itemId != value) {
					_itemId = value;
					GDEDataManager.SetString(_key + "_" + itemIdKey, _itemId) ;
                }
            }
            get { return _itemId; }
        }

        public string bundleIds
        {
            set {
                if (_bundleIds != value) {
					_bundleIds = value;
					GDEDataManager.SetString(_key + "_" + bundleIdsKey, _bundleIds) ;
                }
            }
            get { return _bundleIds; }
        }

        public string itemType
        {
            set {
                if (_itemType != value) {
					_itemType = value;
					GDEDataManager.SetString(_key + "_" + itemTypeKey, _itemType) ;
                }
            }
            get { return _itemType; }
        }

        public string packSize
        {
            set {
                if (_packSize != value) {
					_packSize = value;
					GDEDataManager.SetString(_key + "_" + packSizeKey, _packSize) ;
                }
            }
            get { return _packSize; }
        }

        public string itemName
        {
            set {
                if (_itemName != value) {
					_itemName = value;
					GDEDataManager.SetString(_key + "_" + itemNameKey, _itemName) ;
                }
            }
            get { return _itemName; }
        }

        public string appStoreId
        {
            set {
                if (_appStoreId != value) {
					_appStoreId = value;
					GDEDataManager.SetString(_key + "_" + appStoreIdKey, _appStoreId) ;
                }
            }
            get { return _appStoreId; }
        }

        public string googlePlayId
        {
            set {
                if (_googlePlayId != value) {
					_googlePlayId = value;
					GDEDataManager.SetString(_key + "_" + googlePlayIdKey, _googlePlayId) ;
                }
            }
            get { return _googlePlayId; }
        }

        public string steamId
        {
            set {
                if (_steamId != value) {
					_steamId = value;
					GDEDataManager.SetString(_key + "_" + steamIdKey, _steamId) ;
                }
            }
            get { return _steamId; }
        }

        public string cardCodeName
        {
            set {
                if (_cardCodeName != value) {
					_cardCodeName = value;
					GDEDataManager.SetString(_key + "_" + cardCodeNameKey, _cardCodeName) ;
                }
            }
            get { return _cardCodeName; }
        }

        public string chestCodeName
        {
            set {
                if (_chestCodeName != value) {
					_chestCodeName = value;
					GDEDataManager.SetString(_key + "_" + chestCodeNameKey, _chestCodeName) ;
                }
            }
            get { return _chestCodeName; }
        }

        public string resourceCurrency
        {
            set {
                if (_resourceCurrency != value) {
					_resourceCurrency = value;
					GDEDataManager.SetString(_key + "_" + resourceCurrencyKey, _resourceCurrency) ;
                }
            }
            get { return _resourceCurrency; }
        }

        /// <summary>
        /// In-memory cache of the record; getters return only these fields and never read
        /// GDEDataManager.
        /// </summary>
        private int _cardCount;
        private int _resourceValue;
        private float _workTimeInSeconds;
        private string _itemId;
        private string _bundleIds;
        private string _itemType;
        private string _packSize;
        private string _itemName;
        private string _appStoreId;
        private string _googlePlayId;
        private string _steamId;
        private string _cardCodeName;
        private string _chestCodeName;
        private string _resourceCurrency;

        /// <summary>
        /// Each name serves both as the key in the definition dictionary and as the suffix of the
        /// saved-data key, so renaming one changes where existing saved values are found.
        /// </summary>
        private static string cardCountKey = "cardCount";
        private static string resourceValueKey = "resourceValue";
        private static string workTimeInSecondsKey = "workTimeInSeconds";
        private static string itemIdKey = "itemId";
        private static string bundleIdsKey = "bundleIds";
        private static string itemTypeKey = "itemType";
        private static string packSizeKey = "packSize";
        private static string itemNameKey = "itemName";
        private static string appStoreIdKey = "appStoreId";
        private static string googlePlayIdKey = "googlePlayId";
        private static string steamIdKey = "steamId";
        private static string cardCodeNameKey = "cardCodeName";
        private static string chestCodeNameKey = "chestCodeName";
        private static string resourceCurrencyKey = "resourceCurrency";

        public override void LoadFromDict( string dataKey, Dictionary< string, object > dict )
        {
            // The key is assigned first so the saved-data lookup below, and any later setter call,
            // target this record.
            _key = dataKey;
            // if dict is null, just try to load data
            if (dict == null) {
                LoadFromSavedData(dataKey);
                return;
            }

			// Seeds the backing fields directly through out parameters, so loading triggers none
			// of the setters' Set calls.
			dict.TryGetInt( cardCountKey, out _cardCount );
			dict.TryGetInt( resourceValueKey, out _resourceValue );
			dict.TryGetFloat( workTimeInSecondsKey, out _workTimeInSeconds );
			dict.TryGetString( itemIdKey, out _itemId );
			dict.TryGetString( bundleIdsKey, out _bundleIds );
			dict.TryGetString( itemTypeKey, out _itemType );
			dict.TryGetString( packSizeKey, out _packSize );
			dict.TryGetString( itemNameKey, out _itemName );
			dict.TryGetString( appStoreIdKey, out _appStoreId );
			dict.TryGetString( googlePlayIdKey, out _googlePlayId );
			dict.TryGetString( steamIdKey, out _steamId );
			dict.TryGetString( cardCodeNameKey, out _cardCodeName );
			dict.TryGetString( chestCodeNameKey, out _chestCodeName );
			dict.TryGetString( resourceCurrencyKey, out _resourceCurrency );
            // Runs after seeding so a value saved for this key can replace the definition value;
            // the seeded value is what GetInt, GetFloat and GetString receive as the fallback.
            LoadFromSavedData(dataKey);
        }

        /// <summary>
        /// Can be called on its own to refresh from saved data; each field's current value is
        /// passed as the fallback, so on a fresh instance ints pass 0 and strings pass null.
        /// </summary>
        public override void LoadFromSavedData( string dataKey )
        {
            _key = dataKey;
			 _cardCount = GDEDataManager.GetInt( _key + "_" + cardCountKey, _cardCount);
			_resourceValue = GDEDataManager.GetInt( _key + "_" + resourceValueKey, _resourceValue);
			_workTimeInSeconds = GDEDataManager.GetFloat( _key + "_" + workTimeInSecondsKey, _workTimeInSeconds);
			_itemId = GDEDataManager.GetString( _key + "_" + itemIdKey, _itemId);
			_bundleIds = GDEDataManager.GetString( _key + "_" + bundleIdsKey, _bundleIds);
			_itemType = GDEDataManager.GetString( _key + "_" + itemTypeKey, _itemType);
			_packSize = GDEDataManager.GetString( _key + "_" + packSizeKey, _packSize);
			_itemName = GDEDataManager.GetString( _key + "_" + itemNameKey, _itemName);
			_appStoreId = GDEDataManager.GetString( _key + "_" + appStoreIdKey, _appStoreId);
			_googlePlayId = GDEDataManager.GetString( _key + "_" + googlePlayIdKey, _googlePlayId);
			_steamId = GDEDataManager.GetString( _key + "_" + steamIdKey, _steamId);
			_cardCodeName = GDEDataManager.GetString( _key + "_" + cardCodeNameKey, _cardCodeName);
			_chestCodeName = GDEDataManager.GetString( _key + "_" + chestCodeNameKey, _chestCodeName);
			_resourceCurrency = GDEDataManager.GetString( _key + "_" + resourceCurrencyKey, _resourceCurrency);
        }

        /// <summary>
        /// Asks GDEDataManager to reset this one field, then fetches the record's dictionary and
        /// reloads only cardCount from it. The out parameter writes the backing field directly, so
        /// the setter's write-back is skipped.
        /// </summary>
        public void Reset_cardCount()
        {
			GDEDataManager.ResetToDefault( _key, cardCountKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetInt( cardCountKey, out _cardCount );
        }

        /// <summary>
        /// Same reset-then-reread sequence as Reset_cardCount, applied only to resourceValue.
        /// </summary>
        public void Reset_resourceValue()
        {
			GDEDataManager.ResetToDefault( _key, resourceValueKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetInt( resourceValueKey, out _resourceValue );
        }

        /// <summary>
        /// Float counterpart of Reset_cardCount, rereading the value with TryGetFloat.
        /// </summary>
        public void Reset_workTimeInSeconds()
        {
			GDEDataManager.ResetToDefault( _key, workTimeInSecondsKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat( workTimeInSecondsKey, out _workTimeInSeconds );
        }

        /// <summary>
        /// String fields reset the same way; every other field keeps its in-memory value.
        /// </summary>
        public void Reset_itemId()
        {
			GDEDataManager.ResetToDefault( _key, itemIdKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( itemIdKey, out _itemId );
        }

        public void Reset_bundleIds()
        {
			GDEDataManager.ResetToDefault( _key, bundleIdsKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( bundleIdsKey, out _bundleIds );
        }

        public void Reset_itemType()
        {
			GDEDataManager.ResetToDefault( _key, itemTypeKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( itemTypeKey, out _itemType );
        }

        public void Reset_packSize()
        {
			GDEDataManager.ResetToDefault( _key, packSizeKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( packSizeKey, out _packSize );
        }

        public void Reset_itemName()
        {
			GDEDataManager.ResetToDefault( _key, itemNameKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( itemNameKey, out _itemName );
        }

        public void Reset_appStoreId()
        {
			GDEDataManager.ResetToDefault( _key, appStoreIdKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( appStoreIdKey, out _appStoreId );
        }

        public void Reset_googlePlayId()
        {
			GDEDataManager.ResetToDefault( _key, googlePlayIdKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( googlePlayIdKey, out _googlePlayId );
        }

        public void Reset_steamId()
        {
			GDEDataManager.ResetToDefault( _key, steamIdKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( steamIdKey, out _steamId );
        }

        public void Reset_cardCodeName()
        {
			GDEDataManager.ResetToDefault( _key, cardCodeNameKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( cardCodeNameKey, out _cardCodeName );
        }

        public void Reset_chestCodeName()
        {
			GDEDataManager.ResetToDefault( _key, chestCodeNameKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( chestCodeNameKey, out _chestCodeName );
        }

        public void Reset_resourceCurrency()
        {
			GDEDataManager.ResetToDefault( _key, resourceCurrencyKey );
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString( resourceCurrencyKey, out _resourceCurrency );
        }

        /// <summary>
        /// Resets all fourteen fields, then reloads the whole record. The resets run before the
        /// reload so that LoadFromSavedData, which LoadFromDict calls, reads the store after every
        /// reset.
        /// </summary>
        public void ResetAll()
        {
			GDEDataManager.ResetToDefault( _key,  itemIdKey );
			GDEDataManager.ResetToDefault( _key,  bundleIdsKey );
			GDEDataManager.ResetToDefault( _key,  itemTypeKey );
			GDEDataManager.ResetToDefault( _key,  packSizeKey );
			GDEDataManager.ResetToDefault( _key,  itemNameKey );
			GDEDataManager.ResetToDefault( _key,  appStoreIdKey );
			GDEDataManager.ResetToDefault( _key,  googlePlayIdKey );
			GDEDataManager.ResetToDefault( _key,  steamIdKey );
			GDEDataManager.ResetToDefault( _key,  cardCodeNameKey );
			GDEDataManager.ResetToDefault( _key,  cardCountKey );
			GDEDataManager.ResetToDefault( _key,  chestCodeNameKey );
			GDEDataManager.ResetToDefault( _key,  workTimeInSecondsKey );
			GDEDataManager.ResetToDefault( _key,  resourceCurrencyKey );
			GDEDataManager.ResetToDefault( _key,  resourceValueKey );

            // If Get yields a null dictionary, LoadFromDict skips seeding and loads from saved
            // data alone.
            Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			LoadFromDict( _key, dict );
        }
    }
}
