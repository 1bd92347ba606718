/*
 * Holds one tier-spending record: eleven integer values (rounds and ten tier triggers), one float,
 * five plain strings, and ten numbered reward and description string pairs. Each public property
 * keeps a private field and, when its value actually changes, writes it to GDEDataManager under a
 * composite key built from the record key, an underscore and the field's key string. LoadFromDict
 * fills the fields from a dictionary and then calls LoadFromSavedData, which reads each field back
 * from GDEDataManager with the current field value passed along. The Reset_ methods and ResetAll
 * call ResetToDefault on GDEDataManager, fetch the record's dictionary again, and reload the
 * fields from it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace GameDataEditor
{
    #region GDE Generation Code

    /// <summary>
    /// Typed wrapper for one record. The record key in _key comes from a constructor or from either
    /// Load method, and it prefixes every value this class writes or reads through GDEDataManager.
    /// Until a Load method runs, the fields keep their C# defaults: 0, 0f or null.
    /// </summary>
    public class GDETierSpendingsData : IGDEData
    {
        /// <summary>
        /// Sets _key to the empty string and loads nothing. Any setter called before a Load method
        /// will therefore write under a composite key that starts with the bare underscore, for
        /// example "_rounds".
        /// </summary>
        public GDETierSpendingsData ()
        {
            _key = string.Empty;
        }
        /// <summary>
        /// Stores the key exactly as given, null included, and does not read any data. LoadFromDict
        /// or LoadFromSavedData must still be called to fill the fields.
        /// </summary>
        public GDETierSpendingsData (string key)
        {
            _key = key;
        }

        /// <summary>
        /// Each of these static strings has two jobs. It is the entry name looked up in the record
        /// dictionary by LoadFromDict and the Reset_ methods, and it is the suffix of the composite
        /// key used with GDEDataManager. The fields are not readonly. If one is reassigned or
        /// renamed, both the dictionary lookup and the stored suffix change, and values already
        /// stored under the old composite key are no longer read.
        /// </summary>
        static string roundsKey = "rounds";
        static string tierTrigger1Key = "tierTrigger1";
        static string tierTrigger2Key = "tierTrigger2";
        static string tierTrigger3Key = "tierTrigger3";
        static string tierTrigger4Key = "tierTrigger4";
        static string tierTrigger5Key = "tierTrigger5";
        static string tierTrigger6Key = "tierTrigger6";
        static string tierTrigger7Key = "tierTrigger7";
        static string tierTrigger8Key = "tierTrigger8";
        static string tierTrigger9Key = "tierTrigger9";
        static string tierTrigger10Key = "tierTrigger10";
        /// <summary>
        /// Its companion field is the only float in the record. It goes through SetFloat, GetFloat
        /// and TryGetFloat instead of the Int or String variants.
        /// </summary>
        static string expLosePerMinuteKey = "expLosePerMinute";
        /// <summary>
        /// From here on every key belongs to a string field, read and written through the String
        /// variants of the GDEDataManager and dictionary helpers.
        /// </summary>
        static string tierSpendingIdKey = "tierSpendingId";
        static string reqBalanceGroupKey = "reqBalanceGroup";
        static string startDateKey = "startDate";
        static string endDateKey = "endDate";
        static string currencyKey = "currency";
        /// <summary>
        /// Rewards and descriptions are declared as interleaved pairs numbered 1 to 10, matching
        /// the numbering of the ten tierTrigger keys above. The code itself does not link any
        /// trigger to its reward or description.
        /// </summary>
        static string tierReward1Key = "tierReward1";
        static string tierDescription1Key = "tierDescription1";
        static string tierReward2Key = "tierReward2";
        static string tierDescription2Key = "tierDescription2";
        static string tierReward3Key = "tierReward3";
        static string tierDescription3Key = "tierDescription3";
        static string tierReward4Key = "tierReward4";
        static string tierDescription4Key = "tierDescription4";
        static string tierReward5Key = "tierReward5";
        static string tierDescription5Key = "tierDescription5";
        static string tierReward6Key = "tierReward6";
        static string tierDescription6Key = "tierDescription6";
        static string tierReward7Key = "tierReward7";
        static string tierDescription7Key = "tierDescription7";
        static string tierReward8Key = "tierReward8";
        static string tierDescription8Key = "tierDescription8";
        static string tierReward9Key = "tierReward9";
        static string tierDescription9Key = "tierDescription9";
        static string tierReward10Key = "tierReward10";
        static string tierDescription10Key = "tierDescription10";

        /// <summary>
        /// Backing field read by the getter. It is filled directly, without the setter and without
        /// writing anything, by LoadFromDict, LoadFromSavedData and Reset_rounds.
        /// </summary>
        private int _rounds;
        /// <summary>
        /// All properties in this class follow the same pattern: compare, assign, then write once
        /// under the composite key. Assigning the value a property already holds does nothing, so
        /// repeated assignments of an unchanged value make no GDEDataManager call.
        /// </summary>
        public int rounds {
            get { return _rounds; }
            set {
                if(_rounds != value) {
                    _rounds = value;
                    // The composite key is the record key, an underscore and the field key. For
                    // example, if _key were "spendA", this writes under "spendA_rounds".
                    // LoadFromSavedData reads the same string back.
                    GDEDataManager.SetInt( _key + "_" + roundsKey, _rounds );
                }
            }
        }
        /// <summary>
        /// Ten numbered trigger fields follow, one after another. Each has its own key string,
        /// backing field, Reset_ method and line in both Load methods. Adding an eleventh tier
        /// would need an entry in each of those places and in ResetAll.
        /// </summary>
        private int _tierTrigger1;
        public int tierTrigger1 {
            get { return _tierTrigger1; }
            set {
                if(_tierTrigger1 != value) {
                    _tierTrigger1 = value;
                    GDEDataManager.SetInt( _key + "_" + tierTrigger1Key, _tierTrigger1 );
                }
            }
        }
        private int _tierTrigger2;
        public int tierTrigger2 {
            get { return _tierTrigger2; }
            set {
                if(_tierTrigger2 != value) {
                    _tierTrigger2 = value;
                    GDEDataManager.SetInt( _key + "_" + tierTrigger2Key, _tierTrigger2 );
                }
            }
        }
        private int _tierTrigger3;
        public int tierTrigger3 {
            get { return _tierTrigger3; }
            set {
                if(_tierTrigger3 != value) {
                    _tierTrigger3 = value;
                    GDEDataManager.SetInt( _key + "_" + tierTrigger3Key, _tierTrigger3 );
                }
            }
        }
        private int _tierTrigger4;
        public int tierTrigger4 {
            get { return _tierTrigger4; }
            set {
                if(_tierTrigger4 != value) {
                    _tierTrigger4 = value;
                    GDEDataManager.SetInt( _key + "_" + tierTrigger4Key, _tierTrigger4 );
                }
            }
        }
        private int _tierTrigger5;
        public int tierTrigger5 {
            get { return _tierTrigger5; }
            set {
                if(_tierTrigger5 != value) {
                    _tierTrigger5 = value;
                    GDEDataManager.SetInt( _key + "_" + tierTrigger5Key, _tierTrigger5 );
                }
            }
        }
        private int _tierTrigger6;
        public int tierTrigger6 {
            get { return _tierTrigger6; }
            set {
                if(_tierTrigger6 != value) {
                    _tierTrigger6 = value;
                    GDEDataManager.SetInt( _key + "_" + tierTrigger6Key, _tierTrigger6 );
                }
            }
        }
        private int _tierTrigger7;
        public int tierTrigger7 {
            get { return _tierTrigger7; }
            set {
                if(_tierTrigger7 != value) {
                    _tierTrigger7 = value;
                    GDEDataManager.SetInt( _key + "_" + tierTrigger7Key, _tierTrigger7 );
                }
            }
        }
        private int _tierTrigger8;
        public int tierTrigger8 {
            get { return _tierTrigger8; }
            set {
                if(_tierTrigger8 != value) {
                    _tierTrigger8 = value;
                    GDEDataManager.SetInt( _key + "_" + tierTrigger8Key, _tierTrigger8 );
                }
            }
        }
        private int _tierTrigger9;
        public int tierTrigger9 {
            get { return _tierTrigger9; }
            set {
                if(_tierTrigger9 != value) {
                    _tierTrigger9 = value;
                    GDEDataManager.SetInt( _key + "_" + tierTrigger9Key, _tierTrigger9 );
                }
            }
        }
        private int _tierTrigger10;
        public int tierTrigger10 {
            get { return _tierTrigger10; }
            set {
                if(_tierTrigger10 != value) {
                    _tierTrigger10 = value;
                    GDEDataManager.SetInt( _key + "_" + tierTrigger10Key, _tierTrigger10 );
                }
            }
        }
        /// <summary>
        /// Float comparison uses the != operator. A NaN compares unequal to everything, itself
        /// included, so assigning NaN passes the check and calls SetFloat on every assignment, even
        /// when the field already holds NaN.
        /// </summary>
        private float _expLosePerMinute;
        public float expLosePerMinute {
            get { return _expLosePerMinute; }
            set {
                // Exact float inequality means 0.1f and a value that differs from it only in the
                // last bit count as different. Such an assignment still triggers a SetFloat write.
                if(_expLosePerMinute != value) {
                    _expLosePerMinute = value;
                    GDEDataManager.SetFloat( _key + "_" + expLosePerMinuteKey, _expLosePerMinute );
                }
            }
        }
        /// <summary>
        /// For strings, != compares contents, not references. Assigning an equal string built
        /// elsewhere makes no write. Assigning null over null also makes no write, while assigning
        /// null over any text does call SetString with null.
        /// </summary>
        private string _tierSpendingId;
        public string tierSpendingId {
            get { return _tierSpendingId; }
            set {
                if(_tierSpendingId != value) {
                    _tierSpendingId = value;
                    GDEDataManager.SetString( _key + "_" + tierSpendingIdKey, _tierSpendingId );
                }
            }
        }
        private string _reqBalanceGroup;
        public string reqBalanceGroup {
            get { return _reqBalanceGroup; }
            set {
                if(_reqBalanceGroup != value) {
                    _reqBalanceGroup = value;
                    GDEDataManager.SetString( _key + "_" + reqBalanceGroupKey, _reqBalanceGroup );
                }
            }
        }
        /// <summary>
        /// The start date is kept and stored as a plain string. Nothing in this class parses or
        /// checks its format, and the end date below is handled the same way.
        /// </summary>
        private string _startDate;
        public string startDate {
            get { return _startDate; }
            set {
                if(_startDate != value) {
                    _startDate = value;
                    GDEDataManager.SetString( _key + "_" + startDateKey, _startDate );
                }
            }
        }
        private string _endDate;
        public string endDate {
            get { return _endDate; }
            set {
                if(_endDate != value) {
                    _endDate = value;
                    GDEDataManager.SetString( _key + "_" + endDateKey, _endDate );
                }
            }
        }
        /// <summary>
        /// Stored as a string like the others. Its value only takes part in the change check and in
        /// the calls to GDEDataManager.
        /// </summary>
        private string _currency;
        public string currency {
            get { return _currency; }
            set {
                if(_currency != value) {
                    _currency = value;
                    GDEDataManager.SetString( _key + "_" + currencyKey, _currency );
                }
            }
        }
        /// <summary>
        /// First of the ten reward and description string pairs. Each pair member is an independent
        /// property with its own change check and its own composite key, so setting a reward never
        /// touches the matching description.
        /// </summary>
        private string _tierReward1;
        public string tierReward1 {
            get { return _tierReward1; }
            set {
                if(_tierReward1 != value) {
                    _tierReward1 = value;
                    GDEDataManager.SetString( _key + "_" + tierReward1Key, _tierReward1 );
                }
            }
        }
        private string _tierDescription1;
        public string tierDescription1 {
            get { return _tierDescription1; }
            set {
                if(_tierDescription1 != value) {
                    _tierDescription1 = value;
                    GDEDataManager.SetString( _key + "_" + tierDescription1Key, _tierDescription1 );
                }
            }
        }
        private string _tierReward2;
        public string tierReward2 {
            get { return _tierReward2; }
            set {
                if(_tierReward2 != value) {
                    _tierReward2 = value;
                    GDEDataManager.SetString( _key + "_" + tierReward2Key, _tierReward2 );
                }
            }
        }
        private string _tierDescription2;
        public string tierDescription2 {
            get { return _tierDescription2; }
            set {
                if(_tierDescription2 != value) {
                    _tierDescription2 = value;
                    GDEDataManager.SetString( _key + "_" + tierDescription2Key, _tierDescription2 );
                }
            }
        }
        private string _tierReward3;
        public string tierReward3 {
            get { return _tierReward3; }
            set {
                if(_tierReward3 != value) {
                    _tierReward3 = value;
                    GDEDataManager.SetString( _key + "_" + tierReward3Key, _tierReward3 );
                }
            }
        }
        private string _tierDescription3;
        public string tierDescription3 {
            get { return _tierDescription3; }
            set {
                if(_tierDescription3 != value) {
                    _tierDescription3 = value;
                    GDEDataManager.SetString( _key + "_" + tierDescription3Key, _tierDescription3 );
                }
            }
        }
        private string _tierReward4;
        public string tierReward4 {
            get { return _tierReward4; }
            set {
                if(_tierReward4 != value) {
                    _tierReward4 = value;
                    GDEDataManager.SetString( _key + "_" + tierReward4Key, _tierReward4 );
                }
            }
        }
        private string _tierDescription4;
        public string tierDescription4 {
            get { return _tierDescription4; }
            set {
                if(_tierDescription4 != value) {
                    _tierDescription4 = value;
                    GDEDataManager.SetString( _key + "_" + tierDescription4Key, _tierDescription4 );
                }
            }
        }
        private string _tierReward5;
        public string tierReward5 {
            get { return _tierReward5; }
            set {
                if(_tierReward5 != value) {
                    _tierReward5 = value;
                    GDEDataManager.SetString( _key + "_" + tierReward5Key, _tierReward5 );
                }
            }
        }
        private string _tierDescription5;
        public string tierDescription5 {
            get { return _tierDescription5; }
            set {
                if(_tierDescription5 != value) {
                    _tierDescription5 = value;
                    GDEDataManager.SetString( _key + "_" + tierDescription5Key, _tierDescription5 );
                }
            }
        }
        private string _tierReward6;
        public string tierReward6 {
            get { return _tierReward6; }
            set {
                if(_tierReward6 != value) {
                    _tierReward6 = value;
                    GDEDataManager.SetString( _key + "_" + tierReward6Key, _tierReward6 );
                }
            }
        }
        private string _tierDescription6;
        public string tierDescription6 {
            get { return _tierDescription6; }
            set {
                if(_tierDescription6 != value) {
                    _tierDescription6 = value;
                    GDEDataManager.SetString( _key + "_" + tierDescription6Key, _tierDescription6 );
                }
            }
        }
        private string _tierReward7;
        public string tierReward7 {
            get { return _tierReward7; }
            set {
                if(_tierReward7 != value) {
                    _tierReward7 = value;
                    GDEDataManager.SetString( _key + "_" + tierReward7Key, _tierReward7 );
                }
            }
        }
        private string _tierDescription7;
        public string tierDescription7 {
            get { return _tierDescription7; }
            set {
                if(_tierDescription7 != value) {
                    _tierDescription7 = value;
                    GDEDataManager.SetString( _key + "_" + tierDescription7Key, _tierDescription7 );
                }
            }
        }
        private string _tierReward8;
        public string tierReward8 {
            get { return _tierReward8; }
            set {
                if(_tierReward8 != value) {
                    _tierReward8 = value;
                    GDEDataManager.SetString( _key + "_" + tierReward8Key, _tierReward8 );
                }
            }
        }
        private string _tierDescription8;
        public string tierDescription8 {
            get { return _tierDescription8; }
            set {
                if(_tierDescription8 != value) {
                    _tierDescription8 = value;
                    GDEDataManager.SetString( _key + "_" + tierDescription8Key, _tierDescription8 );
                }
            }
        }
        private string _tierReward9;
        public string tierReward9 {
            get { return _tierReward9; }
            set {
                if(_tierReward9 != value) {
                    _tierReward9 = value;
                    GDEDataManager.SetString( _key + "_" + tierReward9Key, _tierReward9 );
                }
            }
        }
        private string _tierDescription9;
        public string tierDescription9 {
            get { return _tierDescription9; }
            set {
                if(_tierDescription9 != value) {
                    _tierDescription9 = value;
                    GDEDataManager.SetString( _key + "_" + tierDescription9Key, _tierDescription9 );
                }
            }
        }
        private string _tierReward10;
        public string tierReward10 {
            get { return _tierReward10; }
            set {
                if(_tierReward10 != value) {
                    _tierReward10 = value;
                    GDEDataManager.SetString( _key + "_" + tierReward10Key, _tierReward10 );
                }
            }
        }
        private string _tierDescription10;
        public string tierDescription10 {
            get { return _tierDescription10; }
            set {
                if(_tierDescription10 != value) {
                    _tierDescription10 = value;
                    GDEDataManager.SetString( _key + "_" + tierDescription10Key, _tierDescription10 );
                }
            }
        }
        /// <summary>
        /// Loads the record in two passes. First each field takes whatever the dictionary helper
        /// assigns for its key. Then LoadFromSavedData runs, so every field finally comes from
        /// GDEDataManager.Get* with the dictionary value passed as its second argument. With a null
        /// dictionary, only the second pass runs.
        /// </summary>
        public override void LoadFromDict (string dataKey, Dictionary<string, object> dict)
        {
            // The key is stored before either branch runs. The null branch and the final overlay
            // both go through LoadFromSavedData, which also sets _key. This line keeps _key
            // current even if the work below fails partway.
            _key = dataKey;
            // When no dictionary is supplied, the fields are not cleared first. LoadFromSavedData
            // receives whatever the fields already hold, for example the constructor defaults or
            // values from an earlier load, as the second argument of each Get call.
            if(dict == null) {
                LoadFromSavedData(dataKey);
            }
            else {
                // The fields are passed as out arguments. C# requires the called method to assign
                // an out parameter before returning normally, so each field is overwritten here
                // even when its key is absent from the dictionary. In that case the field takes
                // whatever value the helper assigns.
                dict.TryGetInt(roundsKey, out _rounds);
                dict.TryGetInt(tierTrigger1Key, out _tierTrigger1);
                dict.TryGetInt(tierTrigger2Key, out _tierTrigger2);
                dict.TryGetInt(tierTrigger3Key, out _tierTrigger3);
                dict.TryGetInt(tierTrigger4Key, out _tierTrigger4);
                dict.TryGetInt(tierTrigger5Key, out _tierTrigger5);
                dict.TryGetInt(tierTrigger6Key, out _tierTrigger6);
                dict.TryGetInt(tierTrigger7Key, out _tierTrigger7);
                dict.TryGetInt(tierTrigger8Key, out _tierTrigger8);
                dict.TryGetInt(tierTrigger9Key, out _tierTrigger9);
                dict.TryGetInt(tierTrigger10Key, out _tierTrigger10);
                // Uses the float helper to match the field's type. The remaining lines use the
                // string helper for the five plain strings and the twenty reward and description
                // fields.
                dict.TryGetFloat(expLosePerMinuteKey, out _expLosePerMinute);
                dict.TryGetString(tierSpendingIdKey, out _tierSpendingId);
                dict.TryGetString(reqBalanceGroupKey, out _reqBalanceGroup);
                dict.TryGetString(startDateKey, out _startDate);
                dict.TryGetString(endDateKey, out _endDate);
                dict.TryGetString(currencyKey, out _currency);
                dict.TryGetString(tierReward1Key, out _tierReward1);
                dict.TryGetString(tierDescription1Key, out _tierDescription1);
                dict.TryGetString(tierReward2Key, out _tierReward2);
                dict.TryGetString(tierDescription2Key, out _tierDescription2);
                dict.TryGetString(tierReward3Key, out _tierReward3);
                dict.TryGetString(tierDescription3Key, out _tierDescription3);
                dict.TryGetString(tierReward4Key, out _tierReward4);
                dict.TryGetString(tierDescription4Key, out _tierDescription4);
                dict.TryGetString(tierReward5Key, out _tierReward5);
                dict.TryGetString(tierDescription5Key, out _tierDescription5);
                dict.TryGetString(tierReward6Key, out _tierReward6);
                dict.TryGetString(tierDescription6Key, out _tierDescription6);
                dict.TryGetString(tierReward7Key, out _tierReward7);
                dict.TryGetString(tierDescription7Key, out _tierDescription7);
                dict.TryGetString(tierReward8Key, out _tierReward8);
                dict.TryGetString(tierDescription8Key, out _tierDescription8);
                dict.TryGetString(tierReward9Key, out _tierReward9);
                dict.TryGetString(tierDescription9Key, out _tierDescription9);
                dict.TryGetString(tierReward10Key, out _tierReward10);
                dict.TryGetString(tierDescription10Key, out _tierDescription10);
                // Runs after every dictionary read, so the saved-data pass has the last word on
                // each field. Because each Get call receives the dictionary value as its second
                // argument, a key that GDEDataManager does not return differently leaves that
                // dictionary value in place.
                LoadFromSavedData(dataKey);
            }
        }
        /// <summary>
        /// Reads all 37 fields from GDEDataManager in declaration order. Each read uses the
        /// composite key and passes the field's current value as the second argument. It never
        /// calls a setter, so loading itself writes nothing back through SetInt, SetFloat or
        /// SetString.
        /// </summary>
        public override void LoadFromSavedData (string dataKey)
        {
            // Sets _key before any composite key is built. A direct call with a new key therefore
            // reads every field under the new prefix instead of the one stored earlier.
            _key = dataKey;
            // Trace with _key "spendA" and _rounds already 3 from the dictionary pass: the call is
            // GetInt("spendA_rounds", 3), and its result becomes _rounds. Each line below follows
            // the same form with its own key and type.
            _rounds = GDEDataManager.GetInt(_key + "_" + roundsKey, _rounds);
            _tierTrigger1 = GDEDataManager.GetInt(_key + "_" + tierTrigger1Key, _tierTrigger1);
            _tierTrigger2 = GDEDataManager.GetInt(_key + "_" + tierTrigger2Key, _tierTrigger2);
            _tierTrigger3 = GDEDataManager.GetInt(_key + "_" + tierTrigger3Key, _tierTrigger3);
            _tierTrigger4 = GDEDataManager.GetInt(_key + "_" + tierTrigger4Key, _tierTrigger4);
            _tierTrigger5 = GDEDataManager.GetInt(_key + "_" + tierTrigger5Key, _tierTrigger5);
            _tierTrigger6 = GDEDataManager.GetInt(_key + "_" + tierTrigger6Key, _tierTrigger6);
            _tierTrigger7 = GDEDataManager.GetInt(_key + "_" + tierTrigger7Key, _tierTrigger7);
            _tierTrigger8 = GDEDataManager.GetInt(_key + "_" + tierTrigger8Key, _tierTrigger8);
            _tierTrigger9 = GDEDataManager.GetInt(_key + "_" + tierTrigger9Key, _tierTrigger9);
            _tierTrigger10 = GDEDataManager.GetInt(_key + "_" + tierTrigger10Key, _tierTrigger10);
            // The float field is read with GetFloat, with its current float value passed along.
            // The remaining lines are string reads through GetString.
            _expLosePerMinute = GDEDataManager.GetFloat(_key + "_" + expLosePerMinuteKey, _expLosePerMinute);
            _tierSpendingId = GDEDataManager.GetString(_key + "_" + tierSpendingIdKey, _tierSpendingId);
            _reqBalanceGroup = GDEDataManager.GetString(_key + "_" + reqBalanceGroupKey, _reqBalanceGroup);
            _startDate = GDEDataManager.GetString(_key + "_" + startDateKey, _startDate);
            _endDate = GDEDataManager.GetString(_key + "_" + endDateKey, _endDate);
            _currency = GDEDataManager.GetString(_key + "_" + currencyKey, _currency);
            _tierReward1 = GDEDataManager.GetString(_key + "_" + tierReward1Key, _tierReward1);
            _tierDescription1 = GDEDataManager.GetString(_key + "_" + tierDescription1Key, _tierDescription1);
            _tierReward2 = GDEDataManager.GetString(_key + "_" + tierReward2Key, _tierReward2);
            _tierDescription2 = GDEDataManager.GetString(_key + "_" + tierDescription2Key, _tierDescription2);
            _tierReward3 = GDEDataManager.GetString(_key + "_" + tierReward3Key, _tierReward3);
            _tierDescription3 = GDEDataManager.GetString(_key + "_" + tierDescription3Key, _tierDescription3);
            _tierReward4 = GDEDataManager.GetString(_key + "_" + tierReward4Key, _tierReward4);
            _tierDescription4 = GDEDataManager.GetString(_key + "_" + tierDescription4Key, _tierDescription4);
            _tierReward5 = GDEDataManager.GetString(_key + "_" + tierReward5Key, _tierReward5);
            _tierDescription5 = GDEDataManager.GetString(_key + "_" + tierDescription5Key, _tierDescription5);
            _tierReward6 = GDEDataManager.GetString(_key + "_" + tierReward6Key, _tierReward6);
            _tierDescription6 = GDEDataManager.GetString(_key + "_" + tierDescription6Key, _tierDescription6);
            _tierReward7 = GDEDataManager.GetString(_key + "_" + tierReward7Key, _tierReward7);
            _tierDescription7 = GDEDataManager.GetString(_key + "_" + tierDescription7Key, _tierDescription7);
            _tierReward8 = GDEDataManager.GetString(_key + "_" + tierReward8Key, _tierReward8);
            _tierDescription8 = GDEDataManager.GetString(_key + "_" + tierDescription8Key, _tierDescription8);
            _tierReward9 = GDEDataManager.GetString(_key + "_" + tierReward9Key, _tierReward9);
            _tierDescription9 = GDEDataManager.GetString(_key + "_" + tierDescription9Key, _tierDescription9);
            _tierReward10 = GDEDataManager.GetString(_key + "_" + tierReward10Key, _tierReward10);
            _tierDescription10 = GDEDataManager.GetString(_key + "_" + tierDescription10Key, _tierDescription10);
        }

        /// <summary>
        /// Resetting one field takes three steps. ResetToDefault is asked to reset this field's
        /// entry for the record key. The record's dictionary is fetched again with Get. Then only
        /// this field is reread from that dictionary. Every Reset_ method below repeats these steps
        /// for its own key, with the dictionary helper matching its type.
        /// </summary>
        public void Reset_rounds ()
        {
            // Takes the record key and the bare field key, not the composite "_key_field" string
            // the setters write under. The record and field are passed separately here.
            GDEDataManager.ResetToDefault(_key, roundsKey);
            Dictionary<string, object> dict;
            // The dictionary is fetched after the reset, so the value read next reflects whatever
            // ResetToDefault left behind for this record.
            GDEDataManager.Get(_key, out dict);
            // The field is assigned through an out argument, not through the property. No change
            // check runs and nothing is written back, and unlike LoadFromDict, LoadFromSavedData
            // is not called afterward.
            dict.TryGetInt(roundsKey, out _rounds);
        }
        public void Reset_tierTrigger1 ()
        {
            GDEDataManager.ResetToDefault(_key, tierTrigger1Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(tierTrigger1Key, out _tierTrigger1);
        }
        public void Reset_tierTrigger2 ()
        {
            GDEDataManager.ResetToDefault(_key, tierTrigger2Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(tierTrigger2Key, out _tierTrigger2);
        }
        public void Reset_tierTrigger3 ()
        {
            GDEDataManager.ResetToDefault(_key, tierTrigger3Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(tierTrigger3Key, out _tierTrigger3);
        }
        public void Reset_tierTrigger4 ()
        {
            GDEDataManager.ResetToDefault(_key, tierTrigger4Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(tierTrigger4Key, out _tierTrigger4);
        }
        public void Reset_tierTrigger5 ()
        {
            GDEDataManager.ResetToDefault(_key, tierTrigger5Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(tierTrigger5Key, out _tierTrigger5);
        }
        public void Reset_tierTrigger6 ()
        {
            GDEDataManager.ResetToDefault(_key, tierTrigger6Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(tierTrigger6Key, out _tierTrigger6);
        }
        public void Reset_tierTrigger7 ()
        {
            GDEDataManager.ResetToDefault(_key, tierTrigger7Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(tierTrigger7Key, out _tierTrigger7);
        }
        public void Reset_tierTrigger8 ()
        {
            GDEDataManager.ResetToDefault(_key, tierTrigger8Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(tierTrigger8Key, out _tierTrigger8);
        }
        public void Reset_tierTrigger9 ()
        {
            GDEDataManager.ResetToDefault(_key, tierTrigger9Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(tierTrigger9Key, out _tierTrigger9);
        }
        public void Reset_tierTrigger10 ()
        {
            GDEDataManager.ResetToDefault(_key, tierTrigger10Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(tierTrigger10Key, out _tierTrigger10);
        }
        /// <summary>
        /// Same reset steps as the integer fields, but reread with the float helper. The result
        /// goes straight into the backing field, bypassing the NaN-sensitive setter check.
        /// </summary>
        public void Reset_expLosePerMinute ()
        {
            GDEDataManager.ResetToDefault(_key, expLosePerMinuteKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(expLosePerMinuteKey, out _expLosePerMinute);
        }
        /// <summary>
        /// Same reset steps for a string field. Any string the dictionary helper assigns, null
        /// included, replaces the current value without a SetString call.
        /// </summary>
        public void Reset_tierSpendingId ()
        {
            GDEDataManager.ResetToDefault(_key, tierSpendingIdKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierSpendingIdKey, out _tierSpendingId);
        }
        public void Reset_reqBalanceGroup ()
        {
            GDEDataManager.ResetToDefault(_key, reqBalanceGroupKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(reqBalanceGroupKey, out _reqBalanceGroup);
        }
        public void Reset_startDate ()
        {
            GDEDataManager.ResetToDefault(_key, startDateKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(startDateKey, out _startDate);
        }
        public void Reset_endDate ()
        {
            GDEDataManager.ResetToDefault(_key, endDateKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(endDateKey, out _endDate);
        }
        public void Reset_currency ()
        {
            GDEDataManager.ResetToDefault(_key, currencyKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(currencyKey, out _currency);
        }
        /// <summary>
        /// First of the twenty reward and description resets. Each one resets and rereads only its
        /// own key, so resetting a reward leaves its description unchanged.
        /// </summary>
        public void Reset_tierReward1 ()
        {
            GDEDataManager.ResetToDefault(_key, tierReward1Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierReward1Key, out _tierReward1);
        }
        public void Reset_tierDescription1 ()
        {
            GDEDataManager.ResetToDefault(_key, tierDescription1Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierDescription1Key, out _tierDescription1);
        }
        public void Reset_tierReward2 ()
        {
            GDEDataManager.ResetToDefault(_key, tierReward2Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierReward2Key, out _tierReward2);
        }
        public void Reset_tierDescription2 ()
        {
            GDEDataManager.ResetToDefault(_key, tierDescription2Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierDescription2Key, out _tierDescription2);
        }
        public void Reset_tierReward3 ()
        {
            GDEDataManager.ResetToDefault(_key, tierReward3Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierReward3Key, out _tierReward3);
        }
        public void Reset_tierDescription3 ()
        {
            GDEDataManager.ResetToDefault(_key, tierDescription3Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierDescription3Key, out _tierDescription3);
        }
        public void Reset_tierReward4 ()
        {
            GDEDataManager.ResetToDefault(_key, tierReward4Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierReward4Key, out _tierReward4);
        }
        public void Reset_tierDescription4 ()
        {
            GDEDataManager.ResetToDefault(_key, tierDescription4Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierDescription4Key, out _tierDescription4);
        }
        public void Reset_tierReward5 ()
        {
            GDEDataManager.ResetToDefault(_key, tierReward5Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierReward5Key, out _tierReward5);
        }
        public void Reset_tierDescription5 ()
        {
            GDEDataManager.ResetToDefault(_key, tierDescription5Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierDescription5Key, out _tierDescription5);
        }
        public void Reset_tierReward6 ()
        {
            GDEDataManager.ResetToDefault(_key, tierReward6Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierReward6Key, out _tierReward6);
        }
        public void Reset_tierDescription6 ()
        {
            GDEDataManager.ResetToDefault(_key, tierDescription6Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierDescription6Key, out _tierDescription6);
        }
        public void Reset_tierReward7 ()
        {
            GDEDataManager.ResetToDefault(_key, tierReward7Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierReward7Key, out _tierReward7);
        }
        public void Reset_tierDescription7 ()
        {
            GDEDataManager.ResetToDefault(_key, tierDescription7Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierDescription7Key, out _tierDescription7);
        }
        public void Reset_tierReward8 ()
        {
            GDEDataManager.ResetToDefault(_key, tierReward8Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierReward8Key, out _tierReward8);
        }
        public void Reset_tierDescription8 ()
        {
            GDEDataManager.ResetToDefault(_key, tierDescription8Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierDescription8Key, out _tierDescription8);
        }
        public void Reset_tierReward9 ()
        {
            GDEDataManager.ResetToDefault(_key, tierReward9Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierReward9Key, out _tierReward9);
        }
        public void Reset_tierDescription9 ()
        {
            GDEDataManager.ResetToDefault(_key, tierDescription9Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierDescription9Key, out _tierDescription9);
        }
        public void Reset_tierReward10 ()
        {
            GDEDataManager.ResetToDefault(_key, tierReward10Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierReward10Key, out _tierReward10);
        }
        public void Reset_tierDescription10 ()
        {
            GDEDataManager.ResetToDefault(_key, tierDescription10Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(tierDescription10Key, out _tierDescription10);
        }
        /// <summary>
        /// Calls ResetToDefault once for each of the 37 field keys, then reloads the whole record.
        /// The calls are grouped by kind first (the five strings, the float, rounds), then tier by
        /// tier (trigger, reward, description) instead of in declaration order. Each call names a
        /// single key and the reload happens only at the end, so this order has no effect on the
        /// final field values.
        /// </summary>
        public void ResetAll ()
        {
            // Every key declared in this class appears exactly once in this run of calls. A new
            // field needs its own line here, or ResetAll will leave that field's stored value
            // untouched.
            GDEDataManager.ResetToDefault(_key, tierSpendingIdKey);
            GDEDataManager.ResetToDefault(_key, reqBalanceGroupKey);
            GDEDataManager.ResetToDefault(_key, startDateKey);
            GDEDataManager.ResetToDefault(_key, endDateKey);
            GDEDataManager.ResetToDefault(_key, currencyKey);
            GDEDataManager.ResetToDefault(_key, expLosePerMinuteKey);
            GDEDataManager.ResetToDefault(_key, roundsKey);
            GDEDataManager.ResetToDefault(_key, tierTrigger1Key);
            GDEDataManager.ResetToDefault(_key, tierReward1Key);
            GDEDataManager.ResetToDefault(_key, tierDescription1Key);
            GDEDataManager.ResetToDefault(_key, tierTrigger2Key);
            GDEDataManager.ResetToDefault(_key, tierReward2Key);
            GDEDataManager.ResetToDefault(_key, tierDescription2Key);
            GDEDataManager.ResetToDefault(_key, tierTrigger3Key);
            GDEDataManager.ResetToDefault(_key, tierReward3Key);
            GDEDataManager.ResetToDefault(_key, tierDescription3Key);
            GDEDataManager.ResetToDefault(_key, tierTrigger4Key);
            GDEDataManager.ResetToDefault(_key, tierReward4Key);
            GDEDataManager.ResetToDefault(_key, tierDescription4Key);
            GDEDataManager.ResetToDefault(_key, tierTrigger5Key);
            GDEDataManager.ResetToDefault(_key, tierReward5Key);
            GDEDataManager.ResetToDefault(_key, tierDescription5Key);
            GDEDataManager.ResetToDefault(_key, tierTrigger6Key);
            GDEDataManager.ResetToDefault(_key, tierReward6Key);
            GDEDataManager.ResetToDefault(_key, tierDescription6Key);
            GDEDataManager.ResetToDefault(_key, tierTrigger7Key);
            GDEDataManager.ResetToDefault(_key, tierReward7Key);
            GDEDataManager.ResetToDefault(_key, tierDescription7Key);
            GDEDataManager.ResetToDefault(_key, tierTrigger8Key);
            GDEDataManager.ResetToDefault(_key, tierReward8Key);
            GDEDataManager.ResetToDefault(_key, tierDescription8Key);
            GDEDataManager.ResetToDefault(_key, tierTrigger9Key);
            GDEDataManager.ResetToDefault(_key, tierReward9Key);
            GDEDataManager.ResetToDefault(_key, tierDescription9Key);
            GDEDataManager.ResetToDefault(_key, tierTrigger10Key);
            GDEDataManager.ResetToDefault(_key, tierReward10Key);
            GDEDataManager.ResetToDefault(_key, tierDescription10Key);
            // The record dictionary is fetched only once, after all resets, instead of once per
            // field as in the single Reset_ methods.
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // Reloads through LoadFromDict, not through per-field dictionary reads. Every field is
            // then refreshed from the dictionary and afterward from GDEDataManager.Get* via
            // LoadFromSavedData. If Get yields null, only the saved-data pass runs.
            LoadFromDict(_key, dict);
        }
    }
    #endregion
}
