/*
 * Holds one dragon record's stats in typed fields and keeps them in step with a key-value store
 * reached through GDEDataManager. Every stored value sits under the composite key _key + "_" + a
 * field name, so all 49 values of one record share a prefix. LoadFromDict fills the fields from a
 * source dictionary and then passes them through LoadFromSavedData. Scalar property setters write
 * to the store only when the value changes, while list fields are written only when their Set_
 * method is called. Reset_ methods and ResetAll restore store entries with ResetToDefault and then
 * refresh fields from the dictionary returned by GDEDataManager.Get.
 */
using System.Collections.Generic;

namespace GameDataEditor
{
    /// <summary>
    /// Values live in private backing fields. The load and reset code writes those fields directly,
    /// so filling the object never triggers the store writes that the property setters perform.
    /// </summary>
    public class GDEDragonsData : IGDEData
    {
        /// <summary>
        /// Each name is used in two places: as the lookup key in the source dictionary, and as the
        /// suffix of the store key after _key and an underscore. Renaming one changes where that
        /// value is read from and written to, and data stored under the old name is no longer found
        /// here. These fields are static but not readonly, so assigning to one would redirect that
        /// value for every instance.
        /// </summary>
        private static string strongHateKey = "strongHate";
        private static string stageKey = "stage";
        private static string weight1stKey = "weight1st";
        private static string weight2ndKey = "weight2nd";
        private static string lifeKey = "life";
        private static string lifeRegenKey = "lifeRegen";
        private static string armorKey = "armor";
        private static string visibilityRangeKey = "visibilityRange";
        private static string attackRange1stKey = "attackRange1st";
        private static string attackDamage1stKey = "attackDamage1st";
        private static string attackSpeed1stKey = "attackSpeed1st";
        private static string attackRange2ndKey = "attackRange2nd";
        private static string attackDamage2ndKey = "attackDamage2nd";
        private static string attackSpeed2ndKey = "attackSpeed2nd";
        private static string moveRangeFromBaseKey = "moveRangeFromBase";
        private static string moveSpeedKey = "moveSpeed";
        private static string physicalDmgResistanceKey = "physicalDmgResistance";
        private static string magicDmgResistanceKey = "magicDmgResistance";
        private static string poisonDmgResistanceKey = "poisonDmgResistance";
        private static string fireDmgResistanceKey = "fireDmgResistance";
        private static string frostDmgResistanceKey = "frostDmgResistance";
        private static string dmgMultiplierToCat01Key = "dmgMultiplierToCat01";
        private static string dmgMultiplierToCat02Key = "dmgMultiplierToCat02";
        private static string dmgMultiplierToCat03Key = "dmgMultiplierToCat03";
        private static string dmgMultiplierToBuildingKey = "dmgMultiplierToBuilding";
        private static string dmgMultiplierToUnitKey = "dmgMultiplierToUnit";
        private static string packageNameKey = "packageName";
        private static string dragonCategoryKey = "dragonCategory";
        private static string stageInStringKey = "stageInString";
        private static string entityNameKey = "entityName";
        private static string fractionKey = "fraction";
        private static string damageTypeKey = "damageType";
        private static string attackType1stKey = "attackType1st";
        private static string attackType2ndKey = "attackType2nd";
        private static string dmgBonusToCategory01Key = "dmgBonusToCategory01";
        private static string dmgBonusToCategory02Key = "dmgBonusToCategory02";
        private static string dmgBonusToCategory03Key = "dmgBonusToCategory03";
        private static string dmgBonusToBuildingKey = "dmgBonusToBuilding";
        private static string dmgBonusToUnitKey = "dmgBonusToUnit";
        private static string skillsKey = "skills";
        private static string usedAgainstCategories1stKey = "usedAgainstCategories1st";
        private static string usedAgainstCategories2ndKey = "usedAgainstCategories2nd";
        private static string criticalPoolKey = "criticalPool";
        private static string missPoolKey = "missPool";
        private static string stunPoolKey = "stunPool";
        private static string dodgePoolKey = "dodgePool";
        private static string categoriesKey = "categories";
        private static string attackTargetCategoriesKey = "attackTargetCategories";
        private static string prioritizedTargetCategoriesKey = "prioritizedTargetCategories";


        /// <summary>
        /// The getter reads this field. LoadFromDict, LoadFromSavedData and Reset_strongHate assign
        /// it directly, which skips the store write in the setter.
        /// </summary>
        private bool _strongHate;
        public bool strongHate 
        {
            get 
            {
                return _strongHate;
            }
            set 
            {
                // A write happens only on a real change. Setting strongHate to the value it
                // already holds leaves the store untouched, so assigning the same value repeatedly
                // costs nothing.
                if (_strongHate != value) 
                {
                    _strongHate = value;
                    // The store key is the record key, an underscore, then the field name. With a
                    // record key of Dragon01 this gives Dragon01_strongHate. The field is updated
                    // before the call, so the getter already returns the new value while SetBool
                    // runs.
                    GDEDataManager.SetBool (_key + "_" + strongHateKey, _strongHate);
                }
            }
        }

        /// <summary>
        /// Integer comparison is exact, so any different value, including zero or a negative
        /// number, is written with SetInt. No range check is made on stage.
        /// </summary>
        private int _stage;
        public int stage 
        {
            get 
            {
                return _stage;
            }
            set 
            {
                if (_stage != value) 
                {
                    _stage = value;
                    // With a record key of Dragon01, this writes under Dragon01_stage. Reset_stage
                    // and LoadFromSavedData build the same key.
                    GDEDataManager.SetInt (_key + "_" + stageKey, _stage);
                }
            }
        }

        /// <summary>
        /// weight1st and weight2nd are stored independently under their own keys. Neither has a
        /// range check, and setting one never changes the other.
        /// </summary>
        private int _weight1st;
        public int weight1st 
        {
            get 
            {
                return _weight1st;
            }
            set 
            {
                if (_weight1st != value) 
                {
                    _weight1st = value;
                    GDEDataManager.SetInt (_key + "_" + weight1stKey, _weight1st);
                }
            }
        }

        /// <summary>
        /// The same pattern as weight1st applies: change check, backing field update, then one
        /// SetInt under _key_weight2nd.
        /// </summary>
        private int _weight2nd;
        public int weight2nd 
        {
            get 
            {
                return _weight2nd;
            }
            set 
            {
                if (_weight2nd != value) 
                {
                    _weight2nd = value;
                    GDEDataManager.SetInt (_key + "_" + weight2ndKey, _weight2nd);
                }
            }
        }

        /// <summary>
        /// Float setters compare with !=, which is exact, so a value that differs only in its last
        /// bit counts as a change and is written. NaN never equals itself, so assigning NaN calls
        /// SetFloat on every assignment, even when the field already holds NaN.
        /// </summary>
        private float _life;
        public float life 
        {
            get 
            {
                return _life;
            }
            set 
            {
                if (_life != value) 
                {
                    _life = value;
                    // With a record key of Dragon01, this writes under Dragon01_life.
                    // LoadFromSavedData later reads that same composite key back into _life.
                    GDEDataManager.SetFloat (_key + "_" + lifeKey, _life);
                }
            }
        }

        /// <summary>
        /// No relation to life is checked or enforced. The value is stored as given, including zero
        /// or a negative number.
        /// </summary>
        private float _lifeRegen;
        public float lifeRegen 
        {
            get 
            {
                return _lifeRegen;
            }
            set 
            {
                if (_lifeRegen != value) 
                {
                    _lifeRegen = value;
                    GDEDataManager.SetFloat (_key + "_" + lifeRegenKey, _lifeRegen);
                }
            }
        }

        /// <summary>
        /// armor follows the float pattern: an exact inequality test, then the backing field and
        /// the store are updated together.
        /// </summary>
        private float _armor;
        public float armor 
        {
            get 
            {
                return _armor;
            }
            set 
            {
                if (_armor != value) 
                {
                    _armor = value;
                    GDEDataManager.SetFloat (_key + "_" + armorKey, _armor);
                }
            }
        }

        /// <summary>
        /// Store key example: with _key Dragon01, this becomes Dragon01_visibilityRange. That value
        /// is kept apart from the attack ranges below.
        /// </summary>
        private float _visibilityRange;
        public float visibilityRange 
        {
            get 
            {
                return _visibilityRange;
            }
            set 
            {
                if (_visibilityRange != value) 
                {
                    _visibilityRange = value;
                    GDEDataManager.SetFloat (_key + "_" + visibilityRangeKey, _visibilityRange);
                }
            }
        }

        /// <summary>
        /// The attack values come as two sets of range, damage and speed, suffixed 1st and 2nd.
        /// Each is its own stored float with its own key, so changing one set never touches the
        /// other.
        /// </summary>
        private float _attackRange1st;
        public float attackRange1st 
        {
            get 
            {
                return _attackRange1st;
            }
            set 
            {
                if (_attackRange1st != value) 
                {
                    _attackRange1st = value;
                    GDEDataManager.SetFloat (_key + "_" + attackRange1stKey, _attackRange1st);
                }
            }
        }

        /// <summary>
        /// The setter passes no bounds check. For example, setting 0 when the field already holds 0
        /// writes nothing, because of the change check.
        /// </summary>
        private float _attackDamage1st;
        public float attackDamage1st 
        {
            get 
            {
                return _attackDamage1st;
            }
            set 
            {
                if (_attackDamage1st != value) 
                {
                    _attackDamage1st = value;
                    GDEDataManager.SetFloat (_key + "_" + attackDamage1stKey, _attackDamage1st);
                }
            }
        }

        /// <summary>
        /// attackSpeed1st is stored on its own. A value of zero is accepted, and nothing here
        /// divides by it.
        /// </summary>
        private float _attackSpeed1st;
        public float attackSpeed1st 
        {
            get 
            {
                return _attackSpeed1st;
            }
            set 
            {
                if (_attackSpeed1st != value) 
                {
                    _attackSpeed1st = value;
                    GDEDataManager.SetFloat (_key + "_" + attackSpeed1stKey, _attackSpeed1st);
                }
            }
        }

        /// <summary>
        /// This begins the second attack set. It mirrors attackRange1st but uses a different store
        /// key, so both sets can be saved side by side.
        /// </summary>
        private float _attackRange2nd;
        public float attackRange2nd 
        {
            get 
            {
                return _attackRange2nd;
            }
            set 
            {
                if (_attackRange2nd != value) 
                {
                    _attackRange2nd = value;
                    GDEDataManager.SetFloat (_key + "_" + attackRange2ndKey, _attackRange2nd);
                }
            }
        }

        /// <summary>
        /// This property is independent of attackDamage1st. Resetting or loading one leaves the
        /// other as it is.
        /// </summary>
        private float _attackDamage2nd;
        public float attackDamage2nd 
        {
            get 
            {
                return _attackDamage2nd;
            }
            set 
            {
                if (_attackDamage2nd != value) 
                {
                    _attackDamage2nd = value;
                    GDEDataManager.SetFloat (_key + "_" + attackDamage2ndKey, _attackDamage2nd);
                }
            }
        }

        /// <summary>
        /// The last float of the second attack set. Its store key has the 2nd suffix, so it is not
        /// shared with attackSpeed1st.
        /// </summary>
        private float _attackSpeed2nd;
        public float attackSpeed2nd 
        {
            get 
            {
                return _attackSpeed2nd;
            }
            set 
            {
                if (_attackSpeed2nd != value) 
                {
                    _attackSpeed2nd = value;
                    GDEDataManager.SetFloat (_key + "_" + attackSpeed2ndKey, _attackSpeed2nd);
                }
            }
        }

        /// <summary>
        /// As with the other floats, no bounds are checked. A negative or zero value is stored
        /// exactly as given.
        /// </summary>
        private float _moveRangeFromBase;
        public float moveRangeFromBase 
        {
            get 
            {
                return _moveRangeFromBase;
            }
            set 
            {
                if (_moveRangeFromBase != value) 
                {
                    _moveRangeFromBase = value;
                    GDEDataManager.SetFloat (_key + "_" + moveRangeFromBaseKey, _moveRangeFromBase);
                }
            }
        }

        /// <summary>
        /// moveSpeed is written with SetFloat under _key_moveSpeed only when it differs from the
        /// current value.
        /// </summary>
        private float _moveSpeed;
        public float moveSpeed 
        {
            get 
            {
                return _moveSpeed;
            }
            set 
            {
                if (_moveSpeed != value) 
                {
                    _moveSpeed = value;
                    GDEDataManager.SetFloat (_key + "_" + moveSpeedKey, _moveSpeed);
                }
            }
        }

        /// <summary>
        /// Five resistance floats follow: physical, magic, poison, fire and frost. Each is stored,
        /// loaded and reset on its own, and nothing here limits them to a range or ties them
        /// together.
        /// </summary>
        private float _physicalDmgResistance;
        public float physicalDmgResistance 
        {
            get 
            {
                return _physicalDmgResistance;
            }
            set 
            {
                if (_physicalDmgResistance != value) 
                {
                    _physicalDmgResistance = value;
                    GDEDataManager.SetFloat (_key + "_" + physicalDmgResistanceKey, _physicalDmgResistance);
                }
            }
        }

        /// <summary>
        /// This property shares its pattern with physicalDmgResistance. Only the store key suffix
        /// differs.
        /// </summary>
        private float _magicDmgResistance;
        public float magicDmgResistance 
        {
            get 
            {
                return _magicDmgResistance;
            }
            set 
            {
                if (_magicDmgResistance != value) 
                {
                    _magicDmgResistance = value;
                    GDEDataManager.SetFloat (_key + "_" + magicDmgResistanceKey, _magicDmgResistance);
                }
            }
        }

        /// <summary>
        /// poisonDmgResistance has its own key and its own Reset_ method, and is reset together
        /// with the others only through ResetAll.
        /// </summary>
        private float _poisonDmgResistance;
        public float poisonDmgResistance 
        {
            get 
            {
                return _poisonDmgResistance;
            }
            set 
            {
                if (_poisonDmgResistance != value) 
                {
                    _poisonDmgResistance = value;
                    GDEDataManager.SetFloat (_key + "_" + poisonDmgResistanceKey, _poisonDmgResistance);
                }
            }
        }

        /// <summary>
        /// fireDmgResistance is written through SetFloat on change. LoadFromSavedData reads it back
        /// with GetFloat using the same composite key.
        /// </summary>
        private float _fireDmgResistance;
        public float fireDmgResistance 
        {
            get 
            {
                return _fireDmgResistance;
            }
            set 
            {
                if (_fireDmgResistance != value) 
                {
                    _fireDmgResistance = value;
                    GDEDataManager.SetFloat (_key + "_" + fireDmgResistanceKey, _fireDmgResistance);
                }
            }
        }

        /// <summary>
        /// The last of the five resistances. ResetAll resets it in the same block as the other
        /// four.
        /// </summary>
        private float _frostDmgResistance;
        public float frostDmgResistance 
        {
            get 
            {
                return _frostDmgResistance;
            }
            set 
            {
                if (_frostDmgResistance != value) 
                {
                    _frostDmgResistance = value;
                    GDEDataManager.SetFloat (_key + "_" + frostDmgResistanceKey, _frostDmgResistance);
                }
            }
        }

        /// <summary>
        /// dmgMultiplierToCat01 through Cat03, plus Building and Unit, are floats. The dmgBonusTo
        /// fields for the same targets further down are strings. The two sets use different keys,
        /// so they are read, written and reset separately.
        /// </summary>
        private float _dmgMultiplierToCat01;
        public float dmgMultiplierToCat01 
        {
            get 
            {
                return _dmgMultiplierToCat01;
            }
            set 
            {
                if (_dmgMultiplierToCat01 != value) 
                {
                    _dmgMultiplierToCat01 = value;
                    GDEDataManager.SetFloat (_key + "_" + dmgMultiplierToCat01Key, _dmgMultiplierToCat01);
                }
            }
        }

        /// <summary>
        /// The second category multiplier. Its store key is _key_dmgMultiplierToCat02, for example
        /// Dragon01_dmgMultiplierToCat02.
        /// </summary>
        private float _dmgMultiplierToCat02;
        public float dmgMultiplierToCat02 
        {
            get 
            {
                return _dmgMultiplierToCat02;
            }
            set 
            {
                if (_dmgMultiplierToCat02 != value) 
                {
                    _dmgMultiplierToCat02 = value;
                    GDEDataManager.SetFloat (_key + "_" + dmgMultiplierToCat02Key, _dmgMultiplierToCat02);
                }
            }
        }

        /// <summary>
        /// The third category multiplier follows the same change-checked write as the first two.
        /// </summary>
        private float _dmgMultiplierToCat03;
        public float dmgMultiplierToCat03 
        {
            get 
            {
                return _dmgMultiplierToCat03;
            }
            set 
            {
                if (_dmgMultiplierToCat03 != value) 
                {
                    _dmgMultiplierToCat03 = value;
                    GDEDataManager.SetFloat (_key + "_" + dmgMultiplierToCat03Key, _dmgMultiplierToCat03);
                }
            }
        }

        /// <summary>
        /// The multiplier against buildings is stored apart from the dmgBonusToBuilding string.
        /// Updating one leaves the other unchanged.
        /// </summary>
        private float _dmgMultiplierToBuilding;
        public float dmgMultiplierToBuilding 
        {
            get 
            {
                return _dmgMultiplierToBuilding;
            }
            set 
            {
                if (_dmgMultiplierToBuilding != value) 
                {
                    _dmgMultiplierToBuilding = value;
                    GDEDataManager.SetFloat (_key + "_" + dmgMultiplierToBuildingKey, _dmgMultiplierToBuilding);
                }
            }
        }

        /// <summary>
        /// The multiplier against units is the last float property. Its string counterpart is
        /// dmgBonusToUnit.
        /// </summary>
        private float _dmgMultiplierToUnit;
        public float dmgMultiplierToUnit 
        {
            get 
            {
                return _dmgMultiplierToUnit;
            }
            set 
            {
                if (_dmgMultiplierToUnit != value) 
                {
                    _dmgMultiplierToUnit = value;
                    GDEDataManager.SetFloat (_key + "_" + dmgMultiplierToUnitKey, _dmgMultiplierToUnit);
                }
            }
        }

        /// <summary>
        /// String setters use the C# string != operator, which compares contents. Assigning an
        /// equal string held in a different instance therefore writes nothing. null and an empty
        /// string compare as different, so switching between them does write.
        /// </summary>
        private string _packageName;
        public string packageName 
        {
            get 
            {
                return _packageName;
            }
            set 
            {
                if (_packageName != value) 
                {
                    _packageName = value;
                    // SetString receives the new value as is, which is null when null was
                    // assigned.
                    GDEDataManager.SetString (_key + "_" + packageNameKey, _packageName);
                }
            }
        }

        /// <summary>
        /// dragonCategory is a single string, separate from the categories list further down.
        /// Setting one does not update the other.
        /// </summary>
        private string _dragonCategory;
        public string dragonCategory 
        {
            get 
            {
                return _dragonCategory;
            }
            set 
            {
                if (_dragonCategory != value) 
                {
                    _dragonCategory = value;
                    GDEDataManager.SetString (_key + "_" + dragonCategoryKey, _dragonCategory);
                }
            }
        }

        /// <summary>
        /// stageInString is stored separately from the int stage. Setting one does not update the
        /// other, so keeping them consistent is up to callers.
        /// </summary>
        private string _stageInString;
        public string stageInString 
        {
            get 
            {
                return _stageInString;
            }
            set 
            {
                if (_stageInString != value) 
                {
                    _stageInString = value;
                    GDEDataManager.SetString (_key + "_" + stageInStringKey, _stageInString);
                }
            }
        }

        /// <summary>
        /// A change-checked string write under _key_entityName. Note that _key is the record key,
        /// not this value.
        /// </summary>
        private string _entityName;
        public string entityName 
        {
            get 
            {
                return _entityName;
            }
            set 
            {
                if (_entityName != value) 
                {
                    _entityName = value;
                    GDEDataManager.SetString (_key + "_" + entityNameKey, _entityName);
                }
            }
        }

        /// <summary>
        /// fraction is stored under _key_fraction and read back by LoadFromSavedData with
        /// GetString.
        /// </summary>
        private string _fraction;
        public string fraction 
        {
            get 
            {
                return _fraction;
            }
            set 
            {
                if (_fraction != value) 
                {
                    _fraction = value;
                    GDEDataManager.SetString (_key + "_" + fractionKey, _fraction);
                }
            }
        }

        /// <summary>
        /// damageType is a free string. No list of allowed values is checked here.
        /// </summary>
        private string _damageType;
        public string damageType 
        {
            get 
            {
                return _damageType;
            }
            set 
            {
                if (_damageType != value) 
                {
                    _damageType = value;
                    GDEDataManager.SetString (_key + "_" + damageTypeKey, _damageType);
                }
            }
        }

        /// <summary>
        /// attackType1st is a string beside the numeric first-attack floats. It is stored and reset
        /// on its own.
        /// </summary>
        private string _attackType1st;
        public string attackType1st 
        {
            get 
            {
                return _attackType1st;
            }
            set 
            {
                if (_attackType1st != value) 
                {
                    _attackType1st = value;
                    GDEDataManager.SetString (_key + "_" + attackType1stKey, _attackType1st);
                }
            }
        }

        /// <summary>
        /// The second-attack type string is independent of attackType1st.
        /// </summary>
        private string _attackType2nd;
        public string attackType2nd 
        {
            get 
            {
                return _attackType2nd;
            }
            set 
            {
                if (_attackType2nd != value) 
                {
                    _attackType2nd = value;
                    GDEDataManager.SetString (_key + "_" + attackType2ndKey, _attackType2nd);
                }
            }
        }

        /// <summary>
        /// The dmgBonusTo values are strings, not numbers. Nothing here parses them, so whatever
        /// text is assigned is stored and returned by the getter unchanged.
        /// </summary>
        private string _dmgBonusToCategory01;
        public string dmgBonusToCategory01 
        {
            get 
            {
                return _dmgBonusToCategory01;
            }
            set 
            {
                if (_dmgBonusToCategory01 != value) 
                {
                    _dmgBonusToCategory01 = value;
                    GDEDataManager.SetString (_key + "_" + dmgBonusToCategory01Key, _dmgBonusToCategory01);
                }
            }
        }

        /// <summary>
        /// The same string pattern is used with the Category02 key. It is reset apart from
        /// dmgMultiplierToCat02.
        /// </summary>
        private string _dmgBonusToCategory02;
        public string dmgBonusToCategory02 
        {
            get 
            {
                return _dmgBonusToCategory02;
            }
            set 
            {
                if (_dmgBonusToCategory02 != value) 
                {
                    _dmgBonusToCategory02 = value;
                    GDEDataManager.SetString (_key + "_" + dmgBonusToCategory02Key, _dmgBonusToCategory02);
                }
            }
        }

        /// <summary>
        /// The Category03 bonus string is written only when its contents change.
        /// </summary>
        private string _dmgBonusToCategory03;
        public string dmgBonusToCategory03 
        {
            get 
            {
                return _dmgBonusToCategory03;
            }
            set 
            {
                if (_dmgBonusToCategory03 != value) 
                {
                    _dmgBonusToCategory03 = value;
                    GDEDataManager.SetString (_key + "_" + dmgBonusToCategory03Key, _dmgBonusToCategory03);
                }
            }
        }

        /// <summary>
        /// The building bonus string is stored under _key_dmgBonusToBuilding.
        /// </summary>
        private string _dmgBonusToBuilding;
        public string dmgBonusToBuilding 
        {
            get 
            {
                return _dmgBonusToBuilding;
            }
            set 
            {
                if (_dmgBonusToBuilding != value) 
                {
                    _dmgBonusToBuilding = value;
                    GDEDataManager.SetString (_key + "_" + dmgBonusToBuildingKey, _dmgBonusToBuilding);
                }
            }
        }

        /// <summary>
        /// The unit bonus string is the last change-checked property. The list fields below have no
        /// such check.
        /// </summary>
        private string _dmgBonusToUnit;
        public string dmgBonusToUnit 
        {
            get 
            {
                return _dmgBonusToUnit;
            }
            set 
            {
                if (_dmgBonusToUnit != value) 
                {
                    _dmgBonusToUnit = value;
                    GDEDataManager.SetString (_key + "_" + dmgBonusToUnitKey, _dmgBonusToUnit);
                }
            }
        }

        /// <summary>
        /// List fields are public and run no setter code, so adding, removing or replacing entries
        /// changes only memory. The change reaches the store only when Set_skills is called. A
        /// later load or reset replaces this reference with the list produced by the read.
        /// </summary>
        public List<string> skills;
        /// <summary>
        /// Writes the current list under _key_skills in one call. There is no change check, so two
        /// calls write twice. The field is passed as is, including when it is null.
        /// </summary>
        public void Set_skills()
        {
            GDEDataManager.SetStringList (_key + "_" + skillsKey, skills);
        }

        /// <summary>
        /// usedAgainstCategories1st and usedAgainstCategories2nd each have their own Set_ method,
        /// so saving one does not save the other.
        /// </summary>
        public List<string> usedAgainstCategories1st;
        public void Set_usedAgainstCategories1st()
        {
            GDEDataManager.SetStringList (_key + "_" + usedAgainstCategories1stKey, usedAgainstCategories1st);
        }

        /// <summary>
        /// Saves only the second-attack category list, under _key_usedAgainstCategories2nd.
        /// </summary>
        public List<string> usedAgainstCategories2nd;
        public void Set_usedAgainstCategories2nd()
        {
            GDEDataManager.SetStringList (_key + "_" + usedAgainstCategories2ndKey, usedAgainstCategories2nd);
        }

        /// <summary>
        /// criticalPool, missPool, stunPool and dodgePool are four separate lists saved by four
        /// separate calls. Editing several of them and calling only one Set_ method leaves the rest
        /// unsaved.
        /// </summary>
        public List<string> criticalPool;
        public void Set_criticalPool()
        {
            GDEDataManager.SetStringList (_key + "_" + criticalPoolKey, criticalPool);
        }

        /// <summary>
        /// Call Set_missPool after editing missPool. Otherwise LoadFromSavedData or Reset_missPool
        /// later replaces the edited list.
        /// </summary>
        public List<string> missPool;
        public void Set_missPool()
        {
            GDEDataManager.SetStringList (_key + "_" + missPoolKey, missPool);
        }

        /// <summary>
        /// stunPool is written as a whole list under _key_stunPool. There is no per-entry write.
        /// </summary>
        public List<string> stunPool;
        public void Set_stunPool()
        {
            GDEDataManager.SetStringList (_key + "_" + stunPoolKey, stunPool);
        }

        /// <summary>
        /// dodgePool follows the same pattern as the other pools: edit in memory, then call this
        /// method to store it.
        /// </summary>
        public List<string> dodgePool;
        public void Set_dodgePool()
        {
            GDEDataManager.SetStringList (_key + "_" + dodgePoolKey, dodgePool);
        }

        /// <summary>
        /// categories, attackTargetCategories and prioritizedTargetCategories are independent
        /// lists. Nothing here checks that entries in one also appear in another.
        /// </summary>
        public List<string> categories;
        public void Set_categories()
        {
            GDEDataManager.SetStringList (_key + "_" + categoriesKey, categories);
        }

        /// <summary>
        /// Stores attackTargetCategories only. The prioritized list has its own Set_ method below.
        /// </summary>
        public List<string> attackTargetCategories;
        public void Set_attackTargetCategories()
        {
            GDEDataManager.SetStringList (_key + "_" + attackTargetCategoriesKey, attackTargetCategories);
        }

        /// <summary>
        /// The last list field. Like the others, it is replaced rather than merged when a load or
        /// reset runs.
        /// </summary>
        public List<string> prioritizedTargetCategories;
        public void Set_prioritizedTargetCategories()
        {
            GDEDataManager.SetStringList (_key + "_" + prioritizedTargetCategoriesKey, prioritizedTargetCategories);
        }


        /// <summary>
        /// Leaves the record key unassigned. Until LoadFromDict or LoadFromSavedData sets one,
        /// setter writes, Set_ calls and resets build their store keys from this placeholder rather
        /// than from a real record key.
        /// </summary>
        public GDEDragonsData() 
        {
            _key = string.Empty;
        }

        /// <summary>
        /// Sets the key only. All fields keep their type defaults (false, 0, null) until a load
        /// method runs. For example, assigning 0 to life at this point writes nothing, because
        /// _life already holds 0.
        /// </summary>
        public GDEDragonsData (string key) 
        {
            _key = key;
        }

        /// <summary>
        /// Takes the record key and an optional source dictionary. With a dictionary, each field is
        /// first read from it and then passed through LoadFromSavedData. Without one, only the
        /// saved-data path runs, using whatever the fields already hold. ResetAll also relies on
        /// this method to reload every field at once.
        /// </summary>
        public override void LoadFromDict (string dataKey, Dictionary<string, object> dict) 
        {
            // The key is set first because any store key built afterwards depends on it.
            // LoadFromSavedData assigns it again, so both paths end with the same key.
            _key = dataKey;

            // A null dictionary skips every TryGet call, since those calls would otherwise be made
            // on a null reference.
            if (dict == null)
            {
                LoadFromSavedData (dataKey);
            }
            else
            {
                // Each TryGet receives the backing field as an out argument. C# requires the
                // callee to assign an out parameter before it returns normally, so every call
                // overwrites the field, whether or not the key is in the dictionary. Writing
                // backing fields instead of properties avoids the setters' store writes.
                dict.TryGetBool (strongHateKey, out _strongHate);
                dict.TryGetInt (stageKey, out _stage);
                dict.TryGetInt (weight1stKey, out _weight1st);
                dict.TryGetInt (weight2ndKey, out _weight2nd);
                dict.TryGetFloat (lifeKey, out _life);
                dict.TryGetFloat (lifeRegenKey, out _lifeRegen);
                dict.TryGetFloat (armorKey, out _armor);
                dict.TryGetFloat (visibilityRangeKey, out _visibilityRange);
                dict.TryGetFloat (attackRange1stKey, out _attackRange1st);
                dict.TryGetFloat (attackDamage1stKey, out _attackDamage1st);
                dict.TryGetFloat (attackSpeed1stKey, out _attackSpeed1st);
                dict.TryGetFloat (attackRange2ndKey, out _attackRange2nd);
                dict.TryGetFloat (attackDamage2ndKey, out _attackDamage2nd);
                dict.TryGetFloat (attackSpeed2ndKey, out _attackSpeed2nd);
                dict.TryGetFloat (moveRangeFromBaseKey, out _moveRangeFromBase);
                dict.TryGetFloat (moveSpeedKey, out _moveSpeed);
                dict.TryGetFloat (physicalDmgResistanceKey, out _physicalDmgResistance);
                dict.TryGetFloat (magicDmgResistanceKey, out _magicDmgResistance);
                dict.TryGetFloat (poisonDmgResistanceKey, out _poisonDmgResistance);
                dict.TryGetFloat (fireDmgResistanceKey, out _fireDmgResistance);
                dict.TryGetFloat (frostDmgResistanceKey, out _frostDmgResistance);
                dict.TryGetFloat (dmgMultiplierToCat01Key, out _dmgMultiplierToCat01);
                dict.TryGetFloat (dmgMultiplierToCat02Key, out _dmgMultiplierToCat02);
                dict.TryGetFloat (dmgMultiplierToCat03Key, out _dmgMultiplierToCat03);
                dict.TryGetFloat (dmgMultiplierToBuildingKey, out _dmgMultiplierToBuilding);
                dict.TryGetFloat (dmgMultiplierToUnitKey, out _dmgMultiplierToUnit);
                // String fields are read with TryGetString in the same way. Whatever value the
                // call assigns through out replaces the previous string.
                dict.TryGetString (packageNameKey, out _packageName);
                dict.TryGetString (dragonCategoryKey, out _dragonCategory);
                dict.TryGetString (stageInStringKey, out _stageInString);
                dict.TryGetString (entityNameKey, out _entityName);
                dict.TryGetString (fractionKey, out _fraction);
                dict.TryGetString (damageTypeKey, out _damageType);
                dict.TryGetString (attackType1stKey, out _attackType1st);
                dict.TryGetString (attackType2ndKey, out _attackType2nd);
                dict.TryGetString (dmgBonusToCategory01Key, out _dmgBonusToCategory01);
                dict.TryGetString (dmgBonusToCategory02Key, out _dmgBonusToCategory02);
                dict.TryGetString (dmgBonusToCategory03Key, out _dmgBonusToCategory03);
                dict.TryGetString (dmgBonusToBuildingKey, out _dmgBonusToBuilding);
                dict.TryGetString (dmgBonusToUnitKey, out _dmgBonusToUnit);
                // List fields take whatever reference TryGetStringList assigns through out,
                // replacing the list the field held before. Edits made to the old list object are
                // not carried over.
                dict.TryGetStringList (skillsKey, out skills);
                dict.TryGetStringList (usedAgainstCategories1stKey, out usedAgainstCategories1st);
                dict.TryGetStringList (usedAgainstCategories2ndKey, out usedAgainstCategories2nd);
                dict.TryGetStringList (criticalPoolKey, out criticalPool);
                dict.TryGetStringList (missPoolKey, out missPool);
                dict.TryGetStringList (stunPoolKey, out stunPool);
                dict.TryGetStringList (dodgePoolKey, out dodgePool);
                dict.TryGetStringList (categoriesKey, out categories);
                dict.TryGetStringList (attackTargetCategoriesKey, out attackTargetCategories);
                dict.TryGetStringList (prioritizedTargetCategoriesKey, out prioritizedTargetCategories);
                // Runs after the dictionary reads, so each GDEDataManager Get call is given the
                // dictionary value as its second argument, and that call's result is what the
                // field finally holds. Reversing the order would let the dictionary reads
                // overwrite the results of the saved-data reads.
                LoadFromSavedData (dataKey);
            }
        }

        /// <summary>
        /// Refreshes every field from the store with one Get call per key. Each call receives the
        /// composite key and the field's present value, and its result replaces the field. The
        /// outcome therefore depends on what the fields held before: type defaults after a
        /// constructor, or dictionary values when called from LoadFromDict.
        /// </summary>
        public override void LoadFromSavedData (string dataKey)
        {
            // Reassigning _key lets this method be called on its own, not only from LoadFromDict,
            // and makes every read below use dataKey.
            _key = dataKey;
            // Assigns _strongHate, not strongHate, so reading a value does not immediately write
            // it back through SetBool.
            _strongHate = GDEDataManager.GetBool (_key + "_" + strongHateKey, _strongHate);
            _stage = GDEDataManager.GetInt (_key + "_" + stageKey, _stage);
            _weight1st = GDEDataManager.GetInt (_key + "_" + weight1stKey, _weight1st);
            _weight2nd = GDEDataManager.GetInt (_key + "_" + weight2ndKey, _weight2nd);
            // For a record key of Dragon01, this reads Dragon01_life and passes the current _life
            // as the second argument.
            _life = GDEDataManager.GetFloat (_key + "_" + lifeKey, _life);
            _lifeRegen = GDEDataManager.GetFloat (_key + "_" + lifeRegenKey, _lifeRegen);
            _armor = GDEDataManager.GetFloat (_key + "_" + armorKey, _armor);
            _visibilityRange = GDEDataManager.GetFloat (_key + "_" + visibilityRangeKey, _visibilityRange);
            _attackRange1st = GDEDataManager.GetFloat (_key + "_" + attackRange1stKey, _attackRange1st);
            _attackDamage1st = GDEDataManager.GetFloat (_key + "_" + attackDamage1stKey, _attackDamage1st);
            _attackSpeed1st = GDEDataManager.GetFloat (_key + "_" + attackSpeed1stKey, _attackSpeed1st);
            _attackRange2nd = GDEDataManager.GetFloat (_key + "_" + attackRange2ndKey, _attackRange2nd);
            _attackDamage2nd = GDEDataManager.GetFloat (_key + "_" + attackDamage2ndKey, _attackDamage2nd);
            _attackSpeed2nd = GDEDataManager.GetFloat (_key + "_" + attackSpeed2ndKey, _attackSpeed2nd);
            _moveRangeFromBase = GDEDataManager.GetFloat (_key + "_" + moveRangeFromBaseKey, _moveRangeFromBase);
            _moveSpeed = GDEDataManager.GetFloat (_key + "_" + moveSpeedKey, _moveSpeed);
            _physicalDmgResistance = GDEDataManager.GetFloat (_key + "_" + physicalDmgResistanceKey, _physicalDmgResistance);
            _magicDmgResistance = GDEDataManager.GetFloat (_key + "_" + magicDmgResistanceKey, _magicDmgResistance);
            _poisonDmgResistance = GDEDataManager.GetFloat (_key + "_" + poisonDmgResistanceKey, _poisonDmgResistance);
            _fireDmgResistance = GDEDataManager.GetFloat (_key + "_" + fireDmgResistanceKey, _fireDmgResistance);
            _frostDmgResistance = GDEDataManager.GetFloat (_key + "_" + frostDmgResistanceKey, _frostDmgResistance);
            _dmgMultiplierToCat01 = GDEDataManager.GetFloat (_key + "_" + dmgMultiplierToCat01Key, _dmgMultiplierToCat01);
            _dmgMultiplierToCat02 = GDEDataManager.GetFloat (_key + "_" + dmgMultiplierToCat02Key, _dmgMultiplierToCat02);
            _dmgMultiplierToCat03 = GDEDataManager.GetFloat (_key + "_" + dmgMultiplierToCat03Key, _dmgMultiplierToCat03);
            _dmgMultiplierToBuilding = GDEDataManager.GetFloat (_key + "_" + dmgMultiplierToBuildingKey, _dmgMultiplierToBuilding);
            _dmgMultiplierToUnit = GDEDataManager.GetFloat (_key + "_" + dmgMultiplierToUnitKey, _dmgMultiplierToUnit);
            // String reads pass the current string, which may be null, as the second argument, and
            // store the returned string in the backing field.
            _packageName = GDEDataManager.GetString (_key + "_" + packageNameKey, _packageName);
            _dragonCategory = GDEDataManager.GetString (_key + "_" + dragonCategoryKey, _dragonCategory);
            _stageInString = GDEDataManager.GetString (_key + "_" + stageInStringKey, _stageInString);
            _entityName = GDEDataManager.GetString (_key + "_" + entityNameKey, _entityName);
            _fraction = GDEDataManager.GetString (_key + "_" + fractionKey, _fraction);
            _damageType = GDEDataManager.GetString (_key + "_" + damageTypeKey, _damageType);
            _attackType1st = GDEDataManager.GetString (_key + "_" + attackType1stKey, _attackType1st);
            _attackType2nd = GDEDataManager.GetString (_key + "_" + attackType2ndKey, _attackType2nd);
            _dmgBonusToCategory01 = GDEDataManager.GetString (_key + "_" + dmgBonusToCategory01Key, _dmgBonusToCategory01);
            _dmgBonusToCategory02 = GDEDataManager.GetString (_key + "_" + dmgBonusToCategory02Key, _dmgBonusToCategory02);
            _dmgBonusToCategory03 = GDEDataManager.GetString (_key + "_" + dmgBonusToCategory03Key, _dmgBonusToCategory03);
            _dmgBonusToBuilding = GDEDataManager.GetString (_key + "_" + dmgBonusToBuildingKey, _dmgBonusToBuilding);
            _dmgBonusToUnit = GDEDataManager.GetString (_key + "_" + dmgBonusToUnitKey, _dmgBonusToUnit);
            // List reads follow the same pattern: the current list reference goes in as the second
            // argument, and the returned list replaces the field.
            skills = GDEDataManager.GetStringList (_key + "_" + skillsKey, skills);
            usedAgainstCategories1st = GDEDataManager.GetStringList (_key + "_" + usedAgainstCategories1stKey, usedAgainstCategories1st);
            usedAgainstCategories2nd = GDEDataManager.GetStringList (_key + "_" + usedAgainstCategories2ndKey, usedAgainstCategories2nd);
            criticalPool = GDEDataManager.GetStringList (_key + "_" + criticalPoolKey, criticalPool);
            missPool = GDEDataManager.GetStringList (_key + "_" + missPoolKey, missPool);
            stunPool = GDEDataManager.GetStringList (_key + "_" + stunPoolKey, stunPool);
            dodgePool = GDEDataManager.GetStringList (_key + "_" + dodgePoolKey, dodgePool);
            categories = GDEDataManager.GetStringList (_key + "_" + categoriesKey, categories);
            attackTargetCategories = GDEDataManager.GetStringList (_key + "_" + attackTargetCategoriesKey, attackTargetCategories);
            prioritizedTargetCategories = GDEDataManager.GetStringList (_key + "_" + prioritizedTargetCategoriesKey, prioritizedTargetCategories);
        }

        /// <summary>
        /// Restores a single value. The store entry for strongHate is reset, then the record's
        /// dictionary is fetched and the field refreshed from it. Only this field changes; the
        /// others keep their in-memory values.
        /// </summary>
        public void Reset_strongHate ()
        {
            GDEDataManager.ResetToDefault (_key, strongHateKey);
            Dictionary<string, object> dict;
            // Get fills dict through an out parameter. The field is then refreshed from that
            // dictionary rather than through the GetBool path that LoadFromSavedData uses.
            GDEDataManager.Get (_key, out dict);
            // Writing _strongHate directly, not through the property, keeps the refresh from
            // calling SetBool and storing the value again.
            dict.TryGetBool (strongHateKey, out _strongHate);
        }

        /// <summary>
        /// The same three steps apply to the int stage: reset the store entry, fetch the record
        /// dictionary, then read stage into its backing field.
        /// </summary>
        public void Reset_stage () 
        {
            GDEDataManager.ResetToDefault (_key, stageKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetInt (stageKey, out _stage);
        }

        /// <summary>
        /// Resets weight1st only. weight2nd keeps its current value.
        /// </summary>
        public void Reset_weight1st () 
        {
            GDEDataManager.ResetToDefault (_key, weight1stKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetInt (weight1stKey, out _weight1st);
        }

        /// <summary>
        /// This is the weight2nd counterpart of Reset_weight1st, using weight2ndKey for both the
        /// reset and the read.
        /// </summary>
        public void Reset_weight2nd () 
        {
            GDEDataManager.ResetToDefault (_key, weight2ndKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetInt (weight2ndKey, out _weight2nd);
        }

        /// <summary>
        /// Float reset for life. As in the other Reset_ methods, the setter is bypassed, so neither
        /// the change check nor SetFloat runs.
        /// </summary>
        public void Reset_life () 
        {
            GDEDataManager.ResetToDefault (_key, lifeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (lifeKey, out _life);
        }

        /// <summary>
        /// Resetting lifeRegen does not touch life. Each has its own key and its own reset.
        /// </summary>
        public void Reset_lifeRegen () 
        {
            GDEDataManager.ResetToDefault (_key, lifeRegenKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (lifeRegenKey, out _lifeRegen);
        }

        /// <summary>
        /// armor is reset in the store, then read back from the record dictionary with TryGetFloat.
        /// </summary>
        public void Reset_armor () 
        {
            GDEDataManager.ResetToDefault (_key, armorKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (armorKey, out _armor);
        }

        /// <summary>
        /// The same key, visibilityRangeKey, is used for the reset and for the read, so the two
        /// stay in step.
        /// </summary>
        public void Reset_visibilityRange () 
        {
            GDEDataManager.ResetToDefault (_key, visibilityRangeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (visibilityRangeKey, out _visibilityRange);
        }

        /// <summary>
        /// Resets only the first attack range. The damage and speed of the same attack set need
        /// their own calls.
        /// </summary>
        public void Reset_attackRange1st () 
        {
            GDEDataManager.ResetToDefault (_key, attackRange1stKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (attackRange1stKey, out _attackRange1st);
        }

        /// <summary>
        /// Resets attackDamage1st through its key. The other fields are left as they are.
        /// </summary>
        public void Reset_attackDamage1st () 
        {
            GDEDataManager.ResetToDefault (_key, attackDamage1stKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (attackDamage1stKey, out _attackDamage1st);
        }

        /// <summary>
        /// attackSpeed1st is refreshed from the record dictionary into _attackSpeed1st.
        /// </summary>
        public void Reset_attackSpeed1st () 
        {
            GDEDataManager.ResetToDefault (_key, attackSpeed1stKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (attackSpeed1stKey, out _attackSpeed1st);
        }

        /// <summary>
        /// The second attack set has a matching Reset_ method for each of its three values. This
        /// one handles the range.
        /// </summary>
        public void Reset_attackRange2nd () 
        {
            GDEDataManager.ResetToDefault (_key, attackRange2ndKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (attackRange2ndKey, out _attackRange2nd);
        }

        /// <summary>
        /// Resets attackDamage2nd independently of attackDamage1st.
        /// </summary>
        public void Reset_attackDamage2nd () 
        {
            GDEDataManager.ResetToDefault (_key, attackDamage2ndKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (attackDamage2ndKey, out _attackDamage2nd);
        }

        /// <summary>
        /// attackSpeed2nd is read back with TryGetFloat after its store entry is reset.
        /// </summary>
        public void Reset_attackSpeed2nd () 
        {
            GDEDataManager.ResetToDefault (_key, attackSpeed2ndKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (attackSpeed2ndKey, out _attackSpeed2nd);
        }

        /// <summary>
        /// Resets moveRangeFromBase. moveSpeed has its own method below.
        /// </summary>
        public void Reset_moveRangeFromBase () 
        {
            GDEDataManager.ResetToDefault (_key, moveRangeFromBaseKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (moveRangeFromBaseKey, out _moveRangeFromBase);
        }

        /// <summary>
        /// moveSpeed is refreshed into the backing field, so no write to the store follows.
        /// </summary>
        public void Reset_moveSpeed () 
        {
            GDEDataManager.ResetToDefault (_key, moveSpeedKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (moveSpeedKey, out _moveSpeed);
        }

        /// <summary>
        /// Each resistance has its own reset. To restore all five at once, call ResetAll, which
        /// also resets everything else.
        /// </summary>
        public void Reset_physicalDmgResistance () 
        {
            GDEDataManager.ResetToDefault (_key, physicalDmgResistanceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (physicalDmgResistanceKey, out _physicalDmgResistance);
        }

        /// <summary>
        /// magicDmgResistance is reset and reread using magicDmgResistanceKey for both steps.
        /// </summary>
        public void Reset_magicDmgResistance () 
        {
            GDEDataManager.ResetToDefault (_key, magicDmgResistanceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (magicDmgResistanceKey, out _magicDmgResistance);
        }

        /// <summary>
        /// Resets poisonDmgResistance only.
        /// </summary>
        public void Reset_poisonDmgResistance () 
        {
            GDEDataManager.ResetToDefault (_key, poisonDmgResistanceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (poisonDmgResistanceKey, out _poisonDmgResistance);
        }

        /// <summary>
        /// fireDmgResistance is read back from the fetched dictionary into its backing field.
        /// </summary>
        public void Reset_fireDmgResistance () 
        {
            GDEDataManager.ResetToDefault (_key, fireDmgResistanceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (fireDmgResistanceKey, out _fireDmgResistance);
        }

        /// <summary>
        /// The last resistance reset follows the same three steps as the other four.
        /// </summary>
        public void Reset_frostDmgResistance () 
        {
            GDEDataManager.ResetToDefault (_key, frostDmgResistanceKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (frostDmgResistanceKey, out _frostDmgResistance);
        }

        /// <summary>
        /// The multiplier resets do not touch the matching dmgBonusTo strings. For example,
        /// Reset_dmgMultiplierToCat01 leaves dmgBonusToCategory01 as it is.
        /// </summary>
        public void Reset_dmgMultiplierToCat01 () 
        {
            GDEDataManager.ResetToDefault (_key, dmgMultiplierToCat01Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (dmgMultiplierToCat01Key, out _dmgMultiplierToCat01);
        }

        /// <summary>
        /// Resets the Category02 multiplier through dmgMultiplierToCat02Key.
        /// </summary>
        public void Reset_dmgMultiplierToCat02 () 
        {
            GDEDataManager.ResetToDefault (_key, dmgMultiplierToCat02Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (dmgMultiplierToCat02Key, out _dmgMultiplierToCat02);
        }

        /// <summary>
        /// Resets the Category03 multiplier and rereads it with TryGetFloat.
        /// </summary>
        public void Reset_dmgMultiplierToCat03 () 
        {
            GDEDataManager.ResetToDefault (_key, dmgMultiplierToCat03Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (dmgMultiplierToCat03Key, out _dmgMultiplierToCat03);
        }

        /// <summary>
        /// Resets the building multiplier only.
        /// </summary>
        public void Reset_dmgMultiplierToBuilding () 
        {
            GDEDataManager.ResetToDefault (_key, dmgMultiplierToBuildingKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (dmgMultiplierToBuildingKey, out _dmgMultiplierToBuilding);
        }

        /// <summary>
        /// Resets the unit multiplier, the last float field.
        /// </summary>
        public void Reset_dmgMultiplierToUnit () 
        {
            GDEDataManager.ResetToDefault (_key, dmgMultiplierToUnitKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetFloat (dmgMultiplierToUnitKey, out _dmgMultiplierToUnit);
        }

        /// <summary>
        /// String resets follow the same pattern. TryGetString assigns _packageName through out, so
        /// the field takes whatever value the call produces.
        /// </summary>
        public void Reset_packageName () 
        {
            GDEDataManager.ResetToDefault (_key, packageNameKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (packageNameKey, out _packageName);
        }

        /// <summary>
        /// dragonCategory is reset apart from the categories list. Reset_categories handles that
        /// list.
        /// </summary>
        public void Reset_dragonCategory () 
        {
            GDEDataManager.ResetToDefault (_key, dragonCategoryKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (dragonCategoryKey, out _dragonCategory);
        }

        /// <summary>
        /// Resetting stageInString does not reset stage, and Reset_stage does not touch
        /// stageInString. Reset both if they must match.
        /// </summary>
        public void Reset_stageInString () 
        {
            GDEDataManager.ResetToDefault (_key, stageInStringKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (stageInStringKey, out _stageInString);
        }

        /// <summary>
        /// entityName is refreshed from the record dictionary. The record key _key itself is not
        /// changed.
        /// </summary>
        public void Reset_entityName () 
        {
            GDEDataManager.ResetToDefault (_key, entityNameKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (entityNameKey, out _entityName);
        }

        /// <summary>
        /// Resets fraction through fractionKey.
        /// </summary>
        public void Reset_fraction () 
        {
            GDEDataManager.ResetToDefault (_key, fractionKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (fractionKey, out _fraction);
        }

        /// <summary>
        /// damageType is reread with TryGetString after its store entry is reset.
        /// </summary>
        public void Reset_damageType () 
        {
            GDEDataManager.ResetToDefault (_key, damageTypeKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (damageTypeKey, out _damageType);
        }

        /// <summary>
        /// Resets the first attack type string only.
        /// </summary>
        public void Reset_attackType1st () 
        {
            GDEDataManager.ResetToDefault (_key, attackType1stKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (attackType1stKey, out _attackType1st);
        }

        /// <summary>
        /// Resets the second attack type string only.
        /// </summary>
        public void Reset_attackType2nd () 
        {
            GDEDataManager.ResetToDefault (_key, attackType2ndKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (attackType2ndKey, out _attackType2nd);
        }

        /// <summary>
        /// The bonus strings reset one at a time. Each reads back only its own key.
        /// </summary>
        public void Reset_dmgBonusToCategory01 () 
        {
            GDEDataManager.ResetToDefault (_key, dmgBonusToCategory01Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (dmgBonusToCategory01Key, out _dmgBonusToCategory01);
        }

        /// <summary>
        /// Resets the Category02 bonus string.
        /// </summary>
        public void Reset_dmgBonusToCategory02 () 
        {
            GDEDataManager.ResetToDefault (_key, dmgBonusToCategory02Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (dmgBonusToCategory02Key, out _dmgBonusToCategory02);
        }

        /// <summary>
        /// Resets the Category03 bonus string.
        /// </summary>
        public void Reset_dmgBonusToCategory03 () 
        {
            GDEDataManager.ResetToDefault (_key, dmgBonusToCategory03Key);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (dmgBonusToCategory03Key, out _dmgBonusToCategory03);
        }

        /// <summary>
        /// Resets the building bonus string.
        /// </summary>
        public void Reset_dmgBonusToBuilding () 
        {
            GDEDataManager.ResetToDefault (_key, dmgBonusToBuildingKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (dmgBonusToBuildingKey, out _dmgBonusToBuilding);
        }

        /// <summary>
        /// Resets the unit bonus string, the last string field.
        /// </summary>
        public void Reset_dmgBonusToUnit () 
        {
            GDEDataManager.ResetToDefault (_key, dmgBonusToUnitKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetString (dmgBonusToUnitKey, out _dmgBonusToUnit);
        }

        /// <summary>
        /// Resetting skills replaces the field with the list taken from the record dictionary, so
        /// any unsaved edits on this object are dropped. A caller still holding the old list
        /// reference keeps the old contents.
        /// </summary>
        public void Reset_skills ()
        {
            GDEDataManager.ResetToDefault (_key, skillsKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetStringList (skillsKey, out skills);
        }

        /// <summary>
        /// Resets the first-attack category list. The second-attack list is unaffected.
        /// </summary>
        public void Reset_usedAgainstCategories1st ()
        {
            GDEDataManager.ResetToDefault (_key, usedAgainstCategories1stKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetStringList (usedAgainstCategories1stKey, out usedAgainstCategories1st);
        }

        /// <summary>
        /// Resets the second-attack category list independently of the first.
        /// </summary>
        public void Reset_usedAgainstCategories2nd ()
        {
            GDEDataManager.ResetToDefault (_key, usedAgainstCategories2ndKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetStringList (usedAgainstCategories2ndKey, out usedAgainstCategories2nd);
        }

        /// <summary>
        /// The pool lists reset one at a time. Resetting criticalPool leaves missPool, stunPool and
        /// dodgePool as they are.
        /// </summary>
        public void Reset_criticalPool ()
        {
            GDEDataManager.ResetToDefault (_key, criticalPoolKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetStringList (criticalPoolKey, out criticalPool);
        }

        /// <summary>
        /// missPool is replaced by the list read from the record dictionary.
        /// </summary>
        public void Reset_missPool ()
        {
            GDEDataManager.ResetToDefault (_key, missPoolKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetStringList (missPoolKey, out missPool);
        }

        /// <summary>
        /// stunPool is replaced by the list read from the record dictionary.
        /// </summary>
        public void Reset_stunPool ()
        {
            GDEDataManager.ResetToDefault (_key, stunPoolKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetStringList (stunPoolKey, out stunPool);
        }

        /// <summary>
        /// dodgePool is replaced by the list read from the record dictionary.
        /// </summary>
        public void Reset_dodgePool ()
        {
            GDEDataManager.ResetToDefault (_key, dodgePoolKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetStringList (dodgePoolKey, out dodgePool);
        }

        /// <summary>
        /// Resets the categories list. dragonCategory is a separate string with its own reset.
        /// </summary>
        public void Reset_categories ()
        {
            GDEDataManager.ResetToDefault (_key, categoriesKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetStringList (categoriesKey, out categories);
        }

        /// <summary>
        /// Resets attackTargetCategories only. prioritizedTargetCategories follows.
        /// </summary>
        public void Reset_attackTargetCategories ()
        {
            GDEDataManager.ResetToDefault (_key, attackTargetCategoriesKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetStringList (attackTargetCategoriesKey, out attackTargetCategories);
        }

        /// <summary>
        /// The last single-field reset. Like the others, it never calls a Set_ method.
        /// </summary>
        public void Reset_prioritizedTargetCategories ()
        {
            GDEDataManager.ResetToDefault (_key, prioritizedTargetCategoriesKey);
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            dict.TryGetStringList (prioritizedTargetCategoriesKey, out prioritizedTargetCategories);
        }


        /// <summary>
        /// Resets every store entry of the record and then reloads the whole object. All 49 field
        /// keys are reset, in an order unlike the declaration order, and nothing is read back until
        /// the last reset call.
        /// </summary>
        public void ResetAll () 
        {
            // A new field's key must be added to this list as well. A key left out keeps its
            // stored value through ResetAll, even though the reload below still rereads that
            // field.
            GDEDataManager.ResetToDefault (_key, packageNameKey);
            GDEDataManager.ResetToDefault (_key, stageKey);
            GDEDataManager.ResetToDefault (_key, dragonCategoryKey);
            GDEDataManager.ResetToDefault (_key, stageInStringKey);
            GDEDataManager.ResetToDefault (_key, entityNameKey);
            GDEDataManager.ResetToDefault (_key, fractionKey);
            GDEDataManager.ResetToDefault (_key, lifeKey);
            GDEDataManager.ResetToDefault (_key, lifeRegenKey);
            GDEDataManager.ResetToDefault (_key, armorKey);
            GDEDataManager.ResetToDefault (_key, skillsKey);
            GDEDataManager.ResetToDefault (_key, visibilityRangeKey);
            GDEDataManager.ResetToDefault (_key, damageTypeKey);
            GDEDataManager.ResetToDefault (_key, attackType1stKey);
            GDEDataManager.ResetToDefault (_key, attackRange1stKey);
            GDEDataManager.ResetToDefault (_key, attackDamage1stKey);
            GDEDataManager.ResetToDefault (_key, attackSpeed1stKey);
            GDEDataManager.ResetToDefault (_key, usedAgainstCategories1stKey);
            GDEDataManager.ResetToDefault (_key, weight1stKey);
            GDEDataManager.ResetToDefault (_key, attackType2ndKey);
            GDEDataManager.ResetToDefault (_key, attackRange2ndKey);
            GDEDataManager.ResetToDefault (_key, attackDamage2ndKey);
            GDEDataManager.ResetToDefault (_key, attackSpeed2ndKey);
            GDEDataManager.ResetToDefault (_key, usedAgainstCategories2ndKey);
            GDEDataManager.ResetToDefault (_key, weight2ndKey);
            GDEDataManager.ResetToDefault (_key, moveRangeFromBaseKey);
            GDEDataManager.ResetToDefault (_key, criticalPoolKey);
            GDEDataManager.ResetToDefault (_key, missPoolKey);
            GDEDataManager.ResetToDefault (_key, stunPoolKey);
            GDEDataManager.ResetToDefault (_key, dodgePoolKey);
            GDEDataManager.ResetToDefault (_key, moveSpeedKey);
            GDEDataManager.ResetToDefault (_key, physicalDmgResistanceKey);
            GDEDataManager.ResetToDefault (_key, magicDmgResistanceKey);
            GDEDataManager.ResetToDefault (_key, poisonDmgResistanceKey);
            GDEDataManager.ResetToDefault (_key, fireDmgResistanceKey);
            GDEDataManager.ResetToDefault (_key, frostDmgResistanceKey);
            GDEDataManager.ResetToDefault (_key, categoriesKey);
            GDEDataManager.ResetToDefault (_key, attackTargetCategoriesKey);
            GDEDataManager.ResetToDefault (_key, prioritizedTargetCategoriesKey);
            GDEDataManager.ResetToDefault (_key, strongHateKey);
            GDEDataManager.ResetToDefault (_key, dmgBonusToCategory01Key);
            GDEDataManager.ResetToDefault (_key, dmgMultiplierToCat01Key);
            GDEDataManager.ResetToDefault (_key, dmgBonusToCategory02Key);
            GDEDataManager.ResetToDefault (_key, dmgMultiplierToCat02Key);
            GDEDataManager.ResetToDefault (_key, dmgBonusToCategory03Key);
            GDEDataManager.ResetToDefault (_key, dmgMultiplierToCat03Key);
            GDEDataManager.ResetToDefault (_key, dmgBonusToBuildingKey);
            GDEDataManager.ResetToDefault (_key, dmgMultiplierToBuildingKey);
            GDEDataManager.ResetToDefault (_key, dmgBonusToUnitKey);
            GDEDataManager.ResetToDefault (_key, dmgMultiplierToUnitKey);

            // A single dictionary fetch, made after all the resets, feeds the full reload.
            Dictionary<string, object> dict;
            GDEDataManager.Get (_key, out dict);
            // LoadFromDict rereads every field: from the dictionary and then the saved-data path
            // when dict is non-null, or the saved-data path alone when Get leaves dict null. This
            // is why fields are refreshed all at once here instead of per key as in the Reset_
            // methods.
            LoadFromDict (_key, dict);
        }

    }
}
