/*
 * Holds one campaign-settings record as typed fields and keeps it in step with GDEDataManager's
 * saved data. Loading fills the fields in two passes. LoadFromDict first copies values out of a
 * definition dictionary. LoadFromSavedData then looks up the saved entry for each setting under
 * the record key, passing the dictionary value as the default. Each property setter writes a
 * changed value straight back through GDEDataManager, so callers need no separate save step. The
 * Reset methods ask GDEDataManager to restore a default and then reread the field from the
 * dictionary it returns. The record key must be set, by a constructor or a load call, before
 * setters or resets are used, because every saved key is built from it.
 */
namespace GameDataEditor
{
    // WARNING:
    // THIS FILE IS AUTO-GENERATED. DO NOT MODIFY.
    // YOUR CHANGES COULD BE OVERWRITTEN AT COMPILE-TIME!

    using System.Collections.Generic;

    /// <summary>
    /// Nineteen settings (three int, four float and twelve string), each stored as a private
    /// backing field plus a static name string. The same name serves as the dictionary lookup key
    /// and as the suffix of the saved-data key.
    /// </summary>
    public class GDECampaignSettingsData : IGDEData
    {
        /// <summary>
        /// Starts with no record key. LoadFromDict or LoadFromSavedData assigns the real one, so
        /// call one of them before using setters or resets.
        /// </summary>
        public GDECampaignSettingsData()
        {
            _key = string.Empty;
        }

        /// <summary>
        /// Sets only the key. Every field keeps its type default (0, 0f or null) until a load
        /// method runs, so reading properties right after construction does not yet reflect stored
        /// data.
        /// </summary>
        public GDECampaignSettingsData(string key)
        {
            _key = key;
        }

        /// <summary>
        /// Used unchanged as the lookup name in the definition dictionary, and joined to the record
        /// key with an underscore for saved data: record key "C1" gives "C1_card1ToEarnCount".
        /// Editing this text would leave values saved under the old name unread.
        /// </summary>
        private static string card1ToEarnCountKey = "card1ToEarnCount";
        private int _card1ToEarnCount;
        public int card1ToEarnCount
        {
            get { return _card1ToEarnCount; }
            set
            {
                // Writing only on change avoids a SetInt call when the same number is assigned
                // again. The field is updated first, so the value passed to SetInt is the new one.
                if(_card1ToEarnCount != value)
                {
                    _card1ToEarnCount = value;
                    GDEDataManager.SetInt(_key + "_" + card1ToEarnCountKey, _card1ToEarnCount);
                }
            }
        }
        /// <summary>
        /// Same pattern as card1ToEarnCount. The name string indexes the dictionary and, prefixed
        /// with the record key and an underscore, names the saved entry.
        /// </summary>
        private static string card2ToEarnCountKey = "card2ToEarnCount";
        private int _card2ToEarnCount;
        public int card2ToEarnCount
        {
            get { return _card2ToEarnCount; }
            set
            {
                if(_card2ToEarnCount != value)
                {
                    _card2ToEarnCount = value;
                    GDEDataManager.SetInt(_key + "_" + card2ToEarnCountKey, _card2ToEarnCount);
                }
            }
        }
        /// <summary>
        /// Third int count. It has its own key, setter and reset, independent of the other two
        /// counts.
        /// </summary>
        private static string card3ToEarnCountKey = "card3ToEarnCount";
        private int _card3ToEarnCount;
        public int card3ToEarnCount
        {
            get { return _card3ToEarnCount; }
            set
            {
                if(_card3ToEarnCount != value)
                {
                    _card3ToEarnCount = value;
                    GDEDataManager.SetInt(_key + "_" + card3ToEarnCountKey, _card3ToEarnCount);
                }
            }
        }
        /// <summary>
        /// Float settings use SetFloat, GetFloat and TryGetFloat in place of the int calls.
        /// Otherwise the load, save and reset flow matches the int fields.
        /// </summary>
        private static string battleTimeLimitKey = "battleTimeLimit";
        private float _battleTimeLimit;
        public float battleTimeLimit
        {
            get { return _battleTimeLimit; }
            set
            {
                // The float comparison is exact. Any change in value, however small, triggers a
                // SetFloat write, while reassigning the identical float does not.
                if(_battleTimeLimit != value)
                {
                    _battleTimeLimit = value;
                    GDEDataManager.SetFloat(_key + "_" + battleTimeLimitKey, _battleTimeLimit);
                }
            }
        }
        /// <summary>
        /// goldToEarn, expToEarn and gemsToEarn are floats, so fractional amounts are passed
        /// through SetFloat and GetFloat as is.
        /// </summary>
        private static string goldToEarnKey = "goldToEarn";
        private float _goldToEarn;
        public float goldToEarn
        {
            get { return _goldToEarn; }
            set
            {
                if(_goldToEarn != value)
                {
                    _goldToEarn = value;
                    GDEDataManager.SetFloat(_key + "_" + goldToEarnKey, _goldToEarn);
                }
            }
        }
        private static string expToEarnKey = "expToEarn";
        private float _expToEarn;
        public float expToEarn
        {
            get { return _expToEarn; }
            set
            {
                if(_expToEarn != value)
                {
                    _expToEarn = value;
                    GDEDataManager.SetFloat(_key + "_" + expToEarnKey, _expToEarn);
                }
            }
        }
        private static string gemsToEarnKey = "gemsToEarn";
        private float _gemsToEarn;
        public float gemsToEarn
        {
            get { return _gemsToEarn; }
            set
            {
                if(_gemsToEarn != value)
                {
                    _gemsToEarn = value;
                    GDEDataManager.SetFloat(_key + "_" + gemsToEarnKey, _gemsToEarn);
                }
            }
        }
        /// <summary>
        /// String settings go through SetString, GetString and TryGetString.
        /// </summary>
        private static string levelNameKey = "levelName";
        private string _levelName;
        public string levelName
        {
            get { return _levelName; }
            set
            {
                // String != compares contents, not references. Assigning an equal string built
                // elsewhere causes no write, but changing null to an empty string, or the reverse,
                // does write.
                if(_levelName != value)
                {
                    _levelName = value;
                    GDEDataManager.SetString(_key + "_" + levelNameKey, _levelName);
                }
            }
        }
        /// <summary>
        /// mapRegion and gameMode follow the levelName pattern: the setter skips unchanged text,
        /// and load and reset go through the string calls.
        /// </summary>
        private static string mapRegionKey = "mapRegion";
        private string _mapRegion;
        public string mapRegion
        {
            get { return _mapRegion; }
            set
            {
                if(_mapRegion != value)
                {
                    _mapRegion = value;
                    GDEDataManager.SetString(_key + "_" + mapRegionKey, _mapRegion);
                }
            }
        }
        private static string gameModeKey = "gameMode";
        private string _gameMode;
        public string gameMode
        {
            get { return _gameMode; }
            set
            {
                if(_gameMode != value)
                {
                    _gameMode = value;
                    GDEDataManager.SetString(_key + "_" + gameModeKey, _gameMode);
                }
            }
        }
        private static string attackOrDefendSettingsNameKey = "attackOrDefendSettingsName";
        private string _attackOrDefendSettingsName;
        public string attackOrDefendSettingsName
        {
            get { return _attackOrDefendSettingsName; }
            set
            {
                if(_attackOrDefendSettingsName != value)
                {
                    _attackOrDefendSettingsName = value;
                    GDEDataManager.SetString(_key + "_" + attackOrDefendSettingsNameKey, _attackOrDefendSettingsName);
                }
            }
        }
        /// <summary>
        /// card1ToEarn through card3ToEarn are strings numbered like the int card1ToEarnCount
        /// through card3ToEarnCount fields. The code keeps them as independent entries with
        /// separate keys and reset methods, so nothing ties a count to its name.
        /// </summary>
        private static string card1ToEarnKey = "card1ToEarn";
        private string _card1ToEarn;
        public string card1ToEarn
        {
            get { return _card1ToEarn; }
            set
            {
                if(_card1ToEarn != value)
                {
                    _card1ToEarn = value;
                    GDEDataManager.SetString(_key + "_" + card1ToEarnKey, _card1ToEarn);
                }
            }
        }
        private static string card2ToEarnKey = "card2ToEarn";
        private string _card2ToEarn;
        public string card2ToEarn
        {
            get { return _card2ToEarn; }
            set
            {
                if(_card2ToEarn != value)
                {
                    _card2ToEarn = value;
                    GDEDataManager.SetString(_key + "_" + card2ToEarnKey, _card2ToEarn);
                }
            }
        }
        private static string card3ToEarnKey = "card3ToEarn";
        private string _card3ToEarn;
        public string card3ToEarn
        {
            get { return _card3ToEarn; }
            set
            {
                if(_card3ToEarn != value)
                {
                    _card3ToEarn = value;
                    GDEDataManager.SetString(_key + "_" + card3ToEarnKey, _card3ToEarn);
                }
            }
        }
        private static string bossCodeNameKey = "bossCodeName";
        private string _bossCodeName;
        public string bossCodeName
        {
            get { return _bossCodeName; }
            set
            {
                if(_bossCodeName != value)
                {
                    _bossCodeName = value;
                    GDEDataManager.SetString(_key + "_" + bossCodeNameKey, _bossCodeName);
                }
            }
        }
        /// <summary>
        /// The four bossSkillCard fields follow the same string pattern, each with its own key and
        /// reset method.
        /// </summary>
        private static string bossSkillCard1Key = "bossSkillCard1";
        private string _bossSkillCard1;
        public string bossSkillCard1
        {
            get { return _bossSkillCard1; }
            set
            {
                if(_bossSkillCard1 != value)
                {
                    _bossSkillCard1 = value;
                    GDEDataManager.SetString(_key + "_" + bossSkillCard1Key, _bossSkillCard1);
                }
            }
        }
        private static string bossSkillCard2Key = "bossSkillCard2";
        private string _bossSkillCard2;
        public string bossSkillCard2
        {
            get { return _bossSkillCard2; }
            set
            {
                if(_bossSkillCard2 != value)
                {
                    _bossSkillCard2 = value;
                    GDEDataManager.SetString(_key + "_" + bossSkillCard2Key, _bossSkillCard2);
                }
            }
        }
        private static string bossSkillCard3Key = "bossSkillCard3";
        private string _bossSkillCard3;
        public string bossSkillCard3
        {
            get { return _bossSkillCard3; }
            set
            {
                if(_bossSkillCard3 != value)
                {
                    _bossSkillCard3 = value;
                    GDEDataManager.SetString(_key + "_" + bossSkillCard3Key, _bossSkillCard3);
                }
            }
        }
        private static string bossSkillCard4Key = "bossSkillCard4";
        private string _bossSkillCard4;
        public string bossSkillCard4
        {
            get { return _bossSkillCard4; }
            set
            {
                if(_bossSkillCard4 != value)
                {
                    _bossSkillCard4 = value;
                    GDEDataManager.SetString(_key + "_" + bossSkillCard4Key, _bossSkillCard4);
                }
            }
        }

        /// <summary>
        /// First copies values from dict, then lets LoadFromSavedData overlay saved values. The
        /// order matters because LoadFromSavedData passes the current field values as its defaults.
        /// Running it first would let the dictionary values then overwrite whatever was read from
        /// saved data.
        /// </summary>
        public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
        {
            _key = dataKey;

            // With no dictionary, fields keep their current values as fallbacks and only saved
            // data is read. ResetAll passes whatever GDEDataManager.Get returned, and a null there
            // lands in this branch.
            if(dict == null)
            {
                LoadFromSavedData(dataKey);
                return;
            }

            // Each TryGet call writes its field through an out parameter, which C# requires the
            // callee to assign. A field is therefore replaced even when its key is absent from
            // dict, and whatever value that leaves is what LoadFromSavedData falls back to.
            dict.TryGetInt(card1ToEarnCountKey, out _card1ToEarnCount);
            dict.TryGetInt(card2ToEarnCountKey, out _card2ToEarnCount);
            dict.TryGetInt(card3ToEarnCountKey, out _card3ToEarnCount);
            dict.TryGetFloat(battleTimeLimitKey, out _battleTimeLimit);
            dict.TryGetFloat(goldToEarnKey, out _goldToEarn);
            dict.TryGetFloat(expToEarnKey, out _expToEarn);
            dict.TryGetFloat(gemsToEarnKey, out _gemsToEarn);
            dict.TryGetString(levelNameKey, out _levelName);
            dict.TryGetString(mapRegionKey, out _mapRegion);
            dict.TryGetString(gameModeKey, out _gameMode);
            dict.TryGetString(attackOrDefendSettingsNameKey, out _attackOrDefendSettingsName);
            dict.TryGetString(card1ToEarnKey, out _card1ToEarn);
            dict.TryGetString(card2ToEarnKey, out _card2ToEarn);
            dict.TryGetString(card3ToEarnKey, out _card3ToEarn);
            dict.TryGetString(bossCodeNameKey, out _bossCodeName);
            dict.TryGetString(bossSkillCard1Key, out _bossSkillCard1);
            dict.TryGetString(bossSkillCard2Key, out _bossSkillCard2);
            dict.TryGetString(bossSkillCard3Key, out _bossSkillCard3);
            dict.TryGetString(bossSkillCard4Key, out _bossSkillCard4);

            // Saved values are read last. For example, battleTimeLimit 30 from dict is handed to
            // GetFloat as the default for "C1_battleTimeLimit", and GetFloat's result becomes the
            // field value.
            LoadFromSavedData(dataKey);
        }

        /// <summary>
        /// Reads every field from saved data only, keyed as record key + "_" + name, passing each
        /// field's current value as the default. Called alone, it uses whatever the fields already
        /// hold as fallbacks; on a fresh instance those are 0, 0f or null.
        /// </summary>
        public override void LoadFromSavedData(string dataKey)
        {
            _key = dataKey;

            // The key is rebuilt on each call from _key, which was just set from dataKey, so the
            // record key and the saved keys stay consistent.
            _card1ToEarnCount = GDEDataManager.GetInt(_key + "_" + card1ToEarnCountKey, _card1ToEarnCount);
            _card2ToEarnCount = GDEDataManager.GetInt(_key + "_" + card2ToEarnCountKey, _card2ToEarnCount);
            _card3ToEarnCount = GDEDataManager.GetInt(_key + "_" + card3ToEarnCountKey, _card3ToEarnCount);
            _battleTimeLimit = GDEDataManager.GetFloat(_key + "_" + battleTimeLimitKey, _battleTimeLimit);
            _goldToEarn = GDEDataManager.GetFloat(_key + "_" + goldToEarnKey, _goldToEarn);
            _expToEarn = GDEDataManager.GetFloat(_key + "_" + expToEarnKey, _expToEarn);
            _gemsToEarn = GDEDataManager.GetFloat(_key + "_" + gemsToEarnKey, _gemsToEarn);
            _levelName = GDEDataManager.GetString(_key + "_" + levelNameKey, _levelName);
            _mapRegion = GDEDataManager.GetString(_key + "_" + mapRegionKey, _mapRegion);
            _gameMode = GDEDataManager.GetString(_key + "_" + gameModeKey, _gameMode);
            _attackOrDefendSettingsName = GDEDataManager.GetString(_key + "_" + attackOrDefendSettingsNameKey, _attackOrDefendSettingsName);
            _card1ToEarn = GDEDataManager.GetString(_key + "_" + card1ToEarnKey, _card1ToEarn);
            _card2ToEarn = GDEDataManager.GetString(_key + "_" + card2ToEarnKey, _card2ToEarn);
            _card3ToEarn = GDEDataManager.GetString(_key + "_" + card3ToEarnKey, _card3ToEarn);
            _bossCodeName = GDEDataManager.GetString(_key + "_" + bossCodeNameKey, _bossCodeName);
            _bossSkillCard1 = GDEDataManager.GetString(_key + "_" + bossSkillCard1Key, _bossSkillCard1);
            _bossSkillCard2 = GDEDataManager.GetString(_key + "_" + bossSkillCard2Key, _bossSkillCard2);
            _bossSkillCard3 = GDEDataManager.GetString(_key + "_" + bossSkillCard3Key, _bossSkillCard3);
            _bossSkillCard4 = GDEDataManager.GetString(_key + "_" + bossSkillCard4Key, _bossSkillCard4);
        }

        /// <summary>
        /// Per-field reset. ResetToDefault restores the default for this one setting, Get fetches
        /// the record's dictionary, and TryGetInt copies the value into the backing field. The
        /// field is assigned directly rather than through the setter, so no SetInt write follows
        /// the reset.
        /// </summary>
        public void Reset_card1ToEarnCount()
        {
            GDEDataManager.ResetToDefault(_key, card1ToEarnCountKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // Unlike LoadFromDict, the single-field resets do not call LoadFromSavedData, so the
            // field ends up with the dictionary value alone.
            dict.TryGetInt(card1ToEarnCountKey, out _card1ToEarnCount);
        }

        public void Reset_card2ToEarnCount()
        {
            GDEDataManager.ResetToDefault(_key, card2ToEarnCountKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(card2ToEarnCountKey, out _card2ToEarnCount);
        }

        public void Reset_card3ToEarnCount()
        {
            GDEDataManager.ResetToDefault(_key, card3ToEarnCountKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(card3ToEarnCountKey, out _card3ToEarnCount);
        }

        /// <summary>
        /// Float resets read back with TryGetFloat; the steps match Reset_card1ToEarnCount.
        /// </summary>
        public void Reset_battleTimeLimit()
        {
            GDEDataManager.ResetToDefault(_key, battleTimeLimitKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(battleTimeLimitKey, out _battleTimeLimit);
        }

        public void Reset_goldToEarn()
        {
            GDEDataManager.ResetToDefault(_key, goldToEarnKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(goldToEarnKey, out _goldToEarn);
        }

        public void Reset_expToEarn()
        {
            GDEDataManager.ResetToDefault(_key, expToEarnKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(expToEarnKey, out _expToEarn);
        }

        public void Reset_gemsToEarn()
        {
            GDEDataManager.ResetToDefault(_key, gemsToEarnKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(gemsToEarnKey, out _gemsToEarn);
        }

        /// <summary>
        /// String resets read back with TryGetString; the steps match the int and float resets.
        /// </summary>
        public void Reset_levelName()
        {
            GDEDataManager.ResetToDefault(_key, levelNameKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(levelNameKey, out _levelName);
        }

        public void Reset_mapRegion()
        {
            GDEDataManager.ResetToDefault(_key, mapRegionKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(mapRegionKey, out _mapRegion);
        }

        public void Reset_gameMode()
        {
            GDEDataManager.ResetToDefault(_key, gameModeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(gameModeKey, out _gameMode);
        }

        public void Reset_attackOrDefendSettingsName()
        {
            GDEDataManager.ResetToDefault(_key, attackOrDefendSettingsNameKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(attackOrDefendSettingsNameKey, out _attackOrDefendSettingsName);
        }

        /// <summary>
        /// Resetting a card name leaves its numbered count untouched. Call the matching count reset
        /// as well to reset both.
        /// </summary>
        public void Reset_card1ToEarn()
        {
            GDEDataManager.ResetToDefault(_key, card1ToEarnKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(card1ToEarnKey, out _card1ToEarn);
        }

        public void Reset_card2ToEarn()
        {
            GDEDataManager.ResetToDefault(_key, card2ToEarnKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(card2ToEarnKey, out _card2ToEarn);
        }

        public void Reset_card3ToEarn()
        {
            GDEDataManager.ResetToDefault(_key, card3ToEarnKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(card3ToEarnKey, out _card3ToEarn);
        }

        public void Reset_bossCodeName()
        {
            GDEDataManager.ResetToDefault(_key, bossCodeNameKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(bossCodeNameKey, out _bossCodeName);
        }

        public void Reset_bossSkillCard1()
        {
            GDEDataManager.ResetToDefault(_key, bossSkillCard1Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(bossSkillCard1Key, out _bossSkillCard1);
        }

        public void Reset_bossSkillCard2()
        {
            GDEDataManager.ResetToDefault(_key, bossSkillCard2Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(bossSkillCard2Key, out _bossSkillCard2);
        }

        public void Reset_bossSkillCard3()
        {
            GDEDataManager.ResetToDefault(_key, bossSkillCard3Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(bossSkillCard3Key, out _bossSkillCard3);
        }

        public void Reset_bossSkillCard4()
        {
            GDEDataManager.ResetToDefault(_key, bossSkillCard4Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(bossSkillCard4Key, out _bossSkillCard4);
        }

        /// <summary>
        /// Resets every one of the nineteen settings, then reloads the whole record through
        /// LoadFromDict. Afterwards each field reflects the dictionary value, then the saved-data
        /// pass.
        /// </summary>
        public void ResetAll()
        {
            GDEDataManager.ResetToDefault(_key, levelNameKey);
            GDEDataManager.ResetToDefault(_key, mapRegionKey);
            GDEDataManager.ResetToDefault(_key, gameModeKey);
            GDEDataManager.ResetToDefault(_key, attackOrDefendSettingsNameKey);
            GDEDataManager.ResetToDefault(_key, battleTimeLimitKey);
            GDEDataManager.ResetToDefault(_key, goldToEarnKey);
            GDEDataManager.ResetToDefault(_key, expToEarnKey);
            GDEDataManager.ResetToDefault(_key, gemsToEarnKey);
            GDEDataManager.ResetToDefault(_key, card1ToEarnKey);
            GDEDataManager.ResetToDefault(_key, card1ToEarnCountKey);
            GDEDataManager.ResetToDefault(_key, card2ToEarnKey);
            GDEDataManager.ResetToDefault(_key, card2ToEarnCountKey);
            GDEDataManager.ResetToDefault(_key, card3ToEarnKey);
            GDEDataManager.ResetToDefault(_key, card3ToEarnCountKey);
            GDEDataManager.ResetToDefault(_key, bossCodeNameKey);
            GDEDataManager.ResetToDefault(_key, bossSkillCard1Key);
            GDEDataManager.ResetToDefault(_key, bossSkillCard2Key);
            GDEDataManager.ResetToDefault(_key, bossSkillCard3Key);
            GDEDataManager.ResetToDefault(_key, bossSkillCard4Key);

            // Reloading through LoadFromDict, instead of reading each field as the single resets
            // do, also reruns the saved-data pass. A null dictionary from Get is handled there by
            // falling back to saved data only.
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            LoadFromDict(_key, dict);
        }
    }
}
