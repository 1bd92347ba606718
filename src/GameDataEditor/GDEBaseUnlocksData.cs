/*
 * Keeps eleven integer values for one data entry, caching each in a field and mirroring it in
 * GDEDataManager under a composite key built as the entry key, an underscore and the field name.
 * For example, entry "Base1" stores Wall as "Base1_Wall". Loading fills the fields from a
 * dictionary first, then passes each one to GDEDataManager.GetInt as the fallback argument so any
 * stored value can replace it. Setters write through only on change. Reset methods restore
 * defaults in GDEDataManager and then re-read the entry dictionary so the cached fields match.
 * Every storage key depends on _key, so it should be set before any setter or reset runs.
 */
using System.Collections.Generic;

namespace GameDataEditor
{
    /// <summary>
    /// Derives from IGDEData, which supplies the _key field and the overridable load methods
    /// implemented below.
    /// </summary>
    public class GDEBaseUnlocksData : IGDEData
    {
        /// <summary>
        /// Leaves the entry with an empty key until LoadFromDict or LoadFromSavedData assigns a
        /// real one; any setter called before that builds its storage key from the empty prefix.
        /// </summary>
        public GDEBaseUnlocksData()
        {
            _key = string.Empty;
        }

        /// <summary>
        /// Sets only the key; every field stays at 0 until one of the load methods fills it.
        /// </summary>
        public GDEBaseUnlocksData(string key)
        {
            _key = key;
        }

        #region Member Variables
        /// <summary>
        /// Cached copies of the stored values; getters return them without querying GDEDataManager,
        /// so they are only as fresh as the last load, set or reset.
        /// </summary>
        int _BaseLevel;
        int _Wall;
        int _UndeadTower;
        int _SniperTower;
        int _Mortar;
        int _BaracksGoblins;
        int _AntiAirTrap;
        int _DecoyTrap;
        int _AntiAirTurret;
        int _FrostTower;
        int _ExplosiveTrap;
        #endregion

        #region Properties
        public int BaseLevel
        {
            get
            {
                return _BaseLevel;
            }
            set
            {
                // The inequality check skips the write when nothing changed, so setting BaseLevel
                // to 3 while it already holds 3 makes no SetInt call; any other value updates the
                // field and then stores it under "<key>_BaseLevel".
                if (_BaseLevel != value)
                 {
                    _BaseLevel = value;
                    GDEDataManager.SetInt(_key + "_" + BaseLevelKey, _BaseLevel);
                }
            }
        }
        /// <summary>
        /// Same write-through pattern as BaseLevel; the stored key ends in "_Wall".
        /// </summary>
        public int Wall
        {
            get
            {
                return _Wall;
            }
            set
            {
                if (_Wall != value)
                 {
                    _Wall = value;
                    GDEDataManager.SetInt(_key + "_" + WallKey, _Wall);
                }
            }
        }
        public int UndeadTower
        {
            get
            {
                return _UndeadTower;
            }
            set
            {
                if (_UndeadTower != value)
                 {
                    _UndeadTower = value;
                    GDEDataManager.SetInt(_key + "_" + UndeadTowerKey, _UndeadTower);
                }
            }
        }
        public int SniperTower
        {
            get
            {
                return _SniperTower;
            }
            set
            {
                if (_SniperTower != value)
                 {
                    _SniperTower = value;
                    GDEDataManager.SetInt(_key + "_" + SniperTowerKey, _SniperTower);
                }
            }
        }
        public int Mortar
        {
            get
            {
                return _Mortar;
            }
            set
            {
                if (_Mortar != value)
                 {
                    _Mortar = value;
                    GDEDataManager.SetInt(_key + "_" + MortarKey, _Mortar);
                }
            }
        }
        /// <summary>
        /// The property name and its key string share this spelling; renaming only the property
        /// leaves the stored key unchanged.
        /// </summary>
        public int BaracksGoblins
        {
            get
            {
                return _BaracksGoblins;
            }
            set
            {
                if (_BaracksGoblins != value)
                 {
                    _BaracksGoblins = value;
                    GDEDataManager.SetInt(_key + "_" + BaracksGoblinsKey, _BaracksGoblins);
                }
            }
        }
        public int AntiAirTrap
        {
            get
            {
                return _AntiAirTrap;
            }
            set
            {
                if (_AntiAirTrap != value)
                 {
                    _AntiAirTrap = value;
                    GDEDataManager.SetInt(_key + "_" + AntiAirTrapKey, _AntiAirTrap);
                }
            }
        }
        public int DecoyTrap
        {
            get
            {
                return _DecoyTrap;
            }
            set
            {
                if (_DecoyTrap != value)
                 {
                    _DecoyTrap = value;
                    GDEDataManager.SetInt(_key + "_" + DecoyTrapKey, _DecoyTrap);
                }
            }
        }
        public int AntiAirTurret
        {
            get
            {
                return _AntiAirTurret;
            }
            set
            {
                if (_AntiAirTurret != value)
                 {
                    _AntiAirTurret = value;
                    GDEDataManager.SetInt(_key + "_" + AntiAirTurretKey, _AntiAirTurret);
                }
            }
        }
        public int FrostTower
        {
            get
            {
                return _FrostTower;
            }
            set
            {
                if (_FrostTower != value)
                 {
                    _FrostTower = value;
                    GDEDataManager.SetInt(_key + "_" + FrostTowerKey, _FrostTower);
                }
            }
        }
        /// <summary>
        /// Last of the eleven write-through properties; any new field needs its own property,
        /// field, key string, load lines and reset entries to stay in step.
        /// </summary>
        public int ExplosiveTrap
        {
            get
            {
                return _ExplosiveTrap;
            }
            set
            {
                if (_ExplosiveTrap != value)
                 {
                    _ExplosiveTrap = value;
                    GDEDataManager.SetInt(_key + "_" + ExplosiveTrapKey, _ExplosiveTrap);
                }
            }
        }
        #endregion

        #region Virtual Functions
        /// <summary>
        /// Assigns _key before anything else so that LoadFromSavedData, setters and resets all
        /// build keys for this entry.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
            _key = dataKey;

            // With no dictionary the fields keep their current values, and only stored values from
            // GDEDataManager are applied on top.
            if (dict == null)
            {
                LoadFromSavedData(dataKey);
                return;
            }

            // Reads each field from the dictionary by its bare name, with no entry prefix, since
            // the dictionary already belongs to this one entry.
            dict.TryGetInt(BaseLevelKey, out _BaseLevel);
            dict.TryGetInt(WallKey, out _Wall);
            dict.TryGetInt(UndeadTowerKey, out _UndeadTower);
            dict.TryGetInt(SniperTowerKey, out _SniperTower);
            dict.TryGetInt(MortarKey, out _Mortar);
            dict.TryGetInt(BaracksGoblinsKey, out _BaracksGoblins);
            dict.TryGetInt(AntiAirTrapKey, out _AntiAirTrap);
            dict.TryGetInt(DecoyTrapKey, out _DecoyTrap);
            dict.TryGetInt(AntiAirTurretKey, out _AntiAirTurret);
            dict.TryGetInt(FrostTowerKey, out _FrostTower);
            dict.TryGetInt(ExplosiveTrapKey, out _ExplosiveTrap);
            // Runs after the dictionary reads so that each value just read becomes the fallback
            // passed to GetInt; reversing the order would let the dictionary overwrite what GetInt
            // returned.
            LoadFromSavedData(dataKey);
        }

        /// <summary>
        /// Rebuilds each composite key and passes the field's current value as GetInt's second
        /// argument. If _Wall is 2 after the dictionary pass, GetInt("Base1_Wall", 2) is called and
        /// its result replaces the field. Callers that skip LoadFromDict pass whatever the fields
        /// held before, which for a new instance is 0.
        /// </summary>
        public override void LoadFromSavedData(string dataKey)
        {
            _key = dataKey;

            _BaseLevel = GDEDataManager.GetInt(_key + "_" + BaseLevelKey, _BaseLevel);
            _Wall = GDEDataManager.GetInt(_key + "_" + WallKey, _Wall);
            _UndeadTower = GDEDataManager.GetInt(_key + "_" + UndeadTowerKey, _UndeadTower);
            _SniperTower = GDEDataManager.GetInt(_key + "_" + SniperTowerKey, _SniperTower);
            _Mortar = GDEDataManager.GetInt(_key + "_" + MortarKey, _Mortar);
            _BaracksGoblins = GDEDataManager.GetInt(_key + "_" + BaracksGoblinsKey, _BaracksGoblins);
            _AntiAirTrap = GDEDataManager.GetInt(_key + "_" + AntiAirTrapKey, _AntiAirTrap);
            _DecoyTrap = GDEDataManager.GetInt(_key + "_" + DecoyTrapKey, _DecoyTrap);
            _AntiAirTurret = GDEDataManager.GetInt(_key + "_" + AntiAirTurretKey, _AntiAirTurret);
            _FrostTower = GDEDataManager.GetInt(_key + "_" + FrostTowerKey, _FrostTower);
            _ExplosiveTrap = GDEDataManager.GetInt(_key + "_" + ExplosiveTrapKey, _ExplosiveTrap);
        }
        #endregion

        #region Reset to Defaults
        /// <summary>
        /// ResetToDefault comes first so that the dictionary fetched next already holds the
        /// default; only the BaseLevel field is re-read, and the others keep their cached values.
        /// </summary>
        public void Reset_BaseLevel()
        {
            GDEDataManager.ResetToDefault(_key, BaseLevelKey);
            Dictionary<string, object> dict;
            // Refreshes the field from the entry dictionary rather than through GetInt, so the
            // cached value follows the dictionary form of the entry.
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(BaseLevelKey, out _BaseLevel);
        }
        /// <summary>
        /// Same reset-then-re-read steps as Reset_BaseLevel, limited to Wall.
        /// </summary>
        public void Reset_Wall()
        {
            GDEDataManager.ResetToDefault(_key, WallKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(WallKey, out _Wall);
        }
        public void Reset_UndeadTower()
        {
            GDEDataManager.ResetToDefault(_key, UndeadTowerKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(UndeadTowerKey, out _UndeadTower);
        }
        public void Reset_SniperTower()
        {
            GDEDataManager.ResetToDefault(_key, SniperTowerKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(SniperTowerKey, out _SniperTower);
        }
        public void Reset_Mortar()
        {
            GDEDataManager.ResetToDefault(_key, MortarKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(MortarKey, out _Mortar);
        }
        /// <summary>
        /// Resets BaracksGoblins alone, using the same steps as the other single-field resets.
        /// </summary>
        public void Reset_BaracksGoblins()
        {
            GDEDataManager.ResetToDefault(_key, BaracksGoblinsKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(BaracksGoblinsKey, out _BaracksGoblins);
        }
        public void Reset_AntiAirTrap()
        {
            GDEDataManager.ResetToDefault(_key, AntiAirTrapKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(AntiAirTrapKey, out _AntiAirTrap);
        }
        public void Reset_DecoyTrap()
        {
            GDEDataManager.ResetToDefault(_key, DecoyTrapKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(DecoyTrapKey, out _DecoyTrap);
        }
        public void Reset_AntiAirTurret()
        {
            GDEDataManager.ResetToDefault(_key, AntiAirTurretKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(AntiAirTurretKey, out _AntiAirTurret);
        }
        public void Reset_FrostTower()
        {
            GDEDataManager.ResetToDefault(_key, FrostTowerKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(FrostTowerKey, out _FrostTower);
        }
        /// <summary>
        /// Last single-field reset; ResetAll repeats this key in its own list, so both must be
        /// changed together.
        /// </summary>
        public void Reset_ExplosiveTrap()
        {
            GDEDataManager.ResetToDefault(_key, ExplosiveTrapKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(ExplosiveTrapKey, out _ExplosiveTrap);
        }

        /// <summary>
        /// Resets every key before a single reload instead of calling the eleven single-field
        /// resets, which would fetch the dictionary eleven times.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, BaseLevelKey);
            GDEDataManager.ResetToDefault(_key, WallKey);
            GDEDataManager.ResetToDefault(_key, UndeadTowerKey);
            GDEDataManager.ResetToDefault(_key, SniperTowerKey);
            GDEDataManager.ResetToDefault(_key, MortarKey);
            GDEDataManager.ResetToDefault(_key, BaracksGoblinsKey);
            GDEDataManager.ResetToDefault(_key, AntiAirTrapKey);
            GDEDataManager.ResetToDefault(_key, DecoyTrapKey);
            GDEDataManager.ResetToDefault(_key, AntiAirTurretKey);
            GDEDataManager.ResetToDefault(_key, FrostTowerKey);
            GDEDataManager.ResetToDefault(_key, ExplosiveTrapKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // Reloads all fields through LoadFromDict, which also reapplies values through GetInt;
            // if Get returns a null dictionary, only that GetInt pass runs and the fields keep
            // their pre-reset values as fallbacks.
            LoadFromDict(_key, dict);
        }
        #endregion
        /// <summary>
        /// Each string is both the dictionary key and the suffix of the stored key; changing one
        /// moves where that value is read and written, so data saved under the old name is no
        /// longer found.
        /// </summary>
        private static string BaseLevelKey = "BaseLevel";
        private static string WallKey = "Wall";
        private static string UndeadTowerKey = "UndeadTower";
        private static string SniperTowerKey = "SniperTower";
        private static string MortarKey = "Mortar";
        private static string BaracksGoblinsKey = "BaracksGoblins";
        private static string AntiAirTrapKey = "AntiAirTrap";
        private static string DecoyTrapKey = "DecoyTrap";
        private static string AntiAirTurretKey = "AntiAirTurret";
        private static string FrostTowerKey = "FrostTower";
        private static string ExplosiveTrapKey = "ExplosiveTrap";
    }
}
