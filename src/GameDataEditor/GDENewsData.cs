/*
 * Holds one news entry's fields in memory and mirrors each change into GDEDataManager under a
 * composite key: the entry key, an underscore, then the field name. For example, "news1" with
 * codeName gives "news1_codeName". LoadFromDict fills the fields from a dictionary keyed by field
 * name, then calls LoadFromSavedData, which replaces each field with whatever GDEDataManager
 * returns for its composite key. Setters write through only when the value actually changes. The
 * Reset_ methods and ResetAll call GDEDataManager.ResetToDefault and then re-read from the
 * dictionary that GDEDataManager.Get supplies for the same key.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
    /// <summary>
    /// The instance is identified by the _key field it inherits from the IGDEData base class, and
    /// every storage read and write below is scoped by it. Assigning a new key through a Load call
    /// therefore redirects all later setter writes and resets to a different set of stored entries.
    /// </summary>
    public class GDENewsData : IGDEData
    {
        /// <summary>
        /// These backing fields are the in-memory copy that getters return and setters compare
        /// against. A field never loaded stays at its type default, false or null, so assigning
        /// that same default does not reach storage.
        /// </summary>
        private bool _showTimerToEndDate;
        private string _codeName;
        private string _type;
        private string _actionType;
        private string _buttonImage;
        private string _reqBalanceGroup;
        private string _reqPromotionGroup;
        private string _startDate;
        private string _endDate;
        private string _textLocCode;
        private string _headerLocCode;
        private string _backgroundImage;
        private string _windowToOpen;
        private string _promotionId;
        private string _tierSpendingId;
        /// <summary>
        /// Each name is used twice: as the lookup name in the dictionary passed to LoadFromDict,
        /// and as the suffix of the storage key. Renaming one therefore changes both where loaded
        /// values are found and where changes are written. The names are static, so all instances
        /// share them.
        /// </summary>
        private static string showTimerToEndDateKey = "showTimerToEndDate";
        private static string codeNameKey = "codeName";
        private static string typeKey = "type";
        private static string actionTypeKey = "actionType";
        private static string buttonImageKey = "buttonImage";
        private static string reqBalanceGroupKey = "reqBalanceGroup";
        private static string reqPromotionGroupKey = "reqPromotionGroup";
        private static string startDateKey = "startDate";
        private static string endDateKey = "endDate";
        private static string textLocCodeKey = "textLocCode";
        private static string headerLocCodeKey = "headerLocCode";
        private static string backgroundImageKey = "backgroundImage";
        private static string windowToOpenKey = "windowToOpen";
        private static string promotionIdKey = "promotionId";
        private static string tierSpendingIdKey = "tierSpendingId";
    
        /// <summary>
        /// With an empty key the composite keys come out as an underscore plus the field name, for
        /// example "_codeName", until a Load call assigns a real key.
        /// </summary>
        public GDENewsData()
        {
            // default constructor
            _key = string.Empty;
        }

        /// <summary>
        /// Only the key is set here; every field stays at its default until LoadFromDict or
        /// LoadFromSavedData runs.
        /// </summary>
        public GDENewsData(string key)
        {			
			_key = key;
        }

        /// <summary>
        /// The getter returns the in-memory field and does no storage lookup. A value changed in
        /// GDEDataManager by other code appears here only after a Load or Reset call on this
        /// instance.
        /// </summary>
        public bool showTimerToEndDate
        {
            get { return _showTimerToEndDate;}
            set
            {
                // This check skips the storage write when the value is unchanged, so assigning the
                // current value again is a no-op.
                if (_showTimerToEndDate != value)
                {
                    _showTimerToEndDate = value;
                    // With _key "news1", this stores the flag under "news1_showTimerToEndDate".
                    GDEDataManager.SetBool(_key + "_" + showTimerToEndDateKey, _showTimerToEndDate);
                }
            }
        }

        public string codeName
        {
            get { return _codeName;}
            set
            {
                // The != operator compares strings by value, so assigning an equal string writes
                // nothing. Null and the empty string count as different, so switching between them
                // does write.
                if (_codeName != value)
                {
                    _codeName = value;
                    GDEDataManager.SetString(_key + "_" + codeNameKey, _codeName);
                }
            }
        }

        public string type
        {
            get { return _type;}
            set
            {
                if (_type != value)
                {
                    _type = value;
                    GDEDataManager.SetString(_key + "_" + typeKey, _type);
                }
            }
        }

        public string actionType
        {
            get { return _actionType;}
            set
            {
                if (_actionType != value)
                {
                    _actionType = value;
                    GDEDataManager.SetString(_key + "_" + actionTypeKey, _actionType);
                }
            }
        }

        public string buttonImage
        {
            get { return _buttonImage;}
            set
            {
                if (_buttonImage != value)
                {
                    _buttonImage = value;
                    GDEDataManager.SetString(_key + "_" + buttonImageKey, _buttonImage);
                }
            }
        }

        public string reqBalanceGroup
        {
            get { return _reqBalanceGroup;}
            set
            {
                if (_reqBalanceGroup != value)
                {
                    _reqBalanceGroup = value;
                    GDEDataManager.SetString(_key + "_" + reqBalanceGroupKey, _reqBalanceGroup);
                }
            }
        }

        public string reqPromotionGroup
        {
            get { return _reqPromotionGroup;}
            set
            {
                if (_reqPromotionGroup != value)
                {
                    _reqPromotionGroup = value;
                    GDEDataManager.SetString(_key + "_" + reqPromotionGroupKey, _reqPromotionGroup);
                }
            }
        }

        /// <summary>
        /// Dates are kept as plain strings. Nothing here parses or checks them, and the setter
        /// compares them only as text.
        /// </summary>
        public string startDate
        {
            get { return _startDate;}
            set
            {
                if (_startDate != value)
                {
                    _startDate = value;
                    GDEDataManager.SetString(_key + "_" + startDateKey, _startDate);
                }
            }
        }

        public string endDate
        {
            get { return _endDate;}
            set
            {
                if (_endDate != value)
                {
                    _endDate = value;
                    GDEDataManager.SetString(_key + "_" + endDateKey, _endDate);
                }
            }
        }

        public string textLocCode
        {
            get { return _textLocCode;}
            set
            {
                if (_textLocCode != value)
                {
                    _textLocCode = value;
                    GDEDataManager.SetString(_key + "_" + textLocCodeKey, _textLocCode);
                }
            }
        }

        public string headerLocCode
        {
            get { return _headerLocCode;}
            set
            {
                if (_headerLocCode != value)
                {
                    _headerLocCode = value;
                    GDEDataManager.SetString(_key + "_" + headerLocCodeKey, _headerLocCode);
                }
            }
        }

        public string backgroundImage
        {
            get { return _backgroundImage;}
            set
            {
                if (_backgroundImage != value)
                {
                    _backgroundImage = value;
                    GDEDataManager.SetString(_key + "_" + backgroundImageKey, _backgroundImage);
                }
            }
        }

        public string windowToOpen
        {
            get { return _windowToOpen;}
            set
            {
                if (_windowToOpen != value)
                {
                    _windowToOpen = value;
                    GDEDataManager.SetString(_key + "_" + windowToOpenKey, _windowToOpen);
                }
            }
        }

        public string promotionId
        {
            get { return _promotionId;}
            set
            {
                if (_promotionId != value)
                {
                    _promotionId = value;
                    GDEDataManager.SetString(_key + "_" + promotionIdKey, _promotionId);
                }
            }
        }

        public string tierSpendingId
        {
            get { return _tierSpendingId;}
            set
            {
                if (_tierSpendingId != value)
                {
                    _tierSpendingId = value;
                    GDEDataManager.SetString(_key + "_" + tierSpendingIdKey, _tierSpendingId);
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
            // The key is stored first so that both branches, including the saved-data lookup,
            // build their composite keys from the new dataKey.
            _key = dataKey;

            // A null dictionary skips the dictionary step, so the current field values become the
            // values handed to the saved-data lookup.
            if (dict == null)
            {
                LoadFromSavedData(dataKey);
            }
            else
            {
                // Each TryGet call assigns its field through an out parameter, which C# requires
                // the callee to set before returning. A field is therefore overwritten even when
                // its name is missing from the dictionary.
                dict.TryGetBool(showTimerToEndDateKey, out _showTimerToEndDate);
                dict.TryGetString(codeNameKey, out _codeName);
                dict.TryGetString(typeKey, out _type);
                dict.TryGetString(actionTypeKey, out _actionType);
                dict.TryGetString(buttonImageKey, out _buttonImage);
                dict.TryGetString(reqBalanceGroupKey, out _reqBalanceGroup);
                dict.TryGetString(reqPromotionGroupKey, out _reqPromotionGroup);
                dict.TryGetString(startDateKey, out _startDate);
                dict.TryGetString(endDateKey, out _endDate);
                dict.TryGetString(textLocCodeKey, out _textLocCode);
                dict.TryGetString(headerLocCodeKey, out _headerLocCode);
                dict.TryGetString(backgroundImageKey, out _backgroundImage);
                dict.TryGetString(windowToOpenKey, out _windowToOpen);
                dict.TryGetString(promotionIdKey, out _promotionId);
                dict.TryGetString(tierSpendingIdKey, out _tierSpendingId);

                // This runs after the dictionary read so that the value GDEDataManager returns for
                // each composite key replaces the dictionary value, which is passed in as the
                // second argument. With the two steps swapped, dictionary values would overwrite
                // what storage returned.
                LoadFromSavedData(dataKey);
            }
        }

        public override void LoadFromSavedData(string dataKey)
        {
            // The key is set again here because this method is also called directly, not only from
            // LoadFromDict, and every composite key below depends on it.
            _key = dataKey;

            // Each line passes the composite key and the field's current value, then stores the
            // result back in the field. For example, _key "news1" reads
            // "news1_showTimerToEndDate".
            _showTimerToEndDate = GDEDataManager.GetBool(_key + "_" + showTimerToEndDateKey, _showTimerToEndDate);
            _codeName = GDEDataManager.GetString(_key + "_" + codeNameKey, _codeName);
            _type = GDEDataManager.GetString(_key + "_" + typeKey, _type);
            _actionType = GDEDataManager.GetString(_key + "_" + actionTypeKey, _actionType);
            _buttonImage = GDEDataManager.GetString(_key + "_" + buttonImageKey, _buttonImage);
            _reqBalanceGroup = GDEDataManager.GetString(_key + "_" + reqBalanceGroupKey, _reqBalanceGroup);
            _reqPromotionGroup = GDEDataManager.GetString(_key + "_" + reqPromotionGroupKey, _reqPromotionGroup);
            _startDate = GDEDataManager.GetString(_key + "_" + startDateKey, _startDate);
            _endDate = GDEDataManager.GetString(_key + "_" + endDateKey, _endDate);
            _textLocCode = GDEDataManager.GetString(_key + "_" + textLocCodeKey, _textLocCode);
            _headerLocCode = GDEDataManager.GetString(_key + "_" + headerLocCodeKey, _headerLocCode);
            _backgroundImage = GDEDataManager.GetString(_key + "_" + backgroundImageKey, _backgroundImage);
            _windowToOpen = GDEDataManager.GetString(_key + "_" + windowToOpenKey, _windowToOpen);
            _promotionId = GDEDataManager.GetString(_key + "_" + promotionIdKey, _promotionId);
            _tierSpendingId = GDEDataManager.GetString(_key + "_" + tierSpendingIdKey, _tierSpendingId);
        }

        //Reset
        public void Reset_showTimerToEndDate()
        {        
            // Only this one stored value is reset. Only this field is then re-read from the
            // dictionary for _key, and every other field keeps its in-memory value.
            GDEDataManager.ResetToDefault(_key, showTimerToEndDateKey);
            Dictionary<string, object> dict;
            // The dictionary from Get is used below without a null check, so this method expects
            // GDEDataManager to supply a dictionary for _key.
            GDEDataManager.Get(_key, out dict);
            // No saved-data lookup follows, unlike LoadFromDict, so the field takes the
            // dictionary's value directly.
            dict.TryGetBool(showTimerToEndDateKey, out _showTimerToEndDate);
        }

        public void Reset_codeName()
        {        
            GDEDataManager.ResetToDefault(_key, codeNameKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(codeNameKey, out _codeName);
        }

        public void Reset_type()
        {        
            GDEDataManager.ResetToDefault(_key, typeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(typeKey, out _type);
        }

        public void Reset_actionType()
        {        
            GDEDataManager.ResetToDefault(_key, actionTypeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(actionTypeKey, out _actionType);
        }

        public void Reset_buttonImage()
        {        
            GDEDataManager.ResetToDefault(_key, buttonImageKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(buttonImageKey, out _buttonImage);
        }

        public void Reset_reqBalanceGroup()
        {        
            GDEDataManager.ResetToDefault(_key, reqBalanceGroupKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(reqBalanceGroupKey, out _reqBalanceGroup);
        }

        public void Reset_reqPromotionGroup()
        {        
            GDEDataManager.ResetToDefault(_key, reqPromotionGroupKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(reqPromotionGroupKey, out _reqPromotionGroup);
        }

        public void Reset_startDate()
        {        
            GDEDataManager.ResetToDefault(_key, startDateKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(startDateKey, out _startDate);
        }

        public void Reset_endDate()
        {        
            GDEDataManager.ResetToDefault(_key, endDateKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(endDateKey, out _endDate);
        }

        public void Reset_textLocCode()
        {        
            GDEDataManager.ResetToDefault(_key, textLocCodeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(textLocCodeKey, out _textLocCode);
        }

        public void Reset_headerLocCode()
        {        
            GDEDataManager.ResetToDefault(_key, headerLocCodeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(headerLocCodeKey, out _headerLocCode);
        }

        public void Reset_backgroundImage()
        {        
            GDEDataManager.ResetToDefault(_key, backgroundImageKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(backgroundImageKey, out _backgroundImage);
        }

        public void Reset_windowToOpen()
        {        
            GDEDataManager.ResetToDefault(_key, windowToOpenKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(windowToOpenKey, out _windowToOpen);
        }

        public void Reset_promotionId()
        {        
            GDEDataManager.ResetToDefault(_key, promotionIdKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(promotionIdKey, out _promotionId);
        }

        public void Reset_tierSpendingId()
        {        
            GDEDataManager.ResetToDefault(_key, tierSpendingIdKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierSpendingIdKey, out _tierSpendingId);
        }


        /// <summary>
        /// Resets all values to defaults, and saves.
        /// </summary>
        public void ResetAll()
        {
            // All fifteen field keys are reset before anything is re-read, so the single reload at
            // the end sees every field in its reset state.
            GDEDataManager.ResetToDefault(_key, codeNameKey);
            GDEDataManager.ResetToDefault(_key, typeKey);
            GDEDataManager.ResetToDefault(_key, actionTypeKey);
            GDEDataManager.ResetToDefault(_key, buttonImageKey);
            GDEDataManager.ResetToDefault(_key, reqBalanceGroupKey);
            GDEDataManager.ResetToDefault(_key, reqPromotionGroupKey);
            GDEDataManager.ResetToDefault(_key, startDateKey);
            GDEDataManager.ResetToDefault(_key, endDateKey);
            GDEDataManager.ResetToDefault(_key, showTimerToEndDateKey);
            GDEDataManager.ResetToDefault(_key, textLocCodeKey);
            GDEDataManager.ResetToDefault(_key, headerLocCodeKey);
            GDEDataManager.ResetToDefault(_key, backgroundImageKey);
            GDEDataManager.ResetToDefault(_key, windowToOpenKey);
            GDEDataManager.ResetToDefault(_key, promotionIdKey);
            GDEDataManager.ResetToDefault(_key, tierSpendingIdKey);

            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // LoadFromDict reloads every field and also runs the saved-data lookup. If Get
            // supplies null, LoadFromDict's null branch reads saved data alone instead.
            LoadFromDict(_key, dict);
        }
    }
}
