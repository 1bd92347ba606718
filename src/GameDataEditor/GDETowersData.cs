/*
 * Holds one tower record's values, identified by _key, as private cached fields and keeps them in
 * step with GDEDataManager. A caller first loads the record, usually through LoadFromDict, which
 * reads values from a dictionary and then lets any saved values override them. From then on,
 * property reads come from the fields, and property writes go straight to GDEDataManager under the
 * key "<_key>_<fieldName>". List fields are the exception: they are saved only when their Set_
 * method is called. Each Reset_ method sets one field back to its default and re-reads it, and
 * ResetAll does this for every field and then reloads the whole record.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

namespace GameDataEditor
{
    /// <summary>
    /// An instance only caches values. The getters never query GDEDataManager, so a value changed
    /// in GDEDataManager by other code shows up here only after a Load or Reset call.
    /// </summary>
    public class GDETowersData : IGDEData
    {
        /// <summary>
        /// Leaves the key empty and loads nothing, so every field keeps its language default
        /// (false, 0 or null) until LoadFromDict or LoadFromSavedData assigns a real key.
        /// </summary>
        public GDETowersData()
        {
            _key = string.Empty;
        }
        
        /// <summary>
        /// Stores the key but reads no data. Values stay false, 0 or null until LoadFromDict or
        /// LoadFromSavedData runs, even when data already exists under this key.
        /// </summary>
        public GDETowersData(string key)
        {
            _key = key;
        }
        
        /// <summary>
        /// The bare field name serves three purposes: it is the lookup key in the source
        /// dictionary, it is the suffix of the saved key, and it is the field argument to
        /// ResetToDefault. With key "tower01", the saved key is "tower01_usesEnemySkin". Renaming
        /// this string breaks the link to data stored under the old name.
        /// </summary>
        private static string usesEnemySkinKey = "usesEnemySkin";
        /// <summary>
        /// Load and reset paths assign this backing field directly rather than through the
        /// property, so those paths never write anything back to GDEDataManager.
        /// </summary>
        private bool _usesEnemySkin;
        /// <summary>
        /// The getter returns the cached field only. The setter is the single path that writes a
        /// new value out to storage.
        /// </summary>
        public bool usesEnemySkin
        {
            get
            { 
                return _usesEnemySkin;
            }
            set
            {
                // Writes happen only on an actual change. Assigning true when the field already
                // holds true skips the write, so repeated assignments cost nothing.
                if(_usesEnemySkin != value)
                {
                    _usesEnemySkin = value;
                    // The field is updated before the write, so the cache and the saved value
                    // agree once the setter returns.
                    GDEDataManager.SetBool(_key + "_" + usesEnemySkinKey, _usesEnemySkin);
                }
            }
        }
        
        /// <summary>
        /// Saved as "tower01_skinDependOnRarity" for key "tower01", following the same key pattern
        /// as every other field.
        /// </summary>
        private static string skinDependOnRarityKey = "skinDependOnRarity";
        private bool _skinDependOnRarity;
        /// <summary>
        /// A bool with the same write-on-change rule as usesEnemySkin.
        /// </summary>
        public bool skinDependOnRarity
        {
            get
            { 
                return _skinDependOnRarity;
            }
            set
            {
                if(_skinDependOnRarity != value)
                {
                    _skinDependOnRarity = value;
                    GDEDataManager.SetBool(_key + "_" + skinDependOnRarityKey, _skinDependOnRarity);
                }
            }
        }
        
        /// <summary>
        /// Another bool name, used both as a dictionary key and as a saved-key suffix.
        /// </summary>
        private static string isReceivableKey = "isReceivable";
        private bool _isReceivable;
        /// <summary>
        /// Assigning false to a field that is already false, which is also the default on a fresh
        /// instance, writes nothing.
        /// </summary>
        public bool isReceivable
        {
            get
            { 
                return _isReceivable;
            }
            set
            {
                if(_isReceivable != value)
                {
                    _isReceivable = value;
                    GDEDataManager.SetBool(_key + "_" + isReceivableKey, _isReceivable);
                }
            }
        }
        
        /// <summary>
        /// Bool key name; ResetAll and Reset_isCard both pass it to ResetToDefault.
        /// </summary>
        private static string isCardKey = "isCard";
        private bool _isCard;
        /// <summary>
        /// A bool property. Its setter persists the value only on a change.
        /// </summary>
        public bool isCard
        {
            get
            { 
                return _isCard;
            }
            set
            {
                if(_isCard != value)
                {
                    _isCard = value;
                    GDEDataManager.SetBool(_key + "_" + isCardKey, _isCard);
                }
            }
        }
        
        /// <summary>
        /// The single integer field. It is read with TryGetInt and GetInt and written with SetInt,
        /// so the stored type must stay int across all four calls.
        /// </summary>
        private static string powerKey = "power";
        private int _power;
        /// <summary>
        /// Whole numbers only. The setter has no range check, so negative values are accepted and
        /// saved as given.
        /// </summary>
        public int power
        {
            get
            { 
                return _power;
            }
            set
            {
                // Integer comparison: setting power to 5 when it already holds 5 skips SetInt,
                // while setting it to 6 writes "tower01_power" = 6.
                if(_power != value)
                {
                    _power = value;
                    GDEDataManager.SetInt(_key + "_" + powerKey, _power);
                }
            }
        }
        
        /// <summary>
        /// This is the first float field. Every float below follows the same SetFloat, TryGetFloat
        /// and GetFloat pattern.
        /// </summary>
        private static string lifeKey = "life";
        private float _life;
        /// <summary>
        /// No clamping. A life of 0 or below is cached and saved exactly as assigned.
        /// </summary>
        public float life
        {
            get
            { 
                return _life;
            }
            set
            {
                // Floats are compared exactly, so 1.0f and 0.99999994f count as different and
                // trigger a write. NaN never equals itself, so assigning NaN writes every time.
                if(_life != value)
                {
                    _life = value;
                    GDEDataManager.SetFloat(_key + "_" + lifeKey, _life);
                }
            }
        }
        
        /// <summary>
        /// Key name for the life multiplier, saved as "tower01_lifeIncrementMul".
        /// </summary>
        private static string lifeIncrementMulKey = "lifeIncrementMul";
        private float _lifeIncrementMul;
        /// <summary>
        /// The setter accepts any float, including 0 and negatives. How the multiplier is applied
        /// is left to the code that reads it.
        /// </summary>
        public float lifeIncrementMul
        {
            get
            { 
                return _lifeIncrementMul;
            }
            set
            {
                if(_lifeIncrementMul != value)
                {
                    _lifeIncrementMul = value;
                    GDEDataManager.SetFloat(_key + "_" + lifeIncrementMulKey, _lifeIncrementMul);
                }
            }
        }
        
        /// <summary>
        /// Saved as "tower01_lifeRegen"; read back by LoadFromSavedData with the current field
        /// value as fallback.
        /// </summary>
        private static string lifeRegenKey = "lifeRegen";
        private float _lifeRegen;
        /// <summary>
        /// A float property with exact-compare write-through, like life.
        /// </summary>
        public float lifeRegen
        {
            get
            { 
                return _lifeRegen;
            }
            set
            {
                if(_lifeRegen != value)
                {
                    _lifeRegen = value;
                    GDEDataManager.SetFloat(_key + "_" + lifeRegenKey, _lifeRegen);
                }
            }
        }
        
        /// <summary>
        /// The dictionary entry named "armor" fills _armor in LoadFromDict.
        /// </summary>
        private static string armorKey = "armor";
        private float _armor;
        /// <summary>
        /// A float with no bounds. Its setter writes through to GDEDataManager only on a change.
        /// </summary>
        public float armor
        {
            get
            { 
                return _armor;
            }
            set
            {
                if(_armor != value)
                {
                    _armor = value;
                    GDEDataManager.SetFloat(_key + "_" + armorKey, _armor);
                }
            }
        }
        
        /// <summary>
        /// Key name for visibilityRange, kept separate from range and minRange below.
        /// </summary>
        private static string visibilityRangeKey = "visibilityRange";
        private float _visibilityRange;
        /// <summary>
        /// Its own stored float. It is not tied to range or minRange, and no ordering between the
        /// three is enforced here.
        /// </summary>
        public float visibilityRange
        {
            get
            { 
                return _visibilityRange;
            }
            set
            {
                if(_visibilityRange != value)
                {
                    _visibilityRange = value;
                    GDEDataManager.SetFloat(_key + "_" + visibilityRangeKey, _visibilityRange);
                }
            }
        }
        
        /// <summary>
        /// Saved as "tower01_range".
        /// </summary>
        private static string rangeKey = "range";
        private float _range;
        /// <summary>
        /// The setter does not compare range with minRange, so a maximum below the minimum is
        /// stored without complaint.
        /// </summary>
        public float range
        {
            get
            { 
                return _range;
            }
            set
            {
                if(_range != value)
                {
                    _range = value;
                    GDEDataManager.SetFloat(_key + "_" + rangeKey, _range);
                }
            }
        }
        
        /// <summary>
        /// Key name for rangeAngle.
        /// </summary>
        private static string rangeAngleKey = "rangeAngle";
        private float _rangeAngle;
        /// <summary>
        /// A float stored as given, with no normalisation to any angle range.
        /// </summary>
        public float rangeAngle
        {
            get
            { 
                return _rangeAngle;
            }
            set
            {
                if(_rangeAngle != value)
                {
                    _rangeAngle = value;
                    GDEDataManager.SetFloat(_key + "_" + rangeAngleKey, _rangeAngle);
                }
            }
        }
        
        /// <summary>
        /// Key name for damage.
        /// </summary>
        private static string damageKey = "damage";
        private float _damage;
        /// <summary>
        /// A float base value. Write-through happens on a change, and the other damage fields do
        /// not affect it.
        /// </summary>
        public float damage
        {
            get
            { 
                return _damage;
            }
            set
            {
                if(_damage != value)
                {
                    _damage = value;
                    GDEDataManager.SetFloat(_key + "_" + damageKey, _damage);
                }
            }
        }
        
        /// <summary>
        /// Saved as "tower01_damageIncrementMul".
        /// </summary>
        private static string damageIncrementMulKey = "damageIncrementMul";
        private float _damageIncrementMul;
        /// <summary>
        /// A float multiplier stored as is, with the same exact comparison as the other floats.
        /// </summary>
        public float damageIncrementMul
        {
            get
            { 
                return _damageIncrementMul;
            }
            set
            {
                if(_damageIncrementMul != value)
                {
                    _damageIncrementMul = value;
                    GDEDataManager.SetFloat(_key + "_" + damageIncrementMulKey, _damageIncrementMul);
                }
            }
        }
        
        /// <summary>
        /// Key name for attackSpeed.
        /// </summary>
        private static string attackSpeedKey = "attackSpeed";
        private float _attackSpeed;
        /// <summary>
        /// The setter accepts zero and negative speeds as well; no unit conversion happens here.
        /// </summary>
        public float attackSpeed
        {
            get
            { 
                return _attackSpeed;
            }
            set
            {
                if(_attackSpeed != value)
                {
                    _attackSpeed = value;
                    GDEDataManager.SetFloat(_key + "_" + attackSpeedKey, _attackSpeed);
                }
            }
        }
        
        /// <summary>
        /// The first of three numbered multiplier keys. Each one is paired in ResetAll with the
        /// matching dmgBonusToCategory string key.
        /// </summary>
        private static string dmgMultiplierToCat01Key = "dmgMultiplierToCat01";
        private float _dmgMultiplierToCat01;
        /// <summary>
        /// Float multiplier for Cat01, saved independently of dmgBonusToCategory01. Changing one
        /// does not change the other.
        /// </summary>
        public float dmgMultiplierToCat01
        {
            get
            { 
                return _dmgMultiplierToCat01;
            }
            set
            {
                if(_dmgMultiplierToCat01 != value)
                {
                    _dmgMultiplierToCat01 = value;
                    GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToCat01Key, _dmgMultiplierToCat01);
                }
            }
        }
        
        /// <summary>
        /// Saved as "tower01_dmgMultiplierToCat02".
        /// </summary>
        private static string dmgMultiplierToCat02Key = "dmgMultiplierToCat02";
        private float _dmgMultiplierToCat02;
        /// <summary>
        /// Float multiplier for Cat02, with the same write-on-change rule.
        /// </summary>
        public float dmgMultiplierToCat02
        {
            get
            { 
                return _dmgMultiplierToCat02;
            }
            set
            {
                if(_dmgMultiplierToCat02 != value)
                {
                    _dmgMultiplierToCat02 = value;
                    GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToCat02Key, _dmgMultiplierToCat02);
                }
            }
        }
        
        /// <summary>
        /// Saved as "tower01_dmgMultiplierToCat03".
        /// </summary>
        private static string dmgMultiplierToCat03Key = "dmgMultiplierToCat03";
        private float _dmgMultiplierToCat03;
        /// <summary>
        /// Float multiplier for Cat03, kept independent of dmgBonusToCategory03.
        /// </summary>
        public float dmgMultiplierToCat03
        {
            get
            { 
                return _dmgMultiplierToCat03;
            }
            set
            {
                if(_dmgMultiplierToCat03 != value)
                {
                    _dmgMultiplierToCat03 = value;
                    GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToCat03Key, _dmgMultiplierToCat03);
                }
            }
        }
        
        /// <summary>
        /// Key name for dmgMultiplierToBuilding.
        /// </summary>
        private static string dmgMultiplierToBuildingKey = "dmgMultiplierToBuilding";
        private float _dmgMultiplierToBuilding;
        /// <summary>
        /// Float multiplier, saved separately from the string dmgBonusToBuilding.
        /// </summary>
        public float dmgMultiplierToBuilding
        {
            get
            { 
                return _dmgMultiplierToBuilding;
            }
            set
            {
                if(_dmgMultiplierToBuilding != value)
                {
                    _dmgMultiplierToBuilding = value;
                    GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToBuildingKey, _dmgMultiplierToBuilding);
                }
            }
        }
        
        /// <summary>
        /// Key name for dmgMultiplierToUnit.
        /// </summary>
        private static string dmgMultiplierToUnitKey = "dmgMultiplierToUnit";
        private float _dmgMultiplierToUnit;
        /// <summary>
        /// Float multiplier, saved separately from the string dmgBonusToUnit.
        /// </summary>
        public float dmgMultiplierToUnit
        {
            get
            { 
                return _dmgMultiplierToUnit;
            }
            set
            {
                if(_dmgMultiplierToUnit != value)
                {
                    _dmgMultiplierToUnit = value;
                    GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToUnitKey, _dmgMultiplierToUnit);
                }
            }
        }
        
        /// <summary>
        /// Saved as "tower01_minRange".
        /// </summary>
        private static string minRangeKey = "minRange";
        private float _minRange;
        /// <summary>
        /// A float with no check against range. Assigning a value larger than range is accepted.
        /// </summary>
        public float minRange
        {
            get
            { 
                return _minRange;
            }
            set
            {
                if(_minRange != value)
                {
                    _minRange = value;
                    GDEDataManager.SetFloat(_key + "_" + minRangeKey, _minRange);
                }
            }
        }
        
        /// <summary>
        /// This is the first of five resistance keys, each saved under its own composite key.
        /// </summary>
        private static string physicalDmgResistanceKey = "physicalDmgResistance";
        private float _physicalDmgResistance;
        /// <summary>
        /// The five resistance floats are independent. Setting one never touches the others, and
        /// none of them is clamped.
        /// </summary>
        public float physicalDmgResistance
        {
            get
            { 
                return _physicalDmgResistance;
            }
            set
            {
                if(_physicalDmgResistance != value)
                {
                    _physicalDmgResistance = value;
                    GDEDataManager.SetFloat(_key + "_" + physicalDmgResistanceKey, _physicalDmgResistance);
                }
            }
        }
        
        /// <summary>
        /// Key name for magicDmgResistance.
        /// </summary>
        private static string magicDmgResistanceKey = "magicDmgResistance";
        private float _magicDmgResistance;
        /// <summary>
        /// A resistance float with exact-compare write-through.
        /// </summary>
        public float magicDmgResistance
        {
            get
            { 
                return _magicDmgResistance;
            }
            set
            {
                if(_magicDmgResistance != value)
                {
                    _magicDmgResistance = value;
                    GDEDataManager.SetFloat(_key + "_" + magicDmgResistanceKey, _magicDmgResistance);
                }
            }
        }
        
        /// <summary>
        /// Key name for poisonDmgResistance.
        /// </summary>
        private static string poisonDmgResistanceKey = "poisonDmgResistance";
        private float _poisonDmgResistance;
        /// <summary>
        /// A resistance float, stored and reset on its own.
        /// </summary>
        public float poisonDmgResistance
        {
            get
            { 
                return _poisonDmgResistance;
            }
            set
            {
                if(_poisonDmgResistance != value)
                {
                    _poisonDmgResistance = value;
                    GDEDataManager.SetFloat(_key + "_" + poisonDmgResistanceKey, _poisonDmgResistance);
                }
            }
        }
        
        /// <summary>
        /// Key name for fireDmgResistance.
        /// </summary>
        private static string fireDmgResistanceKey = "fireDmgResistance";
        private float _fireDmgResistance;
        /// <summary>
        /// A resistance float with the same write-on-change rule.
        /// </summary>
        public float fireDmgResistance
        {
            get
            { 
                return _fireDmgResistance;
            }
            set
            {
                if(_fireDmgResistance != value)
                {
                    _fireDmgResistance = value;
                    GDEDataManager.SetFloat(_key + "_" + fireDmgResistanceKey, _fireDmgResistance);
                }
            }
        }
        
        /// <summary>
        /// Key name for frostDmgResistance, the last float key.
        /// </summary>
        private static string frostDmgResistanceKey = "frostDmgResistance";
        private float _frostDmgResistance;
        /// <summary>
        /// The last float property. It is read in LoadFromDict and LoadFromSavedData just before
        /// the string fields.
        /// </summary>
        public float frostDmgResistance
        {
            get
            { 
                return _frostDmgResistance;
            }
            set
            {
                if(_frostDmgResistance != value)
                {
                    _frostDmgResistance = value;
                    GDEDataManager.SetFloat(_key + "_" + frostDmgResistanceKey, _frostDmgResistance);
                }
            }
        }
        
        /// <summary>
        /// This is the first string field. Every string below uses SetString, TryGetString and
        /// GetString.
        /// </summary>
        private static string packageNameKey = "packageName";
        private string _packageName;
        /// <summary>
        /// A string property; the value is stored as given, with no trimming or validation.
        /// </summary>
        public string packageName
        {
            get
            { 
                return _packageName;
            }
            set
            {
                // C# string != compares contents, so a new string instance with the same text
                // skips the write. null and "" count as different, so switching between them
                // writes.
                if(_packageName != value)
                {
                    _packageName = value;
                    GDEDataManager.SetString(_key + "_" + packageNameKey, _packageName);
                }
            }
        }
        
        /// <summary>
        /// Saved as "tower01_entityName".
        /// </summary>
        private static string entityNameKey = "entityName";
        private string _entityName;
        /// <summary>
        /// A string property with content-compare write-through.
        /// </summary>
        public string entityName
        {
            get
            { 
                return _entityName;
            }
            set
            {
                if(_entityName != value)
                {
                    _entityName = value;
                    GDEDataManager.SetString(_key + "_" + entityNameKey, _entityName);
                }
            }
        }
        
        /// <summary>
        /// Key name for startRarity.
        /// </summary>
        private static string startRarityKey = "startRarity";
        private string _startRarity;
        /// <summary>
        /// A free-form string. No list of allowed values is checked here.
        /// </summary>
        public string startRarity
        {
            get
            { 
                return _startRarity;
            }
            set
            {
                if(_startRarity != value)
                {
                    _startRarity = value;
                    GDEDataManager.SetString(_key + "_" + startRarityKey, _startRarity);
                }
            }
        }
        
        /// <summary>
        /// Key name for fraction.
        /// </summary>
        private static string fractionKey = "fraction";
        private string _fraction;
        /// <summary>
        /// A string property; any text, including null, is cached and passed to SetString.
        /// </summary>
        public string fraction
        {
            get
            { 
                return _fraction;
            }
            set
            {
                if(_fraction != value)
                {
                    _fraction = value;
                    GDEDataManager.SetString(_key + "_" + fractionKey, _fraction);
                }
            }
        }
        
        /// <summary>
        /// Key name for damageType.
        /// </summary>
        private static string damageTypeKey = "damageType";
        private string _damageType;
        /// <summary>
        /// A free-form string. It is not checked against the resistance fields or any list of
        /// allowed values.
        /// </summary>
        public string damageType
        {
            get
            { 
                return _damageType;
            }
            set
            {
                if(_damageType != value)
                {
                    _damageType = value;
                    GDEDataManager.SetString(_key + "_" + damageTypeKey, _damageType);
                }
            }
        }
        
        /// <summary>
        /// The first of three numbered bonus keys, paired in ResetAll with dmgMultiplierToCat01Key.
        /// </summary>
        private static string dmgBonusToCategory01Key = "dmgBonusToCategory01";
        private string _dmgBonusToCategory01;
        /// <summary>
        /// A string value with its own saved key, separate from the float dmgMultiplierToCat01.
        /// </summary>
        public string dmgBonusToCategory01
        {
            get
            { 
                return _dmgBonusToCategory01;
            }
            set
            {
                if(_dmgBonusToCategory01 != value)
                {
                    _dmgBonusToCategory01 = value;
                    GDEDataManager.SetString(_key + "_" + dmgBonusToCategory01Key, _dmgBonusToCategory01);
                }
            }
        }
        
        /// <summary>
        /// Saved as "tower01_dmgBonusToCategory02".
        /// </summary>
        private static string dmgBonusToCategory02Key = "dmgBonusToCategory02";
        private string _dmgBonusToCategory02;
        /// <summary>
        /// A string bonus for Category02 with write-on-change.
        /// </summary>
        public string dmgBonusToCategory02
        {
            get
            { 
                return _dmgBonusToCategory02;
            }
            set
            {
                if(_dmgBonusToCategory02 != value)
                {
                    _dmgBonusToCategory02 = value;
                    GDEDataManager.SetString(_key + "_" + dmgBonusToCategory02Key, _dmgBonusToCategory02);
                }
            }
        }
        
        /// <summary>
        /// Saved as "tower01_dmgBonusToCategory03".
        /// </summary>
        private static string dmgBonusToCategory03Key = "dmgBonusToCategory03";
        private string _dmgBonusToCategory03;
        /// <summary>
        /// A string bonus for Category03 with write-on-change.
        /// </summary>
        public string dmgBonusToCategory03
        {
            get
            { 
                return _dmgBonusToCategory03;
            }
            set
            {
                if(_dmgBonusToCategory03 != value)
                {
                    _dmgBonusToCategory03 = value;
                    GDEDataManager.SetString(_key + "_" + dmgBonusToCategory03Key, _dmgBonusToCategory03);
                }
            }
        }
        
        /// <summary>
        /// Key name for dmgBonusToBuilding.
        /// </summary>
        private static string dmgBonusToBuildingKey = "dmgBonusToBuilding";
        private string _dmgBonusToBuilding;
        /// <summary>
        /// A string value, stored apart from the float dmgMultiplierToBuilding.
        /// </summary>
        public string dmgBonusToBuilding
        {
            get
            { 
                return _dmgBonusToBuilding;
            }
            set
            {
                if(_dmgBonusToBuilding != value)
                {
                    _dmgBonusToBuilding = value;
                    GDEDataManager.SetString(_key + "_" + dmgBonusToBuildingKey, _dmgBonusToBuilding);
                }
            }
        }
        
        /// <summary>
        /// Key name for dmgBonusToUnit.
        /// </summary>
        private static string dmgBonusToUnitKey = "dmgBonusToUnit";
        private string _dmgBonusToUnit;
        /// <summary>
        /// A string value, stored apart from the float dmgMultiplierToUnit.
        /// </summary>
        public string dmgBonusToUnit
        {
            get
            { 
                return _dmgBonusToUnit;
            }
            set
            {
                if(_dmgBonusToUnit != value)
                {
                    _dmgBonusToUnit = value;
                    GDEDataManager.SetString(_key + "_" + dmgBonusToUnitKey, _dmgBonusToUnit);
                }
            }
        }
        
        /// <summary>
        /// Key name for otherInfo.
        /// </summary>
        private static string otherInfoKey = "otherInfo";
        private string _otherInfo;
        /// <summary>
        /// A string property with no length limit or format check.
        /// </summary>
        public string otherInfo
        {
            get
            { 
                return _otherInfo;
            }
            set
            {
                if(_otherInfo != value)
                {
                    _otherInfo = value;
                    GDEDataManager.SetString(_key + "_" + otherInfoKey, _otherInfo);
                }
            }
        }
        
        /// <summary>
        /// Key name for descriptionInfo, the last string key.
        /// </summary>
        private static string descriptionInfoKey = "descriptionInfo";
        private string _descriptionInfo;
        /// <summary>
        /// The last string property. Reads and resets handle it like the other strings.
        /// </summary>
        public string descriptionInfo
        {
            get
            { 
                return _descriptionInfo;
            }
            set
            {
                if(_descriptionInfo != value)
                {
                    _descriptionInfo = value;
                    GDEDataManager.SetString(_key + "_" + descriptionInfoKey, _descriptionInfo);
                }
            }
        }
        
        /// <summary>
        /// This is the first list key. The seven list fields share the pattern below rather than
        /// the property pattern above.
        /// </summary>
        private static string skillsKey = "skills";
        /// <summary>
        /// A public field with no setter. Calls such as skills.Add change only this cached list and
        /// save nothing until Set_skills is called.
        /// </summary>
        public List<string> skills;
        /// <summary>
        /// Writes the whole list with no change check, so each call saves it again even when
        /// nothing changed. Replacing the field with a new list also needs this call to be saved.
        /// </summary>
        public void Set_skills()
        {
            GDEDataManager.SetStringList(_key + "_" + skillsKey, skills);
        }
        
        /// <summary>
        /// Key name for criticalPool.
        /// </summary>
        private static string criticalPoolKey = "criticalPool";
        /// <summary>
        /// A public list; edits stay local until Set_criticalPool is called.
        /// </summary>
        public List<string> criticalPool;
        /// <summary>
        /// Saves the full criticalPool list under "&lt;_key&gt;_criticalPool" on every call.
        /// </summary>
        public void Set_criticalPool()
        {
            GDEDataManager.SetStringList(_key + "_" + criticalPoolKey, criticalPool);
        }
        
        /// <summary>
        /// Key name for missPool.
        /// </summary>
        private static string missPoolKey = "missPool";
        /// <summary>
        /// A public list; edits stay local until Set_missPool is called.
        /// </summary>
        public List<string> missPool;
        /// <summary>
        /// Saves the full missPool list on every call, without comparing it to what is stored.
        /// </summary>
        public void Set_missPool()
        {
            GDEDataManager.SetStringList(_key + "_" + missPoolKey, missPool);
        }
        
        /// <summary>
        /// Key name for stunPool.
        /// </summary>
        private static string stunPoolKey = "stunPool";
        /// <summary>
        /// A public list; edits stay local until Set_stunPool is called.
        /// </summary>
        public List<string> stunPool;
        /// <summary>
        /// Saves the full stunPool list on every call.
        /// </summary>
        public void Set_stunPool()
        {
            GDEDataManager.SetStringList(_key + "_" + stunPoolKey, stunPool);
        }
        
        /// <summary>
        /// Key name for categories.
        /// </summary>
        private static string categoriesKey = "categories";
        /// <summary>
        /// A public list; edits stay local until Set_categories is called.
        /// </summary>
        public List<string> categories;
        /// <summary>
        /// Saves the full categories list on every call.
        /// </summary>
        public void Set_categories()
        {
            GDEDataManager.SetStringList(_key + "_" + categoriesKey, categories);
        }
        
        /// <summary>
        /// Key name for attackTargetCategories.
        /// </summary>
        private static string attackTargetCategoriesKey = "attackTargetCategories";
        /// <summary>
        /// A public list. Nothing here checks it against categories or prioritizedTargetCategories.
        /// </summary>
        public List<string> attackTargetCategories;
        /// <summary>
        /// Saves the full attackTargetCategories list on every call.
        /// </summary>
        public void Set_attackTargetCategories()
        {
            GDEDataManager.SetStringList(_key + "_" + attackTargetCategoriesKey, attackTargetCategories);
        }
        
        /// <summary>
        /// Key name for prioritizedTargetCategories, the last list key.
        /// </summary>
        private static string prioritizedTargetCategoriesKey = "prioritizedTargetCategories";
        /// <summary>
        /// A public list. Edits stay local until Set_prioritizedTargetCategories is called.
        /// </summary>
        public List<string> prioritizedTargetCategories;
        /// <summary>
        /// Saves the full prioritizedTargetCategories list on every call.
        /// </summary>
        public void Set_prioritizedTargetCategories()
        {
            GDEDataManager.SetStringList(_key + "_" + prioritizedTargetCategoriesKey, prioritizedTargetCategories);
        }
        
        /// <summary>
        /// Reads the dictionary first and saved data second, so saved values win. For example, if
        /// dict holds power 5 and "tower01_power" is saved as 8, power ends up 8; with nothing
        /// saved it stays 5.
        /// </summary>
        public override void LoadFromDict (string dataKey, Dictionary<string, object> dict)
        {
            // The key is set before anything else because LoadFromSavedData and every later setter
            // build their composite keys from it.
            _key = dataKey;
            // With no dictionary, the current field values, which are defaults on a fresh
            // instance, serve as the fallbacks for the saved-data lookups.
            if (dict == null)
            {
                LoadFromSavedData (dataKey);
                return;
            }
            
            // The dictionary is indexed by bare field names such as "usesEnemySkin", not by
            // composite keys. Each value is written straight into its backing field, bypassing the
            // setter.
            dict.TryGetBool(usesEnemySkinKey, out _usesEnemySkin);
            dict.TryGetBool(skinDependOnRarityKey, out _skinDependOnRarity);
            dict.TryGetBool(isReceivableKey, out _isReceivable);
            dict.TryGetBool(isCardKey, out _isCard);
            // The only TryGetInt call, matching power's int type.
            dict.TryGetInt(powerKey, out _power);
            // From here to frostDmgResistance, each float field is filled from its dictionary
            // entry with TryGetFloat.
            dict.TryGetFloat(lifeKey, out _life);
            dict.TryGetFloat(lifeIncrementMulKey, out _lifeIncrementMul);
            dict.TryGetFloat(lifeRegenKey, out _lifeRegen);
            dict.TryGetFloat(armorKey, out _armor);
            dict.TryGetFloat(visibilityRangeKey, out _visibilityRange);
            dict.TryGetFloat(rangeKey, out _range);
            dict.TryGetFloat(rangeAngleKey, out _rangeAngle);
            dict.TryGetFloat(damageKey, out _damage);
            dict.TryGetFloat(damageIncrementMulKey, out _damageIncrementMul);
            dict.TryGetFloat(attackSpeedKey, out _attackSpeed);
            dict.TryGetFloat(dmgMultiplierToCat01Key, out _dmgMultiplierToCat01);
            dict.TryGetFloat(dmgMultiplierToCat02Key, out _dmgMultiplierToCat02);
            dict.TryGetFloat(dmgMultiplierToCat03Key, out _dmgMultiplierToCat03);
            dict.TryGetFloat(dmgMultiplierToBuildingKey, out _dmgMultiplierToBuilding);
            dict.TryGetFloat(dmgMultiplierToUnitKey, out _dmgMultiplierToUnit);
            dict.TryGetFloat(minRangeKey, out _minRange);
            dict.TryGetFloat(physicalDmgResistanceKey, out _physicalDmgResistance);
            dict.TryGetFloat(magicDmgResistanceKey, out _magicDmgResistance);
            dict.TryGetFloat(poisonDmgResistanceKey, out _poisonDmgResistance);
            dict.TryGetFloat(fireDmgResistanceKey, out _fireDmgResistance);
            dict.TryGetFloat(frostDmgResistanceKey, out _frostDmgResistance);
            // From here to descriptionInfo, each string field is filled with TryGetString.
            dict.TryGetString(packageNameKey, out _packageName);
            dict.TryGetString(entityNameKey, out _entityName);
            dict.TryGetString(startRarityKey, out _startRarity);
            dict.TryGetString(fractionKey, out _fraction);
            dict.TryGetString(damageTypeKey, out _damageType);
            dict.TryGetString(dmgBonusToCategory01Key, out _dmgBonusToCategory01);
            dict.TryGetString(dmgBonusToCategory02Key, out _dmgBonusToCategory02);
            dict.TryGetString(dmgBonusToCategory03Key, out _dmgBonusToCategory03);
            dict.TryGetString(dmgBonusToBuildingKey, out _dmgBonusToBuilding);
            dict.TryGetString(dmgBonusToUnitKey, out _dmgBonusToUnit);
            dict.TryGetString(otherInfoKey, out _otherInfo);
            dict.TryGetString(descriptionInfoKey, out _descriptionInfo);
            // Lists are assigned through out, so each list field is replaced rather than filled in
            // place. Code that kept a reference to the old list keeps seeing the old contents.
            dict.TryGetStringList(skillsKey, out skills);
            dict.TryGetStringList(criticalPoolKey, out criticalPool);
            dict.TryGetStringList(missPoolKey, out missPool);
            dict.TryGetStringList(stunPoolKey, out stunPool);
            dict.TryGetStringList(categoriesKey, out categories);
            dict.TryGetStringList(attackTargetCategoriesKey, out attackTargetCategories);
            dict.TryGetStringList(prioritizedTargetCategoriesKey, out prioritizedTargetCategories);
            
            // This call must come after the dictionary reads, because LoadFromSavedData uses the
            // current field values as its fallbacks.
            LoadFromSavedData (dataKey);
        }
        
        /// <summary>
        /// For each field, asks GDEDataManager for the value under "&lt;_key&gt;_&lt;fieldName&gt;"
        /// and passes the current field value as the default. A field with nothing saved therefore
        /// keeps what it already held.
        /// </summary>
        public override void LoadFromSavedData (string dataKey)
        {
            // Set again because this method is public and can be called directly, without going
            // through LoadFromDict.
            _key = dataKey;
            
            // With _key "tower01" and _usesEnemySkin true from the dictionary, this reads
            // "tower01_usesEnemySkin" and keeps true if nothing is stored there.
            _usesEnemySkin = GDEDataManager.GetBool(_key + "_" + usesEnemySkinKey, _usesEnemySkin);
            _skinDependOnRarity = GDEDataManager.GetBool(_key + "_" + skinDependOnRarityKey, _skinDependOnRarity);
            _isReceivable = GDEDataManager.GetBool(_key + "_" + isReceivableKey, _isReceivable);
            _isCard = GDEDataManager.GetBool(_key + "_" + isCardKey, _isCard);
            // The int read pairs with the SetInt write in the power setter.
            _power = GDEDataManager.GetInt(_key + "_" + powerKey, _power);
            // From here to frostDmgResistance, each float is read with GetFloat, falling back to
            // its current value.
            _life = GDEDataManager.GetFloat(_key + "_" + lifeKey, _life);
            _lifeIncrementMul = GDEDataManager.GetFloat(_key + "_" + lifeIncrementMulKey, _lifeIncrementMul);
            _lifeRegen = GDEDataManager.GetFloat(_key + "_" + lifeRegenKey, _lifeRegen);
            _armor = GDEDataManager.GetFloat(_key + "_" + armorKey, _armor);
            _visibilityRange = GDEDataManager.GetFloat(_key + "_" + visibilityRangeKey, _visibilityRange);
            _range = GDEDataManager.GetFloat(_key + "_" + rangeKey, _range);
            _rangeAngle = GDEDataManager.GetFloat(_key + "_" + rangeAngleKey, _rangeAngle);
            _damage = GDEDataManager.GetFloat(_key + "_" + damageKey, _damage);
            _damageIncrementMul = GDEDataManager.GetFloat(_key + "_" + damageIncrementMulKey, _damageIncrementMul);
            _attackSpeed = GDEDataManager.GetFloat(_key + "_" + attackSpeedKey, _attackSpeed);
            _dmgMultiplierToCat01 = GDEDataManager.GetFloat(_key + "_" + dmgMultiplierToCat01Key, _dmgMultiplierToCat01);
            _dmgMultiplierToCat02 = GDEDataManager.GetFloat(_key + "_" + dmgMultiplierToCat02Key, _dmgMultiplierToCat02);
            _dmgMultiplierToCat03 = GDEDataManager.GetFloat(_key + "_" + dmgMultiplierToCat03Key, _dmgMultiplierToCat03);
            _dmgMultiplierToBuilding = GDEDataManager.GetFloat(_key + "_" + dmgMultiplierToBuildingKey, _dmgMultiplierToBuilding);
            _dmgMultiplierToUnit = GDEDataManager.GetFloat(_key + "_" + dmgMultiplierToUnitKey, _dmgMultiplierToUnit);
            _minRange = GDEDataManager.GetFloat(_key + "_" + minRangeKey, _minRange);
            _physicalDmgResistance = GDEDataManager.GetFloat(_key + "_" + physicalDmgResistanceKey, _physicalDmgResistance);
            _magicDmgResistance = GDEDataManager.GetFloat(_key + "_" + magicDmgResistanceKey, _magicDmgResistance);
            _poisonDmgResistance = GDEDataManager.GetFloat(_key + "_" + poisonDmgResistanceKey, _poisonDmgResistance);
            _fireDmgResistance = GDEDataManager.GetFloat(_key + "_" + fireDmgResistanceKey, _fireDmgResistance);
            _frostDmgResistance = GDEDataManager.GetFloat(_key + "_" + frostDmgResistanceKey, _frostDmgResistance);
            // From here to descriptionInfo, each string is read with GetString, falling back to
            // its current value.
            _packageName = GDEDataManager.GetString(_key + "_" + packageNameKey, _packageName);
            _entityName = GDEDataManager.GetString(_key + "_" + entityNameKey, _entityName);
            _startRarity = GDEDataManager.GetString(_key + "_" + startRarityKey, _startRarity);
            _fraction = GDEDataManager.GetString(_key + "_" + fractionKey, _fraction);
            _damageType = GDEDataManager.GetString(_key + "_" + damageTypeKey, _damageType);
            _dmgBonusToCategory01 = GDEDataManager.GetString(_key + "_" + dmgBonusToCategory01Key, _dmgBonusToCategory01);
            _dmgBonusToCategory02 = GDEDataManager.GetString(_key + "_" + dmgBonusToCategory02Key, _dmgBonusToCategory02);
            _dmgBonusToCategory03 = GDEDataManager.GetString(_key + "_" + dmgBonusToCategory03Key, _dmgBonusToCategory03);
            _dmgBonusToBuilding = GDEDataManager.GetString(_key + "_" + dmgBonusToBuildingKey, _dmgBonusToBuilding);
            _dmgBonusToUnit = GDEDataManager.GetString(_key + "_" + dmgBonusToUnitKey, _dmgBonusToUnit);
            _otherInfo = GDEDataManager.GetString(_key + "_" + otherInfoKey, _otherInfo);
            _descriptionInfo = GDEDataManager.GetString(_key + "_" + descriptionInfoKey, _descriptionInfo);
            // Each list field is replaced by the list GetStringList returns, with the current list
            // as the fallback argument.
            skills = GDEDataManager.GetStringList(_key + "_" + skillsKey, skills);
            criticalPool = GDEDataManager.GetStringList(_key + "_" + criticalPoolKey, criticalPool);
            missPool = GDEDataManager.GetStringList(_key + "_" + missPoolKey, missPool);
            stunPool = GDEDataManager.GetStringList(_key + "_" + stunPoolKey, stunPool);
            categories = GDEDataManager.GetStringList(_key + "_" + categoriesKey, categories);
            attackTargetCategories = GDEDataManager.GetStringList(_key + "_" + attackTargetCategoriesKey, attackTargetCategories);
            prioritizedTargetCategories = GDEDataManager.GetStringList(_key + "_" + prioritizedTargetCategoriesKey, prioritizedTargetCategories);
        }
        
        /// <summary>
        /// Resets one field in GDEDataManager, then re-reads it from the dictionary
        /// GDEDataManager.Get returns for _key. No saved-data overlay follows, unlike ResetAll, and
        /// the setter is bypassed, so nothing is written back.
        /// </summary>
        public void Reset_usesEnemySkin()
        {
            // The reset must run before the Get call so that the dictionary read reflects it.
            GDEDataManager.ResetToDefault(_key, usesEnemySkinKey);
            Dictionary<string, object> dict;
            // Fetches the full dictionary for this record, although only one entry is then read.
            GDEDataManager.Get(_key, out dict);
            // Writes straight into the backing field, so there is no change check and no SetBool
            // call.
            dict.TryGetBool(usesEnemySkinKey, out _usesEnemySkin);
        }
        
        /// <summary>
        /// Resets skinDependOnRarity alone, then re-reads it from the record's dictionary.
        /// </summary>
        public void Reset_skinDependOnRarity()
        {
            GDEDataManager.ResetToDefault(_key, skinDependOnRarityKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(skinDependOnRarityKey, out _skinDependOnRarity);
        }
        
        /// <summary>
        /// Resets isReceivable alone, then re-reads it from the record's dictionary.
        /// </summary>
        public void Reset_isReceivable()
        {
            GDEDataManager.ResetToDefault(_key, isReceivableKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(isReceivableKey, out _isReceivable);
        }
        
        /// <summary>
        /// Resets isCard alone, then re-reads it from the record's dictionary.
        /// </summary>
        public void Reset_isCard()
        {
            GDEDataManager.ResetToDefault(_key, isCardKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetBool(isCardKey, out _isCard);
        }
        
        /// <summary>
        /// Resets power and re-reads it with TryGetInt, matching its int type.
        /// </summary>
        public void Reset_power()
        {
            GDEDataManager.ResetToDefault(_key, powerKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetInt(powerKey, out _power);
        }
        
        /// <summary>
        /// This is the first float reset. Like the ones below it, it re-reads its field with
        /// TryGetFloat.
        /// </summary>
        public void Reset_life()
        {
            GDEDataManager.ResetToDefault(_key, lifeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(lifeKey, out _life);
        }
        
        /// <summary>
        /// Resets lifeIncrementMul and re-reads that one field only.
        /// </summary>
        public void Reset_lifeIncrementMul()
        {
            GDEDataManager.ResetToDefault(_key, lifeIncrementMulKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(lifeIncrementMulKey, out _lifeIncrementMul);
        }
        
        /// <summary>
        /// Resets lifeRegen and re-reads that one field only.
        /// </summary>
        public void Reset_lifeRegen()
        {
            GDEDataManager.ResetToDefault(_key, lifeRegenKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(lifeRegenKey, out _lifeRegen);
        }
        
        /// <summary>
        /// Resets armor and re-reads that one field only.
        /// </summary>
        public void Reset_armor()
        {
            GDEDataManager.ResetToDefault(_key, armorKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(armorKey, out _armor);
        }
        
        /// <summary>
        /// Resets visibilityRange only; range and minRange keep their current values.
        /// </summary>
        public void Reset_visibilityRange()
        {
            GDEDataManager.ResetToDefault(_key, visibilityRangeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(visibilityRangeKey, out _visibilityRange);
        }
        
        /// <summary>
        /// Resets range only; minRange and visibilityRange are left as they are.
        /// </summary>
        public void Reset_range()
        {
            GDEDataManager.ResetToDefault(_key, rangeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(rangeKey, out _range);
        }
        
        /// <summary>
        /// Resets rangeAngle and re-reads it from the record's dictionary.
        /// </summary>
        public void Reset_rangeAngle()
        {
            GDEDataManager.ResetToDefault(_key, rangeAngleKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(rangeAngleKey, out _rangeAngle);
        }
        
        /// <summary>
        /// Resets damage only; the multipliers and damageIncrementMul are untouched.
        /// </summary>
        public void Reset_damage()
        {
            GDEDataManager.ResetToDefault(_key, damageKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(damageKey, out _damage);
        }
        
        /// <summary>
        /// Resets damageIncrementMul and re-reads that one field only.
        /// </summary>
        public void Reset_damageIncrementMul()
        {
            GDEDataManager.ResetToDefault(_key, damageIncrementMulKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(damageIncrementMulKey, out _damageIncrementMul);
        }
        
        /// <summary>
        /// Resets attackSpeed and re-reads that one field only.
        /// </summary>
        public void Reset_attackSpeed()
        {
            GDEDataManager.ResetToDefault(_key, attackSpeedKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(attackSpeedKey, out _attackSpeed);
        }
        
        /// <summary>
        /// Resets only the Cat01 multiplier; dmgBonusToCategory01 needs its own reset.
        /// </summary>
        public void Reset_dmgMultiplierToCat01()
        {
            GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat01Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(dmgMultiplierToCat01Key, out _dmgMultiplierToCat01);
        }
        
        /// <summary>
        /// Resets only the Cat02 multiplier; dmgBonusToCategory02 needs its own reset.
        /// </summary>
        public void Reset_dmgMultiplierToCat02()
        {
            GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat02Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(dmgMultiplierToCat02Key, out _dmgMultiplierToCat02);
        }
        
        /// <summary>
        /// Resets only the Cat03 multiplier; dmgBonusToCategory03 needs its own reset.
        /// </summary>
        public void Reset_dmgMultiplierToCat03()
        {
            GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat03Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(dmgMultiplierToCat03Key, out _dmgMultiplierToCat03);
        }
        
        /// <summary>
        /// Resets only the building multiplier, not dmgBonusToBuilding.
        /// </summary>
        public void Reset_dmgMultiplierToBuilding()
        {
            GDEDataManager.ResetToDefault(_key, dmgMultiplierToBuildingKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(dmgMultiplierToBuildingKey, out _dmgMultiplierToBuilding);
        }
        
        /// <summary>
        /// Resets only the unit multiplier, not dmgBonusToUnit.
        /// </summary>
        public void Reset_dmgMultiplierToUnit()
        {
            GDEDataManager.ResetToDefault(_key, dmgMultiplierToUnitKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(dmgMultiplierToUnitKey, out _dmgMultiplierToUnit);
        }
        
        /// <summary>
        /// Resets minRange and re-reads it from the record's dictionary.
        /// </summary>
        public void Reset_minRange()
        {
            GDEDataManager.ResetToDefault(_key, minRangeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(minRangeKey, out _minRange);
        }
        
        /// <summary>
        /// Resets physicalDmgResistance only; the other four resistances are untouched.
        /// </summary>
        public void Reset_physicalDmgResistance()
        {
            GDEDataManager.ResetToDefault(_key, physicalDmgResistanceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(physicalDmgResistanceKey, out _physicalDmgResistance);
        }
        
        /// <summary>
        /// Resets magicDmgResistance only.
        /// </summary>
        public void Reset_magicDmgResistance()
        {
            GDEDataManager.ResetToDefault(_key, magicDmgResistanceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(magicDmgResistanceKey, out _magicDmgResistance);
        }
        
        /// <summary>
        /// Resets poisonDmgResistance only.
        /// </summary>
        public void Reset_poisonDmgResistance()
        {
            GDEDataManager.ResetToDefault(_key, poisonDmgResistanceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(poisonDmgResistanceKey, out _poisonDmgResistance);
        }
        
        /// <summary>
        /// Resets fireDmgResistance only.
        /// </summary>
        public void Reset_fireDmgResistance()
        {
            GDEDataManager.ResetToDefault(_key, fireDmgResistanceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(fireDmgResistanceKey, out _fireDmgResistance);
        }
        
        /// <summary>
        /// Resets frostDmgResistance, the last float reset.
        /// </summary>
        public void Reset_frostDmgResistance()
        {
            GDEDataManager.ResetToDefault(_key, frostDmgResistanceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetFloat(frostDmgResistanceKey, out _frostDmgResistance);
        }
        
        /// <summary>
        /// This is the first string reset. It re-reads its field with TryGetString.
        /// </summary>
        public void Reset_packageName()
        {
            GDEDataManager.ResetToDefault(_key, packageNameKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(packageNameKey, out _packageName);
        }
        
        /// <summary>
        /// Resets entityName and re-reads it from the record's dictionary.
        /// </summary>
        public void Reset_entityName()
        {
            GDEDataManager.ResetToDefault(_key, entityNameKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(entityNameKey, out _entityName);
        }
        
        /// <summary>
        /// Resets startRarity and re-reads it from the record's dictionary.
        /// </summary>
        public void Reset_startRarity()
        {
            GDEDataManager.ResetToDefault(_key, startRarityKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(startRarityKey, out _startRarity);
        }
        
        /// <summary>
        /// Resets fraction and re-reads it from the record's dictionary.
        /// </summary>
        public void Reset_fraction()
        {
            GDEDataManager.ResetToDefault(_key, fractionKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(fractionKey, out _fraction);
        }
        
        /// <summary>
        /// Resets damageType only; the resistance fields are left as they are.
        /// </summary>
        public void Reset_damageType()
        {
            GDEDataManager.ResetToDefault(_key, damageTypeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(damageTypeKey, out _damageType);
        }
        
        /// <summary>
        /// Resets only the Category01 bonus string, not dmgMultiplierToCat01.
        /// </summary>
        public void Reset_dmgBonusToCategory01()
        {
            GDEDataManager.ResetToDefault(_key, dmgBonusToCategory01Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(dmgBonusToCategory01Key, out _dmgBonusToCategory01);
        }
        
        /// <summary>
        /// Resets only the Category02 bonus string.
        /// </summary>
        public void Reset_dmgBonusToCategory02()
        {
            GDEDataManager.ResetToDefault(_key, dmgBonusToCategory02Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(dmgBonusToCategory02Key, out _dmgBonusToCategory02);
        }
        
        /// <summary>
        /// Resets only the Category03 bonus string.
        /// </summary>
        public void Reset_dmgBonusToCategory03()
        {
            GDEDataManager.ResetToDefault(_key, dmgBonusToCategory03Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(dmgBonusToCategory03Key, out _dmgBonusToCategory03);
        }
        
        /// <summary>
        /// Resets only the building bonus string.
        /// </summary>
        public void Reset_dmgBonusToBuilding()
        {
            GDEDataManager.ResetToDefault(_key, dmgBonusToBuildingKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(dmgBonusToBuildingKey, out _dmgBonusToBuilding);
        }
        
        /// <summary>
        /// Resets only the unit bonus string.
        /// </summary>
        public void Reset_dmgBonusToUnit()
        {
            GDEDataManager.ResetToDefault(_key, dmgBonusToUnitKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(dmgBonusToUnitKey, out _dmgBonusToUnit);
        }
        
        /// <summary>
        /// Resets otherInfo and re-reads it from the record's dictionary.
        /// </summary>
        public void Reset_otherInfo()
        {
            GDEDataManager.ResetToDefault(_key, otherInfoKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(otherInfoKey, out _otherInfo);
        }
        
        /// <summary>
        /// Resets descriptionInfo, the last string reset.
        /// </summary>
        public void Reset_descriptionInfo()
        {
            GDEDataManager.ResetToDefault(_key, descriptionInfoKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetString(descriptionInfoKey, out _descriptionInfo);
        }
        
        /// <summary>
        /// This is the first list reset. The skills field is replaced by the list TryGetStringList
        /// yields, so references to the old list are no longer the cached one.
        /// </summary>
        public void Reset_skills()
        {
            GDEDataManager.ResetToDefault(_key, skillsKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetStringList(skillsKey, out skills);
        }
        
        /// <summary>
        /// Resets criticalPool and replaces the field with the re-read list.
        /// </summary>
        public void Reset_criticalPool()
        {
            GDEDataManager.ResetToDefault(_key, criticalPoolKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetStringList(criticalPoolKey, out criticalPool);
        }
        
        /// <summary>
        /// Resets missPool and replaces the field with the re-read list.
        /// </summary>
        public void Reset_missPool()
        {
            GDEDataManager.ResetToDefault(_key, missPoolKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetStringList(missPoolKey, out missPool);
        }
        
        /// <summary>
        /// Resets stunPool and replaces the field with the re-read list.
        /// </summary>
        public void Reset_stunPool()
        {
            GDEDataManager.ResetToDefault(_key, stunPoolKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetStringList(stunPoolKey, out stunPool);
        }
        
        /// <summary>
        /// Resets categories and replaces the field with the re-read list.
        /// </summary>
        public void Reset_categories()
        {
            GDEDataManager.ResetToDefault(_key, categoriesKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetStringList(categoriesKey, out categories);
        }
        
        /// <summary>
        /// Resets attackTargetCategories and replaces the field with the re-read list.
        /// </summary>
        public void Reset_attackTargetCategories()
        {
            GDEDataManager.ResetToDefault(_key, attackTargetCategoriesKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetStringList(attackTargetCategoriesKey, out attackTargetCategories);
        }
        
        /// <summary>
        /// Resets prioritizedTargetCategories and replaces the field with the re-read list.
        /// </summary>
        public void Reset_prioritizedTargetCategories()
        {
            GDEDataManager.ResetToDefault(_key, prioritizedTargetCategoriesKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            dict.TryGetStringList(prioritizedTargetCategoriesKey, out prioritizedTargetCategories);
        }
        
        /// <summary>
        /// Resets every field's stored value, then reloads the whole record through LoadFromDict,
        /// which also runs LoadFromSavedData. The result therefore follows the same
        /// dictionary-then-saved order as the first load.
        /// </summary>
        public void ResetAll()
        {
            // These 45 calls cover every key name declared above, each once, in an order different
            // from the declarations. A newly added field must also be added here, or ResetAll will
            // skip it.
            GDEDataManager.ResetToDefault(_key, packageNameKey);
            GDEDataManager.ResetToDefault(_key, entityNameKey);
            GDEDataManager.ResetToDefault(_key, startRarityKey);
            GDEDataManager.ResetToDefault(_key, fractionKey);
            GDEDataManager.ResetToDefault(_key, lifeKey);
            GDEDataManager.ResetToDefault(_key, lifeIncrementMulKey);
            GDEDataManager.ResetToDefault(_key, lifeRegenKey);
            GDEDataManager.ResetToDefault(_key, armorKey);
            GDEDataManager.ResetToDefault(_key, usesEnemySkinKey);
            GDEDataManager.ResetToDefault(_key, skinDependOnRarityKey);
            GDEDataManager.ResetToDefault(_key, skillsKey);
            GDEDataManager.ResetToDefault(_key, visibilityRangeKey);
            GDEDataManager.ResetToDefault(_key, rangeKey);
            GDEDataManager.ResetToDefault(_key, rangeAngleKey);
            GDEDataManager.ResetToDefault(_key, damageKey);
            GDEDataManager.ResetToDefault(_key, damageTypeKey);
            GDEDataManager.ResetToDefault(_key, damageIncrementMulKey);
            GDEDataManager.ResetToDefault(_key, attackSpeedKey);
            GDEDataManager.ResetToDefault(_key, criticalPoolKey);
            GDEDataManager.ResetToDefault(_key, missPoolKey);
            GDEDataManager.ResetToDefault(_key, stunPoolKey);
            GDEDataManager.ResetToDefault(_key, categoriesKey);
            GDEDataManager.ResetToDefault(_key, attackTargetCategoriesKey);
            GDEDataManager.ResetToDefault(_key, prioritizedTargetCategoriesKey);
            GDEDataManager.ResetToDefault(_key, isReceivableKey);
            GDEDataManager.ResetToDefault(_key, isCardKey);
            GDEDataManager.ResetToDefault(_key, powerKey);
            GDEDataManager.ResetToDefault(_key, dmgBonusToCategory01Key);
            GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat01Key);
            GDEDataManager.ResetToDefault(_key, dmgBonusToCategory02Key);
            GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat02Key);
            GDEDataManager.ResetToDefault(_key, dmgBonusToCategory03Key);
            GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat03Key);
            GDEDataManager.ResetToDefault(_key, dmgBonusToBuildingKey);
            GDEDataManager.ResetToDefault(_key, dmgMultiplierToBuildingKey);
            GDEDataManager.ResetToDefault(_key, dmgBonusToUnitKey);
            GDEDataManager.ResetToDefault(_key, dmgMultiplierToUnitKey);
            GDEDataManager.ResetToDefault(_key, minRangeKey);
            GDEDataManager.ResetToDefault(_key, physicalDmgResistanceKey);
            GDEDataManager.ResetToDefault(_key, magicDmgResistanceKey);
            GDEDataManager.ResetToDefault(_key, poisonDmgResistanceKey);
            GDEDataManager.ResetToDefault(_key, fireDmgResistanceKey);
            GDEDataManager.ResetToDefault(_key, frostDmgResistanceKey);
            GDEDataManager.ResetToDefault(_key, otherInfoKey);
            GDEDataManager.ResetToDefault(_key, descriptionInfoKey);
            // A single Get after all the resets, so the reload sees the record only once every key
            // has been reset.
            Dictionary<string, object> dict;
            GDEDataManager.Get(_key, out dict);
            // Passing the dictionary to LoadFromDict refreshes every field, lists included. If Get
            // yields null, only the saved-data pass runs, with the current field values as
            // fallbacks.
            LoadFromDict(_key, dict);
        }
    }
}
