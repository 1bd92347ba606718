/*
 * Holds one chest record's settings in memory and copies each edit to the GDEDataManager store
 * under a per-record key. LoadFromDict fills the record by copying values from a supplied
 * dictionary and then applying whatever LoadFromSavedData reads back from the store. A null
 * dictionary skips straight to the store read. Each property setter writes through to the store
 * only when the new value differs from the field. drawsList is a plain list that reaches the store
 * only when Set_drawsList is called. The Reset methods ask the store to restore a default and then
 * pull the value from the dictionary GDEDataManager.Get returns; ResetAll does this for every key
 * and then reloads the whole record.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDataEditor
{
    /// <summary>
    /// Every stored entry is named as _key, an underscore, then the field's key name, so two
    /// instances sharing the same _key read and write the same stored entries.
    /// </summary>
    public class GDEUserChestsData : IGDEData
    {
        /// <summary>
        /// Leaves _key empty, so until a load method assigns one, setters write to names that start
        /// with the bare underscore, such as "_goldMin".
        /// </summary>
        public GDEUserChestsData()
        {
            _key = string.Empty;
        }

        /// <summary>
        /// Stores the record key only. Every field keeps its C# default (0, 0f or null) until a
        /// load method runs. A setter called before then already writes under the given key, for
        /// example "chestA_goldMax" when key is "chestA".
        /// </summary>
        public GDEUserChestsData(string key)
        {
            _key = key;
        }


        #region Data
        /// <summary>
        /// This name is used twice: as the dictionary key read by LoadFromDict, and as the suffix
        /// of the stored entry name. Renaming it changes both lookups, so values saved under the
        /// old name would no longer be read.
        /// </summary>
        private static string goldMinKey = "goldMin";
        /// <summary>
        /// LoadFromDict, LoadFromSavedData and Reset_goldMin assign this backing field directly, so
        /// those paths never run the store write in the setter below.
        /// </summary>
        private int _goldMin;
        public int goldMin {
            get{ return _goldMin; }
            set {
                // The inequality check skips the store write when the same value is assigned
                // again. With _goldMin at 10, setting 10 does nothing; setting 12 updates the
                // field and calls SetInt with "chestA_goldMin" and 12 when _key is "chestA".
                if(_goldMin != value) {
                    _goldMin = value;
                    GDEDataManager.SetInt (_key + "_" + goldMinKey, _goldMin);
                }
            }
        }


		private static string goldMaxKey = "goldMax";
        private int _goldMax;
        /// <summary>
        /// No code in this class relates goldMax to goldMin. Either may be set above the other, and
        /// both are stored exactly as given.
        /// </summary>
        public int goldMax {
            get{ return _goldMax; }
            set {
                // Like every integer setter here, the comparison is exact. Assigning int.MaxValue
                // or a negative number is accepted and written unchanged.
                if(_goldMax != value) {
                    _goldMax = value;
                    GDEDataManager.SetInt (_key + "_" + goldMaxKey, _goldMax);
                }
            }
        }


		/// <summary>
		/// Gems have a Min and Max pair with the same pattern as gold. Each bound is a separate
		/// stored entry, so changing one never rewrites the other.
		/// </summary>
		private static string gemsMinKey = "gemsMin";
        private int _gemsMin;
        public int gemsMin {
            get{ return _gemsMin; }
            set {
                if(_gemsMin != value) {
                    _gemsMin = value;
                    // The stored name is built from _key at the moment of the write. After
                    // LoadFromSavedData switches _key to another record, later writes go under the
                    // new record's names.
                    GDEDataManager.SetInt (_key + "_" + gemsMinKey, _gemsMin);
                }
            }
        }


		private static string gemsMaxKey = "gemsMax";
        private int _gemsMax;
        /// <summary>
        /// Assigning gemsMax only changes memory and the one stored entry. It does not re-check
        /// gemsMin or any other field.
        /// </summary>
        public int gemsMax {
            get{ return _gemsMax; }
            set {
                if(_gemsMax != value) {
                    _gemsMax = value;
                    GDEDataManager.SetInt (_key + "_" + gemsMaxKey, _gemsMax);
                }
            }
        }


		/// <summary>
		/// The experience pair follows the same write-on-change rule. A value is copied to the
		/// store only by this setter or by the store-side reset calls further down.
		/// </summary>
		private static string expMinKey = "expMin";
        private int _expMin;
        public int expMin {
            get{ return _expMin; }
            set {
                if(_expMin != value) {
                    _expMin = value;
                    GDEDataManager.SetInt (_key + "_" + expMinKey, _expMin);
                }
            }
        }


		private static string expMaxKey = "expMax";
        private int _expMax;
        /// <summary>
        /// Setting expMax from 50 to 75 and back to 50 makes two SetInt calls, because each
        /// assignment differs from the value then in the field.
        /// </summary>
        public int expMax {
            get{ return _expMax; }
            set {
                if(_expMax != value) {
                    _expMax = value;
                    GDEDataManager.SetInt (_key + "_" + expMaxKey, _expMax);
                }
            }
        }


		/// <summary>
		/// Tickets have integer Min and Max bounds here, and a separate float ticketsChance
		/// declared with the other floats. The three are stored and reset independently.
		/// </summary>
		private static string ticketsMinKey = "ticketsMin";
        private int _ticketsMin;
        public int ticketsMin {
            get{ return _ticketsMin; }
            set {
                if(_ticketsMin != value) {
                    _ticketsMin = value;
                    GDEDataManager.SetInt (_key + "_" + ticketsMinKey, _ticketsMin);
                }
            }
        }


		private static string ticketsMaxKey = "ticketsMax";
        private int _ticketsMax;
        /// <summary>
        /// ticketsMax has no link to ticketsMin in this class. Callers that need an ordered pair
        /// must keep that order themselves.
        /// </summary>
        public int ticketsMax {
            get{ return _ticketsMax; }
            set {
                if(_ticketsMax != value) {
                    _ticketsMax = value;
                    GDEDataManager.SetInt (_key + "_" + ticketsMaxKey, _ticketsMax);
                }
            }
        }


		/// <summary>
		/// Eight tier groups follow: common, normal, uncommon, rare, epic, legendary, mythical and
		/// ancient. Each has Min, Max and Draws integers here and a DropChance float further down,
		/// all using the same write-on-change setter.
		/// </summary>
		private static string commonMinKey = "commonMin";
        private int _commonMin;
        public int commonMin {
            get{ return _commonMin; }
            set {
                if(_commonMin != value) {
                    _commonMin = value;
                    GDEDataManager.SetInt (_key + "_" + commonMinKey, _commonMin);
                }
            }
        }


		private static string commonMaxKey = "commonMax";
        private int _commonMax;
        /// <summary>
        /// The commonMax setter writes only its own entry. Editing a tier's bounds one at a time
        /// therefore stores each bound as soon as it changes.
        /// </summary>
        public int commonMax {
            get{ return _commonMax; }
            set {
                if(_commonMax != value) {
                    _commonMax = value;
                    GDEDataManager.SetInt (_key + "_" + commonMaxKey, _commonMax);
                }
            }
        }


		/// <summary>
		/// A Draws count is an integer stored separately from drawsList. Nothing in this class
		/// links the per-tier counts to the list's length or contents.
		/// </summary>
		private static string commonDrawsKey = "commonDraws";
        private int _commonDraws;
        public int commonDraws {
            get{ return _commonDraws; }
            set {
                if(_commonDraws != value) {
                    _commonDraws = value;
                    GDEDataManager.SetInt (_key + "_" + commonDrawsKey, _commonDraws);
                }
            }
        }


		/// <summary>
		/// The normal tier repeats the common tier's three integers under its own key names, such
		/// as "chestA_normalMin".
		/// </summary>
		private static string normalMinKey = "normalMin";
        private int _normalMin;
        public int normalMin {
            get{ return _normalMin; }
            set {
                if(_normalMin != value) {
                    _normalMin = value;
                    GDEDataManager.SetInt (_key + "_" + normalMinKey, _normalMin);
                }
            }
        }


		private static string normalMaxKey = "normalMax";
        private int _normalMax;
        /// <summary>
        /// Assigning the value already held, for example 0 on a fresh instance, skips the store
        /// write. A default of 0 is therefore never written by this setter alone.
        /// </summary>
        public int normalMax {
            get{ return _normalMax; }
            set {
                if(_normalMax != value) {
                    _normalMax = value;
                    GDEDataManager.SetInt (_key + "_" + normalMaxKey, _normalMax);
                }
            }
        }


		private static string normalDrawsKey = "normalDraws";
        private int _normalDraws;
        /// <summary>
        /// normalDraws accepts zero or negative counts. Any limit on them is outside this class.
        /// </summary>
        public int normalDraws {
            get{ return _normalDraws; }
            set {
                if(_normalDraws != value) {
                    _normalDraws = value;
                    GDEDataManager.SetInt (_key + "_" + normalDrawsKey, _normalDraws);
                }
            }
        }


		/// <summary>
		/// The uncommon tier uses the same Min, Max and Draws triple. Each member reaches the store
		/// only through its own setter.
		/// </summary>
		private static string uncommonMinKey = "uncommonMin";
        private int _uncommonMin;
        public int uncommonMin {
            get{ return _uncommonMin; }
            set {
                if(_uncommonMin != value) {
                    _uncommonMin = value;
                    GDEDataManager.SetInt (_key + "_" + uncommonMinKey, _uncommonMin);
                }
            }
        }


		private static string uncommonMaxKey = "uncommonMax";
        private int _uncommonMax;
        /// <summary>
        /// Store name example: with _key "chestA", this setter writes "chestA_uncommonMax".
        /// </summary>
        public int uncommonMax {
            get{ return _uncommonMax; }
            set {
                if(_uncommonMax != value) {
                    _uncommonMax = value;
                    GDEDataManager.SetInt (_key + "_" + uncommonMaxKey, _uncommonMax);
                }
            }
        }


		private static string uncommonDrawsKey = "uncommonDraws";
        private int _uncommonDraws;
        /// <summary>
        /// Setting uncommonDraws does not touch uncommonDropChance. The count and the chance are
        /// stored under different names and reset separately.
        /// </summary>
        public int uncommonDraws {
            get{ return _uncommonDraws; }
            set {
                if(_uncommonDraws != value) {
                    _uncommonDraws = value;
                    GDEDataManager.SetInt (_key + "_" + uncommonDrawsKey, _uncommonDraws);
                }
            }
        }


		/// <summary>
		/// The rare tier's triple begins here. Its names differ from the other tiers only in the
		/// "rare" prefix, so a typo in any key string would split reads and writes.
		/// </summary>
		private static string rareMinKey = "rareMin";
        private int _rareMin;
        public int rareMin {
            get{ return _rareMin; }
            set {
                if(_rareMin != value) {
                    _rareMin = value;
                    GDEDataManager.SetInt (_key + "_" + rareMinKey, _rareMin);
                }
            }
        }


		private static string rareMaxKey = "rareMax";
        private int _rareMax;
        /// <summary>
        /// rareMax is written on change only. Repeated UI updates with an unchanged value cost no
        /// store calls.
        /// </summary>
        public int rareMax {
            get{ return _rareMax; }
            set {
                if(_rareMax != value) {
                    _rareMax = value;
                    GDEDataManager.SetInt (_key + "_" + rareMaxKey, _rareMax);
                }
            }
        }


		private static string rareDrawsKey = "rareDraws";
        private int _rareDraws;
        /// <summary>
        /// rareDraws is an int, like every Draws field; fractional counts cannot be held.
        /// </summary>
        public int rareDraws {
            get{ return _rareDraws; }
            set {
                if(_rareDraws != value) {
                    _rareDraws = value;
                    GDEDataManager.SetInt (_key + "_" + rareDrawsKey, _rareDraws);
                }
            }
        }


		/// <summary>
		/// The epic tier triple follows the same setter rule as the tiers above it.
		/// </summary>
		private static string epicMinKey = "epicMin";
        private int _epicMin;
        public int epicMin {
            get{ return _epicMin; }
            set {
                if(_epicMin != value) {
                    _epicMin = value;
                    GDEDataManager.SetInt (_key + "_" + epicMinKey, _epicMin);
                }
            }
        }


		private static string epicMaxKey = "epicMax";
        private int _epicMax;
        /// <summary>
        /// Example: the field holds 3 and 5 is assigned, so the field becomes 5 and SetInt stores 5
        /// under "_key_epicMax".
        /// </summary>
        public int epicMax {
            get{ return _epicMax; }
            set {
                if(_epicMax != value) {
                    _epicMax = value;
                    GDEDataManager.SetInt (_key + "_" + epicMaxKey, _epicMax);
                }
            }
        }


		private static string epicDrawsKey = "epicDraws";
        private int _epicDraws;
        /// <summary>
        /// epicDraws has its own Reset_epicDraws below, which restores only this entry and leaves
        /// the other epic fields alone.
        /// </summary>
        public int epicDraws {
            get{ return _epicDraws; }
            set {
                if(_epicDraws != value) {
                    _epicDraws = value;
                    GDEDataManager.SetInt (_key + "_" + epicDrawsKey, _epicDraws);
                }
            }
        }


		/// <summary>
		/// The legendary tier's Min, Max and Draws are declared next, each with its own static key
		/// string.
		/// </summary>
		private static string legendaryMinKey = "legendaryMin";
        private int _legendaryMin;
        public int legendaryMin {
            get{ return _legendaryMin; }
            set {
                if(_legendaryMin != value) {
                    _legendaryMin = value;
                    GDEDataManager.SetInt (_key + "_" + legendaryMinKey, _legendaryMin);
                }
            }
        }


		private static string legendaryMaxKey = "legendaryMax";
        private int _legendaryMax;
        /// <summary>
        /// The key string is static and shared by all instances. Only _key tells apart the records
        /// of different chests.
        /// </summary>
        public int legendaryMax {
            get{ return _legendaryMax; }
            set {
                if(_legendaryMax != value) {
                    _legendaryMax = value;
                    GDEDataManager.SetInt (_key + "_" + legendaryMaxKey, _legendaryMax);
                }
            }
        }


		private static string legendaryDrawsKey = "legendaryDraws";
        private int _legendaryDraws;
        /// <summary>
        /// legendaryDraws, like the other Draws fields, is read by TryGetInt in LoadFromDict and by
        /// GetInt in LoadFromSavedData, in that order.
        /// </summary>
        public int legendaryDraws {
            get{ return _legendaryDraws; }
            set {
                if(_legendaryDraws != value) {
                    _legendaryDraws = value;
                    GDEDataManager.SetInt (_key + "_" + legendaryDrawsKey, _legendaryDraws);
                }
            }
        }


		/// <summary>
		/// The mythical tier triple uses the same write-on-change pattern as the earlier tiers.
		/// </summary>
		private static string mythicalMinKey = "mythicalMin";
        private int _mythicalMin;
        public int mythicalMin {
            get{ return _mythicalMin; }
            set {
                if(_mythicalMin != value) {
                    _mythicalMin = value;
                    GDEDataManager.SetInt (_key + "_" + mythicalMinKey, _mythicalMin);
                }
            }
        }


		private static string mythicalMaxKey = "mythicalMax";
        private int _mythicalMax;
        /// <summary>
        /// mythicalMax writes through immediately. No batching or deferred save happens in this
        /// class.
        /// </summary>
        public int mythicalMax {
            get{ return _mythicalMax; }
            set {
                if(_mythicalMax != value) {
                    _mythicalMax = value;
                    GDEDataManager.SetInt (_key + "_" + mythicalMaxKey, _mythicalMax);
                }
            }
        }


		private static string mythicalDrawsKey = "mythicalDraws";
        private int _mythicalDraws;
        /// <summary>
        /// Zero is the C# default for mythicalDraws until a load assigns a value.
        /// </summary>
        public int mythicalDraws {
            get{ return _mythicalDraws; }
            set {
                if(_mythicalDraws != value) {
                    _mythicalDraws = value;
                    GDEDataManager.SetInt (_key + "_" + mythicalDrawsKey, _mythicalDraws);
                }
            }
        }


		/// <summary>
		/// The ancient tier is the last integer group. After it come the ten float fields.
		/// </summary>
		private static string ancientMinKey = "ancientMin";
        private int _ancientMin;
        public int ancientMin {
            get{ return _ancientMin; }
            set {
                if(_ancientMin != value) {
                    _ancientMin = value;
                    GDEDataManager.SetInt (_key + "_" + ancientMinKey, _ancientMin);
                }
            }
        }


		private static string ancientMaxKey = "ancientMax";
        private int _ancientMax;
        /// <summary>
        /// ancientMax follows the same rules: exact comparison, and a write only on change.
        /// </summary>
        public int ancientMax {
            get{ return _ancientMax; }
            set {
                if(_ancientMax != value) {
                    _ancientMax = value;
                    GDEDataManager.SetInt (_key + "_" + ancientMaxKey, _ancientMax);
                }
            }
        }


		private static string ancientDrawsKey = "ancientDraws";
        private int _ancientDraws;
        /// <summary>
        /// ancientDraws is the final integer in the load order of both LoadFromDict and
        /// LoadFromSavedData.
        /// </summary>
        public int ancientDraws {
            get{ return _ancientDraws; }
            set {
                if(_ancientDraws != value) {
                    _ancientDraws = value;
                    GDEDataManager.SetInt (_key + "_" + ancientDrawsKey, _ancientDraws);
                }
            }
        }


		/// <summary>
		/// Float setters compare with !=, which is exact. Assigning float.NaN always counts as a
		/// change, because NaN != NaN is true, so each such assignment calls SetFloat again.
		/// </summary>
		private static string openTimeKey = "openTime";
        private float _openTime;
        public float openTime {
            get{ return _openTime; }
            set {
                if(_openTime != value) {
                    _openTime = value;
                    GDEDataManager.SetFloat (_key + "_" + openTimeKey, _openTime);
                }
            }
        }


		private static string ticketsChanceKey = "ticketsChance";
        private float _ticketsChance;
        /// <summary>
        /// Stored as a float with no range check. A value such as 1.5 or -0.2 is kept and written
        /// as given.
        /// </summary>
        public float ticketsChance {
            get{ return _ticketsChance; }
            set {
                if(_ticketsChance != value) {
                    _ticketsChance = value;
                    GDEDataManager.SetFloat (_key + "_" + ticketsChanceKey, _ticketsChance);
                }
            }
        }


		/// <summary>
		/// The per-tier DropChance floats start here, one per tier in the same order as the integer
		/// groups. Nothing here requires the eight chances to sum to any total.
		/// </summary>
		private static string commonDropChanceKey = "commonDropChance";
        private float _commonDropChance;
        public float commonDropChance {
            get{ return _commonDropChance; }
            set {
                if(_commonDropChance != value) {
                    _commonDropChance = value;
                    GDEDataManager.SetFloat (_key + "_" + commonDropChanceKey, _commonDropChance);
                }
            }
        }


		private static string normalDropChanceKey = "normalDropChance";
        private float _normalDropChance;
        /// <summary>
        /// Setting 0.25f when the field already holds 0.25f skips the write. Setting 0.5f stores
        /// 0.5f under "_key_normalDropChance".
        /// </summary>
        public float normalDropChance {
            get{ return _normalDropChance; }
            set {
                if(_normalDropChance != value) {
                    _normalDropChance = value;
                    GDEDataManager.SetFloat (_key + "_" + normalDropChanceKey, _normalDropChance);
                }
            }
        }


		private static string uncommonDropChanceKey = "uncommonDropChance";
        private float _uncommonDropChance;
        /// <summary>
        /// uncommonDropChance is independent of uncommonMin, uncommonMax and uncommonDraws in both
        /// storage and reset.
        /// </summary>
        public float uncommonDropChance {
            get{ return _uncommonDropChance; }
            set {
                if(_uncommonDropChance != value) {
                    _uncommonDropChance = value;
                    GDEDataManager.SetFloat (_key + "_" + uncommonDropChanceKey, _uncommonDropChance);
                }
            }
        }


		private static string rareDropChanceKey = "rareDropChance";
        private float _rareDropChance;
        /// <summary>
        /// rareDropChance uses SetFloat, so its stored entry is a float, and it is read back with
        /// GetFloat and TryGetFloat.
        /// </summary>
        public float rareDropChance {
            get{ return _rareDropChance; }
            set {
                if(_rareDropChance != value) {
                    _rareDropChance = value;
                    GDEDataManager.SetFloat (_key + "_" + rareDropChanceKey, _rareDropChance);
                }
            }
        }


		private static string epicDropChanceKey = "epicDropChance";
        private float _epicDropChance;
        /// <summary>
        /// The epic chance follows the same exact-comparison rule as the other floats.
        /// </summary>
        public float epicDropChance {
            get{ return _epicDropChance; }
            set {
                if(_epicDropChance != value) {
                    _epicDropChance = value;
                    GDEDataManager.SetFloat (_key + "_" + epicDropChanceKey, _epicDropChance);
                }
            }
        }


		private static string legendaryDropChanceKey = "legendaryDropChance";
        private float _legendaryDropChance;
        /// <summary>
        /// legendaryDropChance is written immediately on change, like every property here.
        /// </summary>
        public float legendaryDropChance {
            get{ return _legendaryDropChance; }
            set {
                if(_legendaryDropChance != value) {
                    _legendaryDropChance = value;
                    GDEDataManager.SetFloat (_key + "_" + legendaryDropChanceKey, _legendaryDropChance);
                }
            }
        }


		private static string mythicalDropChanceKey = "mythicalDropChance";
        private float _mythicalDropChance;
        /// <summary>
        /// The mythical chance accepts any float, including values above 1 or below 0.
        /// </summary>
        public float mythicalDropChance {
            get{ return _mythicalDropChance; }
            set {
                if(_mythicalDropChance != value) {
                    _mythicalDropChance = value;
                    GDEDataManager.SetFloat (_key + "_" + mythicalDropChanceKey, _mythicalDropChance);
                }
            }
        }


		private static string ancientDropChanceKey = "ancientDropChance";
        private float _ancientDropChance;
        /// <summary>
        /// ancientDropChance is the last float field and the last float read in both load methods.
        /// </summary>
        public float ancientDropChance {
            get{ return _ancientDropChance; }
            set {
                if(_ancientDropChance != value) {
                    _ancientDropChance = value;
                    GDEDataManager.SetFloat (_key + "_" + ancientDropChanceKey, _ancientDropChance);
                }
            }
        }


		/// <summary>
		/// String != compares contents, so assigning an equal string built elsewhere does not
		/// write. Assigning null when the field is already null also skips the write.
		/// </summary>
		private static string codeNamePatternKey = "codeNamePattern";
        private string _codeNamePattern;
        public string codeNamePattern {
            get{ return _codeNamePattern; }
            set {
                if(_codeNamePattern != value) {
                    _codeNamePattern = value;
                    GDEDataManager.SetString (_key + "_" + codeNamePatternKey, _codeNamePattern);
                }
            }
        }


		private static string rarityKey = "rarity";
        private string _rarity;
        /// <summary>
        /// Changing from null to "" counts as a change and calls SetString, because null and the
        /// empty string are not equal under !=.
        /// </summary>
        public string rarity {
            get{ return _rarity; }
            set {
                if(_rarity != value) {
                    _rarity = value;
                    GDEDataManager.SetString (_key + "_" + rarityKey, _rarity);
                }
            }
        }


		private static string chestDropTypeKey = "chestDropType";
        private string _chestDropType;
        /// <summary>
        /// chestDropType is stored as free text. No set of allowed values is checked here.
        /// </summary>
        public string chestDropType {
            get{ return _chestDropType; }
            set {
                if(_chestDropType != value) {
                    _chestDropType = value;
                    GDEDataManager.SetString (_key + "_" + chestDropTypeKey, _chestDropType);
                }
            }
        }


		private static string skinNameKey = "skinName";
        private string _skinName;
        /// <summary>
        /// skinName is a string stored under "_key_skinName". It is written only when its contents
        /// change.
        /// </summary>
        public string skinName {
            get{ return _skinName; }
            set {
                if(_skinName != value) {
                    _skinName = value;
                    GDEDataManager.SetString (_key + "_" + skinNameKey, _skinName);
                }
            }
        }


		private static string packageNameKey = "packageName";
        private string _packageName;
        /// <summary>
        /// packageName follows the same string setter rule as the other text fields.
        /// </summary>
        public string packageName {
            get{ return _packageName; }
            set {
                if(_packageName != value) {
                    _packageName = value;
                    GDEDataManager.SetString (_key + "_" + packageNameKey, _packageName);
                }
            }
        }


		private static string chestTypeKey = "chestType";
        private string _chestType;
        /// <summary>
        /// chestType is declared last among the strings but reset last in ResetAll. The order of
        /// ResetToDefault calls there does not follow declaration order.
        /// </summary>
        public string chestType {
            get{ return _chestType; }
            set {
                if(_chestType != value) {
                    _chestType = value;
                    GDEDataManager.SetString (_key + "_" + chestTypeKey, _chestType);
                }
            }
        }


		private static string drawsListKey = "drawsList";
        /// <summary>
        /// This is a public list field with no setter logic. Adding to it, removing from it or
        /// replacing it changes only memory; the store sees the list only after Set_drawsList.
        /// </summary>
        public List<string> drawsList;
        /// <summary>
        /// Writes the whole current list under "_key_drawsList" each time it is called, with no
        /// change check, so calling it twice writes twice.
        /// </summary>
        public void Set_drawsList()
        {
            GDEDataManager.SetStringList(_key + "_" + drawsListKey, drawsList);
        }

        #endregion

        /// <summary>
        /// Sets _key first so both branches use the new record key. It then copies dictionary
        /// values into the fields and finishes with LoadFromSavedData, so store values are applied
        /// after the dictionary values.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
            _key = dataKey;
            // A null dictionary leaves nothing to copy. The fields are then read from the store
            // alone, starting from whatever they held before this call.
            if(dict == null)
            {
                LoadFromSavedData(dataKey);
                return;
            }
            // Each TryGet call must assign its out argument, as C# requires of an out parameter.
            // So every field listed is overwritten on this path whether or not its key is in the
            // dictionary.
            dict.TryGetInt (goldMinKey, out _goldMin);
            dict.TryGetInt (goldMaxKey, out _goldMax);
            dict.TryGetInt (gemsMinKey, out _gemsMin);
            dict.TryGetInt (gemsMaxKey, out _gemsMax);
            dict.TryGetInt (expMinKey, out _expMin);
            dict.TryGetInt (expMaxKey, out _expMax);
            dict.TryGetInt (ticketsMinKey, out _ticketsMin);
            dict.TryGetInt (ticketsMaxKey, out _ticketsMax);
            dict.TryGetInt (commonMinKey, out _commonMin);
            dict.TryGetInt (commonMaxKey, out _commonMax);
            dict.TryGetInt (commonDrawsKey, out _commonDraws);
            dict.TryGetInt (normalMinKey, out _normalMin);
            dict.TryGetInt (normalMaxKey, out _normalMax);
            dict.TryGetInt (normalDrawsKey, out _normalDraws);
            dict.TryGetInt (uncommonMinKey, out _uncommonMin);
            dict.TryGetInt (uncommonMaxKey, out _uncommonMax);
            dict.TryGetInt (uncommonDrawsKey, out _uncommonDraws);
            dict.TryGetInt (rareMinKey, out _rareMin);
            dict.TryGetInt (rareMaxKey, out _rareMax);
            dict.TryGetInt (rareDrawsKey, out _rareDraws);
            dict.TryGetInt (epicMinKey, out _epicMin);
            dict.TryGetInt (epicMaxKey, out _epicMax);
            dict.TryGetInt (epicDrawsKey, out _epicDraws);
            dict.TryGetInt (legendaryMinKey, out _legendaryMin);
            dict.TryGetInt (legendaryMaxKey, out _legendaryMax);
            dict.TryGetInt (legendaryDrawsKey, out _legendaryDraws);
            dict.TryGetInt (mythicalMinKey, out _mythicalMin);
            dict.TryGetInt (mythicalMaxKey, out _mythicalMax);
            dict.TryGetInt (mythicalDrawsKey, out _mythicalDraws);
            dict.TryGetInt (ancientMinKey, out _ancientMin);
            dict.TryGetInt (ancientMaxKey, out _ancientMax);
            dict.TryGetInt (ancientDrawsKey, out _ancientDraws);
            // The ten float reads follow the 32 integer reads. Each targets a distinct field, so
            // their order among themselves does not change the result.
            dict.TryGetFloat (openTimeKey, out _openTime);
            dict.TryGetFloat (ticketsChanceKey, out _ticketsChance);
            dict.TryGetFloat (commonDropChanceKey, out _commonDropChance);
            dict.TryGetFloat (normalDropChanceKey, out _normalDropChance);
            dict.TryGetFloat (uncommonDropChanceKey, out _uncommonDropChance);
            dict.TryGetFloat (rareDropChanceKey, out _rareDropChance);
            dict.TryGetFloat (epicDropChanceKey, out _epicDropChance);
            dict.TryGetFloat (legendaryDropChanceKey, out _legendaryDropChance);
            dict.TryGetFloat (mythicalDropChanceKey, out _mythicalDropChance);
            dict.TryGetFloat (ancientDropChanceKey, out _ancientDropChance);
            // The six string fields are read after the floats. Their values become the second
            // argument passed to GetString in LoadFromSavedData.
            dict.TryGetString (codeNamePatternKey, out _codeNamePattern);
            dict.TryGetString (rarityKey, out _rarity);
            dict.TryGetString (chestDropTypeKey, out _chestDropType);
            dict.TryGetString (skinNameKey, out _skinName);
            dict.TryGetString (packageNameKey, out _packageName);
            dict.TryGetString (chestTypeKey, out _chestType);
            // drawsList is reassigned from the reader's out value. A caller's reference to the
            // previous list is not updated by this load.
            dict.TryGetStringList (drawsListKey, out drawsList);
            // Called last so store values are applied over the dictionary values just read. Placed
            // before the TryGet calls, its results would be overwritten by them.
            LoadFromSavedData(dataKey);
        }

        /// <summary>
        /// Sets _key and then reads every field from the store. Each Get call receives the field's
        /// present value as its second argument; when reached from LoadFromDict, that is the
        /// dictionary value just copied.
        /// </summary>
        public override void LoadFromSavedData(string dataKey)
        {
            _key = dataKey;
            // With _key "chestA" this reads "chestA_goldMin", the same name the goldMin setter
            // writes to.
            _goldMin = GDEDataManager.GetInt (_key + "_" + goldMinKey, _goldMin);
            _goldMax = GDEDataManager.GetInt (_key + "_" + goldMaxKey, _goldMax);
            _gemsMin = GDEDataManager.GetInt (_key + "_" + gemsMinKey, _gemsMin);
            _gemsMax = GDEDataManager.GetInt (_key + "_" + gemsMaxKey, _gemsMax);
            _expMin = GDEDataManager.GetInt (_key + "_" + expMinKey, _expMin);
            _expMax = GDEDataManager.GetInt (_key + "_" + expMaxKey, _expMax);
            _ticketsMin = GDEDataManager.GetInt (_key + "_" + ticketsMinKey, _ticketsMin);
            _ticketsMax = GDEDataManager.GetInt (_key + "_" + ticketsMaxKey, _ticketsMax);
            _commonMin = GDEDataManager.GetInt (_key + "_" + commonMinKey, _commonMin);
            _commonMax = GDEDataManager.GetInt (_key + "_" + commonMaxKey, _commonMax);
            _commonDraws = GDEDataManager.GetInt (_key + "_" + commonDrawsKey, _commonDraws);
            _normalMin = GDEDataManager.GetInt (_key + "_" + normalMinKey, _normalMin);
            _normalMax = GDEDataManager.GetInt (_key + "_" + normalMaxKey, _normalMax);
            _normalDraws = GDEDataManager.GetInt (_key + "_" + normalDrawsKey, _normalDraws);
            _uncommonMin = GDEDataManager.GetInt (_key + "_" + uncommonMinKey, _uncommonMin);
            _uncommonMax = GDEDataManager.GetInt (_key + "_" + uncommonMaxKey, _uncommonMax);
            _uncommonDraws = GDEDataManager.GetInt (_key + "_" + uncommonDrawsKey, _uncommonDraws);
            _rareMin = GDEDataManager.GetInt (_key + "_" + rareMinKey, _rareMin);
            _rareMax = GDEDataManager.GetInt (_key + "_" + rareMaxKey, _rareMax);
            _rareDraws = GDEDataManager.GetInt (_key + "_" + rareDrawsKey, _rareDraws);
            _epicMin = GDEDataManager.GetInt (_key + "_" + epicMinKey, _epicMin);
            _epicMax = GDEDataManager.GetInt (_key + "_" + epicMaxKey, _epicMax);
            _epicDraws = GDEDataManager.GetInt (_key + "_" + epicDrawsKey, _epicDraws);
            _legendaryMin = GDEDataManager.GetInt (_key + "_" + legendaryMinKey, _legendaryMin);
            _legendaryMax = GDEDataManager.GetInt (_key + "_" + legendaryMaxKey, _legendaryMax);
            _legendaryDraws = GDEDataManager.GetInt (_key + "_" + legendaryDrawsKey, _legendaryDraws);
            _mythicalMin = GDEDataManager.GetInt (_key + "_" + mythicalMinKey, _mythicalMin);
            _mythicalMax = GDEDataManager.GetInt (_key + "_" + mythicalMaxKey, _mythicalMax);
            _mythicalDraws = GDEDataManager.GetInt (_key + "_" + mythicalDrawsKey, _mythicalDraws);
            _ancientMin = GDEDataManager.GetInt (_key + "_" + ancientMinKey, _ancientMin);
            _ancientMax = GDEDataManager.GetInt (_key + "_" + ancientMaxKey, _ancientMax);
            _ancientDraws = GDEDataManager.GetInt (_key + "_" + ancientDrawsKey, _ancientDraws);
            // Floats are read with GetFloat under the same key-plus-underscore naming that
            // SetFloat uses in the float setters.
            _openTime = GDEDataManager.GetFloat (_key + "_" + openTimeKey, _openTime);
            _ticketsChance = GDEDataManager.GetFloat (_key + "_" + ticketsChanceKey, _ticketsChance);
            _commonDropChance = GDEDataManager.GetFloat (_key + "_" + commonDropChanceKey, _commonDropChance);
            _normalDropChance = GDEDataManager.GetFloat (_key + "_" + normalDropChanceKey, _normalDropChance);
            _uncommonDropChance = GDEDataManager.GetFloat (_key + "_" + uncommonDropChanceKey, _uncommonDropChance);
            _rareDropChance = GDEDataManager.GetFloat (_key + "_" + rareDropChanceKey, _rareDropChance);
            _epicDropChance = GDEDataManager.GetFloat (_key + "_" + epicDropChanceKey, _epicDropChance);
            _legendaryDropChance = GDEDataManager.GetFloat (_key + "_" + legendaryDropChanceKey, _legendaryDropChance);
            _mythicalDropChance = GDEDataManager.GetFloat (_key + "_" + mythicalDropChanceKey, _mythicalDropChance);
            _ancientDropChance = GDEDataManager.GetFloat (_key + "_" + ancientDropChanceKey, _ancientDropChance);
            // Strings are read with GetString, passing the field's current value, which may be
            // null on a fresh instance.
            _codeNamePattern = GDEDataManager.GetString (_key + "_" + codeNamePatternKey, _codeNamePattern);
            _rarity = GDEDataManager.GetString (_key + "_" + rarityKey, _rarity);
            _chestDropType = GDEDataManager.GetString (_key + "_" + chestDropTypeKey, _chestDropType);
            _skinName = GDEDataManager.GetString (_key + "_" + skinNameKey, _skinName);
            _packageName = GDEDataManager.GetString (_key + "_" + packageNameKey, _packageName);
            _chestType = GDEDataManager.GetString (_key + "_" + chestTypeKey, _chestType);
            // drawsList is reassigned from the call's return value, like the other fields, rather
            // than filled in place.
            drawsList = GDEDataManager.GetStringList (_key + "_" + drawsListKey, drawsList);
        }

        #region Reset Methods

        /// <summary>
        /// Resets one entry: asks the store to reset goldMinKey for this _key, then reads goldMin
        /// from the dictionary Get returns and assigns the backing field directly, so the setter's
        /// write is not triggered.
        /// </summary>
        public void Reset_goldMin()
		{
			GDEDataManager.ResetToDefault (_key, goldMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            // This reads the Get dictionary, not the GetInt path LoadFromSavedData uses. TryGetInt
            // writes its out argument, so the field is assigned even when the key is absent.
            data.TryGetInt (goldMinKey, out _goldMin);
        }

        public void Reset_goldMax()
		{
			GDEDataManager.ResetToDefault (_key, goldMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (goldMaxKey, out _goldMax);
        }

        /// <summary>
        /// Touches only gemsMin. gemsMax and every other field keep their in-memory values.
        /// </summary>
        public void Reset_gemsMin()
		{
			GDEDataManager.ResetToDefault (_key, gemsMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (gemsMinKey, out _gemsMin);
        }

        /// <summary>
        /// The dictionary is fetched again on each Reset call, so resetting both gem bounds calls
        /// Get twice.
        /// </summary>
        public void Reset_gemsMax()
		{
			GDEDataManager.ResetToDefault (_key, gemsMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (gemsMaxKey, out _gemsMax);
        }

        /// <summary>
        /// Same three steps as Reset_goldMin, applied to expMin.
        /// </summary>
        public void Reset_expMin()
		{
			GDEDataManager.ResetToDefault (_key, expMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (expMinKey, out _expMin);
        }

        public void Reset_expMax()
		{
			GDEDataManager.ResetToDefault (_key, expMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (expMaxKey, out _expMax);
        }

        /// <summary>
        /// Resetting ticketsMin leaves ticketsChance alone. That float has its own
        /// Reset_ticketsChance.
        /// </summary>
        public void Reset_ticketsMin()
		{
			GDEDataManager.ResetToDefault (_key, ticketsMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (ticketsMinKey, out _ticketsMin);
        }

        public void Reset_ticketsMax()
		{
			GDEDataManager.ResetToDefault (_key, ticketsMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (ticketsMaxKey, out _ticketsMax);
        }

        public void Reset_commonMin()
		{
			GDEDataManager.ResetToDefault (_key, commonMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (commonMinKey, out _commonMin);
        }

        public void Reset_commonMax()
		{
			GDEDataManager.ResetToDefault (_key, commonMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (commonMaxKey, out _commonMax);
        }

        /// <summary>
        /// Resetting commonDraws leaves drawsList unchanged. The list has its own Reset_drawsList.
        /// </summary>
        public void Reset_commonDraws()
		{
			GDEDataManager.ResetToDefault (_key, commonDrawsKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (commonDrawsKey, out _commonDraws);
        }

        public void Reset_normalMin()
		{
			GDEDataManager.ResetToDefault (_key, normalMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (normalMinKey, out _normalMin);
        }

        public void Reset_normalMax()
		{
			GDEDataManager.ResetToDefault (_key, normalMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (normalMaxKey, out _normalMax);
        }

        /// <summary>
        /// The field changes only in memory here. The store entry was already handled by
        /// ResetToDefault just before.
        /// </summary>
        public void Reset_normalDraws()
		{
			GDEDataManager.ResetToDefault (_key, normalDrawsKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (normalDrawsKey, out _normalDraws);
        }

        public void Reset_uncommonMin()
		{
			GDEDataManager.ResetToDefault (_key, uncommonMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (uncommonMinKey, out _uncommonMin);
        }

        public void Reset_uncommonMax()
		{
			GDEDataManager.ResetToDefault (_key, uncommonMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (uncommonMaxKey, out _uncommonMax);
        }

        public void Reset_uncommonDraws()
		{
			GDEDataManager.ResetToDefault (_key, uncommonDrawsKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (uncommonDrawsKey, out _uncommonDraws);
        }

        public void Reset_rareMin()
		{
			GDEDataManager.ResetToDefault (_key, rareMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (rareMinKey, out _rareMin);
        }

        public void Reset_rareMax()
		{
			GDEDataManager.ResetToDefault (_key, rareMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (rareMaxKey, out _rareMax);
        }

        /// <summary>
        /// Each tier field has its own reset, so a whole tier takes three integer resets plus its
        /// DropChance reset.
        /// </summary>
        public void Reset_rareDraws()
		{
			GDEDataManager.ResetToDefault (_key, rareDrawsKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (rareDrawsKey, out _rareDraws);
        }

        public void Reset_epicMin()
		{
			GDEDataManager.ResetToDefault (_key, epicMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (epicMinKey, out _epicMin);
        }

        public void Reset_epicMax()
		{
			GDEDataManager.ResetToDefault (_key, epicMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (epicMaxKey, out _epicMax);
        }

        public void Reset_epicDraws()
		{
			GDEDataManager.ResetToDefault (_key, epicDrawsKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (epicDrawsKey, out _epicDraws);
        }

        public void Reset_legendaryMin()
		{
			GDEDataManager.ResetToDefault (_key, legendaryMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (legendaryMinKey, out _legendaryMin);
        }

        public void Reset_legendaryMax()
		{
			GDEDataManager.ResetToDefault (_key, legendaryMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (legendaryMaxKey, out _legendaryMax);
        }

        public void Reset_legendaryDraws()
		{
			GDEDataManager.ResetToDefault (_key, legendaryDrawsKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (legendaryDrawsKey, out _legendaryDraws);
        }

        public void Reset_mythicalMin()
		{
			GDEDataManager.ResetToDefault (_key, mythicalMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (mythicalMinKey, out _mythicalMin);
        }

        public void Reset_mythicalMax()
		{
			GDEDataManager.ResetToDefault (_key, mythicalMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (mythicalMaxKey, out _mythicalMax);
        }

        public void Reset_mythicalDraws()
		{
			GDEDataManager.ResetToDefault (_key, mythicalDrawsKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (mythicalDrawsKey, out _mythicalDraws);
        }

        public void Reset_ancientMin()
		{
			GDEDataManager.ResetToDefault (_key, ancientMinKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (ancientMinKey, out _ancientMin);
        }

        public void Reset_ancientMax()
		{
			GDEDataManager.ResetToDefault (_key, ancientMaxKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (ancientMaxKey, out _ancientMax);
        }

        /// <summary>
        /// The last integer reset. The float resets below read with TryGetFloat instead of
        /// TryGetInt.
        /// </summary>
        public void Reset_ancientDraws()
		{
			GDEDataManager.ResetToDefault (_key, ancientDrawsKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetInt (ancientDrawsKey, out _ancientDraws);
        }

        /// <summary>
        /// Reads openTime back as a float from the Get dictionary after the store reset for
        /// openTimeKey.
        /// </summary>
        public void Reset_openTime()
		{
			GDEDataManager.ResetToDefault (_key, openTimeKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetFloat (openTimeKey, out _openTime);
        }

        /// <summary>
        /// ticketsChance is reset independently of ticketsMin and ticketsMax.
        /// </summary>
        public void Reset_ticketsChance()
		{
			GDEDataManager.ResetToDefault (_key, ticketsChanceKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetFloat (ticketsChanceKey, out _ticketsChance);
        }

        public void Reset_commonDropChance()
		{
			GDEDataManager.ResetToDefault (_key, commonDropChanceKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetFloat (commonDropChanceKey, out _commonDropChance);
        }

        public void Reset_normalDropChance()
		{
			GDEDataManager.ResetToDefault (_key, normalDropChanceKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetFloat (normalDropChanceKey, out _normalDropChance);
        }

        public void Reset_uncommonDropChance()
		{
			GDEDataManager.ResetToDefault (_key, uncommonDropChanceKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetFloat (uncommonDropChanceKey, out _uncommonDropChance);
        }

        public void Reset_rareDropChance()
		{
			GDEDataManager.ResetToDefault (_key, rareDropChanceKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetFloat (rareDropChanceKey, out _rareDropChance);
        }

        public void Reset_epicDropChance()
		{
			GDEDataManager.ResetToDefault (_key, epicDropChanceKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetFloat (epicDropChanceKey, out _epicDropChance);
        }

        public void Reset_legendaryDropChance()
		{
			GDEDataManager.ResetToDefault (_key, legendaryDropChanceKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetFloat (legendaryDropChanceKey, out _legendaryDropChance);
        }

        public void Reset_mythicalDropChance()
		{
			GDEDataManager.ResetToDefault (_key, mythicalDropChanceKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetFloat (mythicalDropChanceKey, out _mythicalDropChance);
        }

        /// <summary>
        /// The final DropChance reset. Like the others, it assigns the backing field without
        /// calling SetFloat.
        /// </summary>
        public void Reset_ancientDropChance()
		{
			GDEDataManager.ResetToDefault (_key, ancientDropChanceKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetFloat (ancientDropChanceKey, out _ancientDropChance);
        }

        /// <summary>
        /// String resets read through TryGetString, which assigns the field even when the key is
        /// missing, because the argument is out.
        /// </summary>
        public void Reset_codeNamePattern()
		{
			GDEDataManager.ResetToDefault (_key, codeNamePatternKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetString (codeNamePatternKey, out _codeNamePattern);
        }

        public void Reset_rarity()
		{
			GDEDataManager.ResetToDefault (_key, rarityKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetString (rarityKey, out _rarity);
        }

        public void Reset_chestDropType()
		{
			GDEDataManager.ResetToDefault (_key, chestDropTypeKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetString (chestDropTypeKey, out _chestDropType);
        }

        public void Reset_skinName()
		{
			GDEDataManager.ResetToDefault (_key, skinNameKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetString (skinNameKey, out _skinName);
        }

        public void Reset_packageName()
		{
			GDEDataManager.ResetToDefault (_key, packageNameKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetString (packageNameKey, out _packageName);
        }

        public void Reset_chestType()
		{
			GDEDataManager.ResetToDefault (_key, chestTypeKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetString (chestTypeKey, out _chestType);
        }

        /// <summary>
        /// Replaces the drawsList reference with the list read from Get's dictionary. In-memory
        /// edits made to the old list and never passed to Set_drawsList are dropped from this
        /// object.
        /// </summary>
        public void Reset_drawsList()
		{
			GDEDataManager.ResetToDefault (_key, drawsListKey);
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            data.TryGetStringList (drawsListKey, out drawsList);
        }

        /// <summary>
        /// Resets all 49 stored entries, one ResetToDefault call per key, then fetches the record
        /// once and reloads every field through LoadFromDict.
        /// </summary>
        public void ResetAll()
        {
			// A new field's key must be added to this list as well. Otherwise its stored entry is
			// not reset here, and the reload below applies whatever the store still holds.
			GDEDataManager.ResetToDefault (_key, codeNamePatternKey);
			GDEDataManager.ResetToDefault (_key, rarityKey);
			GDEDataManager.ResetToDefault (_key, chestDropTypeKey);
			GDEDataManager.ResetToDefault (_key, skinNameKey);
			GDEDataManager.ResetToDefault (_key, packageNameKey);
			GDEDataManager.ResetToDefault (_key, openTimeKey);
			GDEDataManager.ResetToDefault (_key, goldMinKey);
			GDEDataManager.ResetToDefault (_key, goldMaxKey);
			GDEDataManager.ResetToDefault (_key, gemsMinKey);
			GDEDataManager.ResetToDefault (_key, gemsMaxKey);
			GDEDataManager.ResetToDefault (_key, expMinKey);
			GDEDataManager.ResetToDefault (_key, expMaxKey);
			GDEDataManager.ResetToDefault (_key, ticketsChanceKey);
			GDEDataManager.ResetToDefault (_key, ticketsMinKey);
			GDEDataManager.ResetToDefault (_key, ticketsMaxKey);
			GDEDataManager.ResetToDefault (_key, commonMinKey);
			GDEDataManager.ResetToDefault (_key, commonMaxKey);
			GDEDataManager.ResetToDefault (_key, commonDrawsKey);
			GDEDataManager.ResetToDefault (_key, commonDropChanceKey);
			GDEDataManager.ResetToDefault (_key, normalMinKey);
			GDEDataManager.ResetToDefault (_key, normalMaxKey);
			GDEDataManager.ResetToDefault (_key, normalDrawsKey);
			GDEDataManager.ResetToDefault (_key, normalDropChanceKey);
			GDEDataManager.ResetToDefault (_key, uncommonMinKey);
			GDEDataManager.ResetToDefault (_key, uncommonMaxKey);
			GDEDataManager.ResetToDefault (_key, uncommonDrawsKey);
			GDEDataManager.ResetToDefault (_key, uncommonDropChanceKey);
			GDEDataManager.ResetToDefault (_key, rareMinKey);
			GDEDataManager.ResetToDefault (_key, rareMaxKey);
			GDEDataManager.ResetToDefault (_key, rareDrawsKey);
			GDEDataManager.ResetToDefault (_key, rareDropChanceKey);
			GDEDataManager.ResetToDefault (_key, epicMinKey);
			GDEDataManager.ResetToDefault (_key, epicMaxKey);
			GDEDataManager.ResetToDefault (_key, epicDrawsKey);
			GDEDataManager.ResetToDefault (_key, epicDropChanceKey);
			GDEDataManager.ResetToDefault (_key, legendaryMinKey);
			GDEDataManager.ResetToDefault (_key, legendaryMaxKey);
			GDEDataManager.ResetToDefault (_key, legendaryDrawsKey);
			GDEDataManager.ResetToDefault (_key, legendaryDropChanceKey);
			GDEDataManager.ResetToDefault (_key, mythicalMinKey);
			GDEDataManager.ResetToDefault (_key, mythicalMaxKey);
			GDEDataManager.ResetToDefault (_key, mythicalDrawsKey);
			GDEDataManager.ResetToDefault (_key, mythicalDropChanceKey);
			GDEDataManager.ResetToDefault (_key, ancientMinKey);
			GDEDataManager.ResetToDefault (_key, ancientMaxKey);
			GDEDataManager.ResetToDefault (_key, ancientDrawsKey);
			GDEDataManager.ResetToDefault (_key, ancientDropChanceKey);
			GDEDataManager.ResetToDefault (_key, drawsListKey);
			GDEDataManager.ResetToDefault (_key, chestTypeKey);
            // LoadFromDict ends with LoadFromSavedData, so after the resets the fields are read
            // twice: first from this dictionary, then from the store. If Get yields null,
            // LoadFromDict goes straight to the store read.
            Dictionary<string,object> data;
            GDEDataManager.Get (_key, out data);
            LoadFromDict (_key, data);
        }

        #endregion
    }
}
