/*
 * Holds one game-data record of unit stats and keeps it in sync with GDEDataManager's persistent
 * store. Each value lives in a private backing field and is paired with a static field-name
 * string. The persistent key for a value is the record key, an underscore and that name. Loading
 * fills fields in two passes: LoadFromDict first takes values from a supplied dictionary, then
 * LoadFromSavedData lets any saved values override them. Setters write through only on change, the
 * Set_ methods push whole lists, and the Reset_ methods restore one default (ResetAll restores
 * all) and then re-read the local copy.
 */
namespace GameDataEditor
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Typed view over one keyed record. Every accessor and loader depends on _key, which is empty
	/// after the parameterless constructor and is replaced by LoadFromDict and LoadFromSavedData.
	/// Scalar values (bool, int, float, string) are private and reachable only through properties,
	/// which persist on change. The eight string lists are public fields that callers can edit in
	/// place.
	/// </summary>
	public class GDEUnitsData : IGDEData
	{
		/// <summary>
		/// Each static name string does two jobs: it is the lookup key inside a record's dictionary
		/// in LoadFromDict and the Reset_ methods, and the suffix of the persistent key built from
		/// _key. Renaming one changes both lookups together.
		/// </summary>
		private static string isCardKey = "isCard";
		/// <summary>
		/// Backing fields hold the working copy that getters return. They keep their values until a
		/// setter, a loader or a Reset_ method replaces them, so reads never go back to the store.
		/// </summary>
		private bool _isCard;
		private static string isReceivableKey = "isReceivable";
		private bool _isReceivable;
		private static string canBeMindControlledKey = "canBeMindControlled";
		private bool _canBeMindControlled;
		private static string canBeStunnedKey = "canBeStunned";
		private bool _canBeStunned;
		private static string canBePushedKey = "canBePushed";
		private bool _canBePushed;
		private static string fearlessKey = "fearless";
		private bool _fearless;
		private static string hasGhostFormKey = "hasGhostForm";
		private bool _hasGhostForm;
		private static string magicImmunityKey = "magicImmunity";
		private bool _magicImmunity;
		private static string usesEnemySkinKey = "usesEnemySkin";
		private bool _usesEnemySkin;
		private static string strongHateKey = "strongHate";
		private bool _strongHate;
		/// <summary>
		/// spawnCount and spawnCost are the only int values. They are persisted with SetInt and
		/// read back with GetInt and TryGetInt, so the type must agree at every call site that uses
		/// these keys.
		/// </summary>
		private static string spawnCountKey = "spawnCount";
		private int _spawnCount;
		private static string spawnCostKey = "spawnCost";
		private int _spawnCost;
		/// <summary>
		/// The float group (spawn timing, life, combat, category multipliers, berserk values and
		/// the five resistances) all follow one pattern. Each is compared with != in its setter,
		/// persisted through SetFloat, and read through TryGetFloat and GetFloat.
		/// </summary>
		private static string spawnCooldownKey = "spawnCooldown";
		private float _spawnCooldown;
		private static string spawnDelayKey = "spawnDelay";
		private float _spawnDelay;
		private static string lifeKey = "life";
		private float _life;
		private static string lifeIncrementMulKey = "lifeIncrementMul";
		private float _lifeIncrementMul;
		private static string lifeRegenKey = "lifeRegen";
		private float _lifeRegen;
		private static string armorKey = "armor";
		private float _armor;
		private static string visibilityRangeKey = "visibilityRange";
		private float _visibilityRange;
		private static string rangeKey = "range";
		private float _range;
		private static string damageKey = "damage";
		private float _damage;
		private static string damageIncrementMulKey = "damageIncrementMul";
		private float _damageIncrementMul;
		private static string attackSpeedKey = "attackSpeed";
		private float _attackSpeed;
		private static string moveSpeedKey = "moveSpeed";
		private float _moveSpeed;
		private static string dmgMultiplierToCat01Key = "dmgMultiplierToCat01";
		private float _dmgMultiplierToCat01;
		private static string dmgMultiplierToCat02Key = "dmgMultiplierToCat02";
		private float _dmgMultiplierToCat02;
		private static string dmgMultiplierToCat03Key = "dmgMultiplierToCat03";
		private float _dmgMultiplierToCat03;
		private static string dmgMultiplierToBuildingKey = "dmgMultiplierToBuilding";
		private float _dmgMultiplierToBuilding;
		private static string dmgMultiplierToUnitKey = "dmgMultiplierToUnit";
		private float _dmgMultiplierToUnit;
		private static string berserkHpThresholdKey = "berserkHpThreshold";
		private float _berserkHpThreshold;
		private static string berserkBonusDamageMultiplierKey = "berserkBonusDamageMultiplier";
		private float _berserkBonusDamageMultiplier;
		private static string physicalDmgResistanceKey = "physicalDmgResistance";
		private float _physicalDmgResistance;
		private static string magicDmgResistanceKey = "magicDmgResistance";
		private float _magicDmgResistance;
		private static string poisonDmgResistanceKey = "poisonDmgResistance";
		private float _poisonDmgResistance;
		private static string fireDmgResistanceKey = "fireDmgResistance";
		private float _fireDmgResistance;
		private static string frostDmgResistanceKey = "frostDmgResistance";
		private float _frostDmgResistance;
		/// <summary>
		/// String values are compared with the string != operator, which compares content rather
		/// than reference. Reassigning an equal string therefore writes nothing, while switching
		/// between null and an empty string does count as a change.
		/// </summary>
		private static string packageNameKey = "packageName";
		private string _packageName;
		private static string entityNameKey = "entityName";
		private string _entityName;
		private static string startRarityKey = "startRarity";
		private string _startRarity;
		private static string fractionKey = "fraction";
		private string _fraction;
		private static string damageTypeKey = "damageType";
		private string _damageType;
		private static string dmgBonusToCategory01Key = "dmgBonusToCategory01";
		private string _dmgBonusToCategory01;
		private static string dmgBonusToCategory02Key = "dmgBonusToCategory02";
		private string _dmgBonusToCategory02;
		private static string dmgBonusToCategory03Key = "dmgBonusToCategory03";
		private string _dmgBonusToCategory03;
		private static string dmgBonusToBuildingKey = "dmgBonusToBuilding";
		private string _dmgBonusToBuilding;
		private static string dmgBonusToUnitKey = "dmgBonusToUnit";
		private string _dmgBonusToUnit;
		private static string otherInfoKey = "otherInfo";
		private string _otherInfo;
		private static string descriptionInfoKey = "descriptionInfo";
		private string _descriptionInfo;
		/// <summary>
		/// List values differ from the others: they are public fields with no setter logic.
		/// Assigning or editing one changes only this object until the matching Set_ method is
		/// called.
		/// </summary>
		private static string skillsKey = "skills";
		public List<string> skills;
		private static string criticalPoolKey = "criticalPool";
		public List<string> criticalPool;
		private static string missPoolKey = "missPool";
		public List<string> missPool;
		private static string stunPoolKey = "stunPool";
		public List<string> stunPool;
		private static string dodgePoolKey = "dodgePool";
		public List<string> dodgePool;
		private static string categoriesKey = "categories";
		public List<string> categories;
		private static string attackTargetCategoriesKey = "attackTargetCategories";
		public List<string> attackTargetCategories;
		private static string prioritizedTargetCategoriesKey = "prioritizedTargetCategories";
		public List<string> prioritizedTargetCategories;

		/// <summary>
		/// With an empty _key, persistent keys built before a load are just an underscore plus the
		/// field name. Callers are expected to load the record, which sets _key, before reading or
		/// writing values.
		/// </summary>
		public GDEUnitsData()
		{
			_key = string.Empty;
		}

		/// <summary>
		/// Stores the record key but loads nothing. All fields stay at their CLR defaults (false,
		/// 0, null) until LoadFromDict or LoadFromSavedData runs.
		/// </summary>
		public GDEUnitsData(string key)
		{
			_key = key;
		}

		/// <summary>
		/// Template for every scalar property in this class. The getter returns the cached field.
		/// The setter updates the field and persists the value under _key + "_" + name, but only
		/// when the value actually changes.
		/// </summary>
		public bool isCard
		{
			set
			{
				// The equality guard skips redundant store writes. Setting isCard to true when it
				// is already true leaves the store untouched, so repeated assignments in a loop
				// cost nothing.
				if (_isCard != value)
				{
					_isCard = value;
					// Example: with _key "Archer", this writes the bool under "Archer_isCard".
					// LoadFromSavedData later reads that same composed key, and the two stay
					// consistent because both sides build it the same way.
					GDEDataManager.SetBool(_key + "_" + isCardKey, _isCard);
				}
			}
			get
			{
				return _isCard;
			}
		}

		public bool isReceivable
		{
			set
			{
				if (_isReceivable != value)
				{
					_isReceivable = value;
					GDEDataManager.SetBool(_key + "_" + isReceivableKey, _isReceivable);
				}
			}
			get
			{
				return _isReceivable;
			}
		}

		public bool canBeMindControlled
		{
			set
			{
				if (_canBeMindControlled != value)
				{
					_canBeMindControlled = value;
					GDEDataManager.SetBool(_key + "_" + canBeMindControlledKey, _canBeMindControlled);
				}
			}
			get
			{
				return _canBeMindControlled;
			}
		}

		public bool canBeStunned
		{
			set
			{
				if (_canBeStunned != value)
				{
					_canBeStunned = value;
					GDEDataManager.SetBool(_key + "_" + canBeStunnedKey, _canBeStunned);
				}
			}
			get
			{
				return _canBeStunned;
			}
		}

		public bool canBePushed
		{
			set
			{
				if (_canBePushed != value)
				{
					_canBePushed = value;
					GDEDataManager.SetBool(_key + "_" + canBePushedKey, _canBePushed);
				}
			}
			get
			{
				return _canBePushed;
			}
		}

		/// <summary>
		/// Same change-then-persist pattern as isCard. The persistent key here ends in "_fearless".
		/// </summary>
		public bool fearless
		{
			set
			{
				if (_fearless != value)
				{
					_fearless = value;
					GDEDataManager.SetBool(_key + "_" + fearlessKey, _fearless);
				}
			}
			get
			{
				return _fearless;
			}
		}

		public bool hasGhostForm
		{
			set
			{
				if (_hasGhostForm != value)
				{
					_hasGhostForm = value;
					GDEDataManager.SetBool(_key + "_" + hasGhostFormKey, _hasGhostForm);
				}
			}
			get
			{
				return _hasGhostForm;
			}
		}

		public bool magicImmunity
		{
			set
			{
				if (_magicImmunity != value)
				{
					_magicImmunity = value;
					GDEDataManager.SetBool(_key + "_" + magicImmunityKey, _magicImmunity);
				}
			}
			get
			{
				return _magicImmunity;
			}
		}

		public bool usesEnemySkin
		{
			set
			{
				if (_usesEnemySkin != value)
				{
					_usesEnemySkin = value;
					GDEDataManager.SetBool(_key + "_" + usesEnemySkinKey, _usesEnemySkin);
				}
			}
			get
			{
				return _usesEnemySkin;
			}
		}

		public bool strongHate
		{
			set
			{
				if (_strongHate != value)
				{
					_strongHate = value;
					GDEDataManager.SetBool(_key + "_" + strongHateKey, _strongHate);
				}
			}
			get
			{
				return _strongHate;
			}
		}

		/// <summary>
		/// Int variant of the pattern. Assigning 3 when the field holds 3 writes nothing, while
		/// assigning 4 stores 4 under the record key plus "_spawnCount".
		/// </summary>
		public int spawnCount
		{
			set
			{
				if (_spawnCount != value)
				{
					_spawnCount = value;
					GDEDataManager.SetInt(_key + "_" + spawnCountKey, _spawnCount);
				}
			}
			get
			{
				return _spawnCount;
			}
		}

		public int spawnCost
		{
			set
			{
				if (_spawnCost != value)
				{
					_spawnCost = value;
					GDEDataManager.SetInt(_key + "_" + spawnCostKey, _spawnCost);
				}
			}
			get
			{
				return _spawnCost;
			}
		}

		/// <summary>
		/// Float setters use exact != comparison, so 1.0f and 1.0000001f count as different and
		/// both get written. Because NaN != NaN is true, assigning NaN passes the guard on every
		/// assignment.
		/// </summary>
		public float spawnCooldown
		{
			set
			{
				if (_spawnCooldown != value)
				{
					_spawnCooldown = value;
					GDEDataManager.SetFloat(_key + "_" + spawnCooldownKey, _spawnCooldown);
				}
			}
			get
			{
				return _spawnCooldown;
			}
		}

		public float spawnDelay
		{
			set
			{
				if (_spawnDelay != value)
				{
					_spawnDelay = value;
					GDEDataManager.SetFloat(_key + "_" + spawnDelayKey, _spawnDelay);
				}
			}
			get
			{
				return _spawnDelay;
			}
		}

		/// <summary>
		/// The field is updated before SetFloat is called, so the getter reflects the new value
		/// even while the store write is in progress.
		/// </summary>
		public float life
		{
			set
			{
				if (_life != value)
				{
					_life = value;
					GDEDataManager.SetFloat(_key + "_" + lifeKey, _life);
				}
			}
			get
			{
				return _life;
			}
		}

		public float lifeIncrementMul
		{
			set
			{
				if (_lifeIncrementMul != value)
				{
					_lifeIncrementMul = value;
					GDEDataManager.SetFloat(_key + "_" + lifeIncrementMulKey, _lifeIncrementMul);
				}
			}
			get
			{
				return _lifeIncrementMul;
			}
		}

		public float lifeRegen
		{
			set
			{
				if (_lifeRegen != value)
				{
					_lifeRegen = value;
					GDEDataManager.SetFloat(_key + "_" + lifeRegenKey, _lifeRegen);
				}
			}
			get
			{
				return _lifeRegen;
			}
		}

		public float armor
		{
			set
			{
				if (_armor != value)
				{
					_armor = value;
					GDEDataManager.SetFloat(_key + "_" + armorKey, _armor);
				}
			}
			get
			{
				return _armor;
			}
		}

		public float visibilityRange
		{
			set
			{
				if (_visibilityRange != value)
				{
					_visibilityRange = value;
					GDEDataManager.SetFloat(_key + "_" + visibilityRangeKey, _visibilityRange);
				}
			}
			get
			{
				return _visibilityRange;
			}
		}

		public float range
		{
			set
			{
				if (_range != value)
				{
					_range = value;
					GDEDataManager.SetFloat(_key + "_" + rangeKey, _range);
				}
			}
			get
			{
				return _range;
			}
		}

		public float damage
		{
			set
			{
				if (_damage != value)
				{
					_damage = value;
					GDEDataManager.SetFloat(_key + "_" + damageKey, _damage);
				}
			}
			get
			{
				return _damage;
			}
		}

		public float damageIncrementMul
		{
			set
			{
				if (_damageIncrementMul != value)
				{
					_damageIncrementMul = value;
					GDEDataManager.SetFloat(_key + "_" + damageIncrementMulKey, _damageIncrementMul);
				}
			}
			get
			{
				return _damageIncrementMul;
			}
		}

		public float attackSpeed
		{
			set
			{
				if (_attackSpeed != value)
				{
					_attackSpeed = value;
					GDEDataManager.SetFloat(_key + "_" + attackSpeedKey, _attackSpeed);
				}
			}
			get
			{
				return _attackSpeed;
			}
		}

		public float moveSpeed
		{
			set
			{
				if (_moveSpeed != value)
				{
					_moveSpeed = value;
					GDEDataManager.SetFloat(_key + "_" + moveSpeedKey, _moveSpeed);
				}
			}
			get
			{
				return _moveSpeed;
			}
		}

		/// <summary>
		/// The three numbered category multipliers, plus the Building and Unit multipliers, mirror
		/// the five dmgBonusTo string properties, one per target kind. Each property is persisted
		/// independently, so changing one does not touch its partner.
		/// </summary>
		public float dmgMultiplierToCat01
		{
			set
			{
				if (_dmgMultiplierToCat01 != value)
				{
					_dmgMultiplierToCat01 = value;
					GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToCat01Key, _dmgMultiplierToCat01);
				}
			}
			get
			{
				return _dmgMultiplierToCat01;
			}
		}

		public float dmgMultiplierToCat02
		{
			set
			{
				if (_dmgMultiplierToCat02 != value)
				{
					_dmgMultiplierToCat02 = value;
					GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToCat02Key, _dmgMultiplierToCat02);
				}
			}
			get
			{
				return _dmgMultiplierToCat02;
			}
		}

		public float dmgMultiplierToCat03
		{
			set
			{
				if (_dmgMultiplierToCat03 != value)
				{
					_dmgMultiplierToCat03 = value;
					GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToCat03Key, _dmgMultiplierToCat03);
				}
			}
			get
			{
				return _dmgMultiplierToCat03;
			}
		}

		public float dmgMultiplierToBuilding
		{
			set
			{
				if (_dmgMultiplierToBuilding != value)
				{
					_dmgMultiplierToBuilding = value;
					GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToBuildingKey, _dmgMultiplierToBuilding);
				}
			}
			get
			{
				return _dmgMultiplierToBuilding;
			}
		}

		public float dmgMultiplierToUnit
		{
			set
			{
				if (_dmgMultiplierToUnit != value)
				{
					_dmgMultiplierToUnit = value;
					GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToUnitKey, _dmgMultiplierToUnit);
				}
			}
			get
			{
				return _dmgMultiplierToUnit;
			}
		}

		public float berserkHpThreshold
		{
			set
			{
				if (_berserkHpThreshold != value)
				{
					_berserkHpThreshold = value;
					GDEDataManager.SetFloat(_key + "_" + berserkHpThresholdKey, _berserkHpThreshold);
				}
			}
			get
			{
				return _berserkHpThreshold;
			}
		}

		/// <summary>
		/// berserkBonusDamageMultiplier and berserkHpThreshold are separate keys. Nothing here
		/// links them, so callers must keep any relationship between the two consistent themselves.
		/// </summary>
		public float berserkBonusDamageMultiplier
		{
			set
			{
				if (_berserkBonusDamageMultiplier != value)
				{
					_berserkBonusDamageMultiplier = value;
					GDEDataManager.SetFloat(_key + "_" + berserkBonusDamageMultiplierKey, _berserkBonusDamageMultiplier);
				}
			}
			get
			{
				return _berserkBonusDamageMultiplier;
			}
		}

		public float physicalDmgResistance
		{
			set
			{
				if (_physicalDmgResistance != value)
				{
					_physicalDmgResistance = value;
					GDEDataManager.SetFloat(_key + "_" + physicalDmgResistanceKey, _physicalDmgResistance);
				}
			}
			get
			{
				return _physicalDmgResistance;
			}
		}

		public float magicDmgResistance
		{
			set
			{
				if (_magicDmgResistance != value)
				{
					_magicDmgResistance = value;
					GDEDataManager.SetFloat(_key + "_" + magicDmgResistanceKey, _magicDmgResistance);
				}
			}
			get
			{
				return _magicDmgResistance;
			}
		}

		public float poisonDmgResistance
		{
			set
			{
				if (_poisonDmgResistance != value)
				{
					_poisonDmgResistance = value;
					GDEDataManager.SetFloat(_key + "_" + poisonDmgResistanceKey, _poisonDmgResistance);
				}
			}
			get
			{
				return _poisonDmgResistance;
			}
		}

		public float fireDmgResistance
		{
			set
			{
				if (_fireDmgResistance != value)
				{
					_fireDmgResistance = value;
					GDEDataManager.SetFloat(_key + "_" + fireDmgResistanceKey, _fireDmgResistance);
				}
			}
			get
			{
				return _fireDmgResistance;
			}
		}

		public float frostDmgResistance
		{
			set
			{
				if (_frostDmgResistance != value)
				{
					_frostDmgResistance = value;
					GDEDataManager.SetFloat(_key + "_" + frostDmgResistanceKey, _frostDmgResistance);
				}
			}
			get
			{
				return _frostDmgResistance;
			}
		}

		/// <summary>
		/// String template: assigning null when the field already holds null is skipped by the
		/// guard. Assigning a different string calls SetString, even if the new value is null.
		/// </summary>
		public string packageName
		{
			set
			{
				if (_packageName != value)
				{
					_packageName = value;
					GDEDataManager.SetString(_key + "_" + packageNameKey, _packageName);
				}
			}
			get
			{
				return _packageName;
			}
		}

		public string entityName
		{
			set
			{
				if (_entityName != value)
				{
					_entityName = value;
					GDEDataManager.SetString(_key + "_" + entityNameKey, _entityName);
				}
			}
			get
			{
				return _entityName;
			}
		}

		public string startRarity
		{
			set
			{
				if (_startRarity != value)
				{
					_startRarity = value;
					GDEDataManager.SetString(_key + "_" + startRarityKey, _startRarity);
				}
			}
			get
			{
				return _startRarity;
			}
		}

		public string fraction
		{
			set
			{
				if (_fraction != value)
				{
					_fraction = value;
					GDEDataManager.SetString(_key + "_" + fractionKey, _fraction);
				}
			}
			get
			{
				return _fraction;
			}
		}

		/// <summary>
		/// damageType is stored as free text. This class does not validate it against any set of
		/// allowed values.
		/// </summary>
		public string damageType
		{
			set
			{
				if (_damageType != value)
				{
					_damageType = value;
					GDEDataManager.SetString(_key + "_" + damageTypeKey, _damageType);
				}
			}
			get
			{
				return _damageType;
			}
		}

		public string dmgBonusToCategory01
		{
			set
			{
				if (_dmgBonusToCategory01 != value)
				{
					_dmgBonusToCategory01 = value;
					GDEDataManager.SetString(_key + "_" + dmgBonusToCategory01Key, _dmgBonusToCategory01);
				}
			}
			get
			{
				return _dmgBonusToCategory01;
			}
		}

		public string dmgBonusToCategory02
		{
			set
			{
				if (_dmgBonusToCategory02 != value)
				{
					_dmgBonusToCategory02 = value;
					GDEDataManager.SetString(_key + "_" + dmgBonusToCategory02Key, _dmgBonusToCategory02);
				}
			}
			get
			{
				return _dmgBonusToCategory02;
			}
		}

		public string dmgBonusToCategory03
		{
			set
			{
				if (_dmgBonusToCategory03 != value)
				{
					_dmgBonusToCategory03 = value;
					GDEDataManager.SetString(_key + "_" + dmgBonusToCategory03Key, _dmgBonusToCategory03);
				}
			}
			get
			{
				return _dmgBonusToCategory03;
			}
		}

		public string dmgBonusToBuilding
		{
			set
			{
				if (_dmgBonusToBuilding != value)
				{
					_dmgBonusToBuilding = value;
					GDEDataManager.SetString(_key + "_" + dmgBonusToBuildingKey, _dmgBonusToBuilding);
				}
			}
			get
			{
				return _dmgBonusToBuilding;
			}
		}

		public string dmgBonusToUnit
		{
			set
			{
				if (_dmgBonusToUnit != value)
				{
					_dmgBonusToUnit = value;
					GDEDataManager.SetString(_key + "_" + dmgBonusToUnitKey, _dmgBonusToUnit);
				}
			}
			get
			{
				return _dmgBonusToUnit;
			}
		}

		public string otherInfo
		{
			set
			{
				if (_otherInfo != value)
				{
					_otherInfo = value;
					GDEDataManager.SetString(_key + "_" + otherInfoKey, _otherInfo);
				}
			}
			get
			{
				return _otherInfo;
			}
		}

		/// <summary>
		/// Last scalar property. All string properties share the same guard and write-through
		/// behaviour as the packageName example above.
		/// </summary>
		public string descriptionInfo
		{
			set
			{
				if (_descriptionInfo != value)
				{
					_descriptionInfo = value;
					GDEDataManager.SetString(_key + "_" + descriptionInfoKey, _descriptionInfo);
				}
			}
			get
			{
				return _descriptionInfo;
			}
		}

		/// <summary>
		/// Pushes the current skills list to the store under _key + "_skills". It is the only path
		/// in this class that persists list contents. Adding to skills without calling it leaves
		/// the stored list unchanged, and a later LoadFromSavedData call can overwrite the
		/// in-memory edit.
		/// </summary>
		public void Set_skills()
		{
			GDEDataManager.SetStringList(_key + "_" + skillsKey, skills);
		}

		/// <summary>
		/// Same as Set_skills, for criticalPool. It writes whatever list object the field
		/// references at the time of the call, including null.
		/// </summary>
		public void Set_criticalPool()
		{
			GDEDataManager.SetStringList(_key + "_" + criticalPoolKey, criticalPool);
		}

		public void Set_missPool()
		{
			GDEDataManager.SetStringList(_key + "_" + missPoolKey, missPool);
		}

		public void Set_stunPool()
		{
			GDEDataManager.SetStringList(_key + "_" + stunPoolKey, stunPool);
		}

		public void Set_dodgePool()
		{
			GDEDataManager.SetStringList(_key + "_" + dodgePoolKey, dodgePool);
		}

		public void Set_categories()
		{
			GDEDataManager.SetStringList(_key + "_" + categoriesKey, categories);
		}

		public void Set_attackTargetCategories()
		{
			GDEDataManager.SetStringList(_key + "_" + attackTargetCategoriesKey, attackTargetCategories);
		}

		/// <summary>
		/// Last list writer. Each list has its own Set_ method, so saving several lists means
		/// calling each method in turn.
		/// </summary>
		public void Set_prioritizedTargetCategories()
		{
			GDEDataManager.SetStringList(_key + "_" + prioritizedTargetCategoriesKey, prioritizedTargetCategories);
		}

		/// <summary>
		/// Two-stage load. Values present in dict become the baseline. LoadFromSavedData then
		/// replaces any value for which the store holds a saved entry under the composed key.
		/// Example: dict has life = 100 and "Archer_life" is saved as 80, so _life ends as 80. If
		/// nothing is saved under that key, _life keeps 100.
		/// </summary>
		public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			// _key must be set before either branch, because LoadFromSavedData and any later
			// setter build their persistent keys from it.
			_key = dataKey;
			// Without a dictionary, the only source is saved data. The fallback values are then
			// whatever the fields already hold, which on a fresh instance are the CLR defaults.
			if (dict == null)
			{
				LoadFromSavedData(dataKey);
				return;
			}
			else
			{
				// Reads go straight into the backing fields through out parameters, bypassing the
				// setters. Loading therefore triggers no SetBool, SetInt, SetFloat or SetString
				// writes.
				dict.TryGetBool(isCardKey, out _isCard);
				dict.TryGetBool(isReceivableKey, out _isReceivable);
				dict.TryGetBool(canBeMindControlledKey, out _canBeMindControlled);
				dict.TryGetBool(canBeStunnedKey, out _canBeStunned);
				dict.TryGetBool(canBePushedKey, out _canBePushed);
				dict.TryGetBool(fearlessKey, out _fearless);
				dict.TryGetBool(hasGhostFormKey, out _hasGhostForm);
				dict.TryGetBool(magicImmunityKey, out _magicImmunity);
				dict.TryGetBool(usesEnemySkinKey, out _usesEnemySkin);
				dict.TryGetBool(strongHateKey, out _strongHate);
				// The int values use TryGetInt. A dictionary value stored under spawnCountKey must
				// be readable by that helper for the field to pick it up.
				dict.TryGetInt(spawnCountKey, out _spawnCount);
				dict.TryGetInt(spawnCostKey, out _spawnCost);
				// The float block fills all twenty-four float fields from the dictionary in
				// declaration order. The order has no effect on the result because each read
				// targets its own field.
				dict.TryGetFloat(spawnCooldownKey, out _spawnCooldown);
				dict.TryGetFloat(spawnDelayKey, out _spawnDelay);
				dict.TryGetFloat(lifeKey, out _life);
				dict.TryGetFloat(lifeIncrementMulKey, out _lifeIncrementMul);
				dict.TryGetFloat(lifeRegenKey, out _lifeRegen);
				dict.TryGetFloat(armorKey, out _armor);
				dict.TryGetFloat(visibilityRangeKey, out _visibilityRange);
				dict.TryGetFloat(rangeKey, out _range);
				dict.TryGetFloat(damageKey, out _damage);
				dict.TryGetFloat(damageIncrementMulKey, out _damageIncrementMul);
				dict.TryGetFloat(attackSpeedKey, out _attackSpeed);
				dict.TryGetFloat(moveSpeedKey, out _moveSpeed);
				dict.TryGetFloat(dmgMultiplierToCat01Key, out _dmgMultiplierToCat01);
				dict.TryGetFloat(dmgMultiplierToCat02Key, out _dmgMultiplierToCat02);
				dict.TryGetFloat(dmgMultiplierToCat03Key, out _dmgMultiplierToCat03);
				dict.TryGetFloat(dmgMultiplierToBuildingKey, out _dmgMultiplierToBuilding);
				dict.TryGetFloat(dmgMultiplierToUnitKey, out _dmgMultiplierToUnit);
				dict.TryGetFloat(berserkHpThresholdKey, out _berserkHpThreshold);
				dict.TryGetFloat(berserkBonusDamageMultiplierKey, out _berserkBonusDamageMultiplier);
				dict.TryGetFloat(physicalDmgResistanceKey, out _physicalDmgResistance);
				dict.TryGetFloat(magicDmgResistanceKey, out _magicDmgResistance);
				dict.TryGetFloat(poisonDmgResistanceKey, out _poisonDmgResistance);
				dict.TryGetFloat(fireDmgResistanceKey, out _fireDmgResistance);
				dict.TryGetFloat(frostDmgResistanceKey, out _frostDmgResistance);
				// String values are read with TryGetString into the same fields the string
				// properties guard.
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
				// List fields are replaced with the lists obtained from the dictionary. A caller
				// still holding the previous list object keeps the old object, not the newly
				// loaded one.
				dict.TryGetStringList(skillsKey, out skills);
				dict.TryGetStringList(criticalPoolKey, out criticalPool);
				dict.TryGetStringList(missPoolKey, out missPool);
				dict.TryGetStringList(stunPoolKey, out stunPool);
				dict.TryGetStringList(dodgePoolKey, out dodgePool);
				dict.TryGetStringList(categoriesKey, out categories);
				dict.TryGetStringList(attackTargetCategoriesKey, out attackTargetCategories);
				dict.TryGetStringList(prioritizedTargetCategoriesKey, out prioritizedTargetCategories);
				// This call must follow the dictionary reads. GetBool, GetFloat and the other
				// getters take the current field as their fallback, so calling it first would use
				// stale or default fallbacks and the dictionary values would then overwrite saved
				// ones.
				LoadFromSavedData(dataKey);
			}
		}

		/// <summary>
		/// Refreshes every field from the store under the given key. Each read passes the field's
		/// current value as the fallback, so a value with no saved entry is left as it was. Calling
		/// it twice in a row therefore changes nothing unless the store changed between the calls.
		/// </summary>
		public override void LoadFromSavedData(string dataKey)
		{
			// Resetting _key here lets this method rebind the object to another record. The
			// fallbacks are still this object's current values, so fields with no saved entry
			// under the new key keep the previous record's data.
			_key = dataKey;
			// Assignment directly to the field avoids the setter. This matters: going through the
			// setter would write the value just read straight back to the store.
			_isCard = GDEDataManager.GetBool(_key + "_" + isCardKey, _isCard);
			_isReceivable = GDEDataManager.GetBool(_key + "_" + isReceivableKey, _isReceivable);
			_canBeMindControlled = GDEDataManager.GetBool(_key + "_" + canBeMindControlledKey, _canBeMindControlled);
			_canBeStunned = GDEDataManager.GetBool(_key + "_" + canBeStunnedKey, _canBeStunned);
			_canBePushed = GDEDataManager.GetBool(_key + "_" + canBePushedKey, _canBePushed);
			_fearless = GDEDataManager.GetBool(_key + "_" + fearlessKey, _fearless);
			_hasGhostForm = GDEDataManager.GetBool(_key + "_" + hasGhostFormKey, _hasGhostForm);
			_magicImmunity = GDEDataManager.GetBool(_key + "_" + magicImmunityKey, _magicImmunity);
			_usesEnemySkin = GDEDataManager.GetBool(_key + "_" + usesEnemySkinKey, _usesEnemySkin);
			_strongHate = GDEDataManager.GetBool(_key + "_" + strongHateKey, _strongHate);
			// Int fallback example: _spawnCount is 2 from the dictionary and "Archer_spawnCount"
			// holds 5, so the result is 5. If that key was never saved, the result stays 2.
			_spawnCount = GDEDataManager.GetInt(_key + "_" + spawnCountKey, _spawnCount);
			_spawnCost = GDEDataManager.GetInt(_key + "_" + spawnCostKey, _spawnCost);
			// The float reads follow the same fallback rule, one composed key per field, matching
			// the keys the float setters write.
			_spawnCooldown = GDEDataManager.GetFloat(_key + "_" + spawnCooldownKey, _spawnCooldown);
			_spawnDelay = GDEDataManager.GetFloat(_key + "_" + spawnDelayKey, _spawnDelay);
			_life = GDEDataManager.GetFloat(_key + "_" + lifeKey, _life);
			_lifeIncrementMul = GDEDataManager.GetFloat(_key + "_" + lifeIncrementMulKey, _lifeIncrementMul);
			_lifeRegen = GDEDataManager.GetFloat(_key + "_" + lifeRegenKey, _lifeRegen);
			_armor = GDEDataManager.GetFloat(_key + "_" + armorKey, _armor);
			_visibilityRange = GDEDataManager.GetFloat(_key + "_" + visibilityRangeKey, _visibilityRange);
			_range = GDEDataManager.GetFloat(_key + "_" + rangeKey, _range);
			_damage = GDEDataManager.GetFloat(_key + "_" + damageKey, _damage);
			_damageIncrementMul = GDEDataManager.GetFloat(_key + "_" + damageIncrementMulKey, _damageIncrementMul);
			_attackSpeed = GDEDataManager.GetFloat(_key + "_" + attackSpeedKey, _attackSpeed);
			_moveSpeed = GDEDataManager.GetFloat(_key + "_" + moveSpeedKey, _moveSpeed);
			_dmgMultiplierToCat01 = GDEDataManager.GetFloat(_key + "_" + dmgMultiplierToCat01Key, _dmgMultiplierToCat01);
			_dmgMultiplierToCat02 = GDEDataManager.GetFloat(_key + "_" + dmgMultiplierToCat02Key, _dmgMultiplierToCat02);
			_dmgMultiplierToCat03 = GDEDataManager.GetFloat(_key + "_" + dmgMultiplierToCat03Key, _dmgMultiplierToCat03);
			_dmgMultiplierToBuilding = GDEDataManager.GetFloat(_key + "_" + dmgMultiplierToBuildingKey, _dmgMultiplierToBuilding);
			_dmgMultiplierToUnit = GDEDataManager.GetFloat(_key + "_" + dmgMultiplierToUnitKey, _dmgMultiplierToUnit);
			_berserkHpThreshold = GDEDataManager.GetFloat(_key + "_" + berserkHpThresholdKey, _berserkHpThreshold);
			_berserkBonusDamageMultiplier = GDEDataManager.GetFloat(_key + "_" + berserkBonusDamageMultiplierKey, _berserkBonusDamageMultiplier);
			_physicalDmgResistance = GDEDataManager.GetFloat(_key + "_" + physicalDmgResistanceKey, _physicalDmgResistance);
			_magicDmgResistance = GDEDataManager.GetFloat(_key + "_" + magicDmgResistanceKey, _magicDmgResistance);
			_poisonDmgResistance = GDEDataManager.GetFloat(_key + "_" + poisonDmgResistanceKey, _poisonDmgResistance);
			_fireDmgResistance = GDEDataManager.GetFloat(_key + "_" + fireDmgResistanceKey, _fireDmgResistance);
			_frostDmgResistance = GDEDataManager.GetFloat(_key + "_" + frostDmgResistanceKey, _frostDmgResistance);
			// The string reads pass the current string, possibly null, as the fallback.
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
			// Lists come back from GetStringList and replace the field reference. Code holding the
			// previous list object will not see the reloaded contents.
			skills = GDEDataManager.GetStringList(_key + "_" + skillsKey, skills);
			criticalPool = GDEDataManager.GetStringList(_key + "_" + criticalPoolKey, criticalPool);
			missPool = GDEDataManager.GetStringList(_key + "_" + missPoolKey, missPool);
			stunPool = GDEDataManager.GetStringList(_key + "_" + stunPoolKey, stunPool);
			dodgePool = GDEDataManager.GetStringList(_key + "_" + dodgePoolKey, dodgePool);
			categories = GDEDataManager.GetStringList(_key + "_" + categoriesKey, categories);
			attackTargetCategories = GDEDataManager.GetStringList(_key + "_" + attackTargetCategoriesKey, attackTargetCategories);
			prioritizedTargetCategories = GDEDataManager.GetStringList(_key + "_" + prioritizedTargetCategoriesKey, prioritizedTargetCategories);
		}


		/// <summary>
		/// Single-value reset. It asks GDEDataManager to restore the key's default, then fetches
		/// the record's dictionary and copies the isCard entry from it into the field. The setter
		/// is not used, so no SetBool write follows the reset.
		/// </summary>
		public void Reset_isCard()
		{
			// ResetToDefault takes the record key and the bare field name separately rather than
			// the composed "_key_name" string used by the setters.
			GDEDataManager.ResetToDefault(_key, isCardKey);
			Dictionary<string,object> dict;
			// The dictionary is fetched after the reset so the value copied into the field is the
			// one the record holds once the reset has run.
			GDEDataManager.Get(_key, out dict);
			// Only _isCard is refreshed. Other fields, and any saved entries for them, are left
			// untouched by this method.
			dict.TryGetBool(isCardKey, out _isCard);
		}

		public void Reset_isReceivable()
		{
			GDEDataManager.ResetToDefault(_key, isReceivableKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetBool(isReceivableKey, out _isReceivable);
		}

		public void Reset_canBeMindControlled()
		{
			GDEDataManager.ResetToDefault(_key, canBeMindControlledKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetBool(canBeMindControlledKey, out _canBeMindControlled);
		}

		public void Reset_canBeStunned()
		{
			GDEDataManager.ResetToDefault(_key, canBeStunnedKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetBool(canBeStunnedKey, out _canBeStunned);
		}

		public void Reset_canBePushed()
		{
			GDEDataManager.ResetToDefault(_key, canBePushedKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetBool(canBePushedKey, out _canBePushed);
		}

		public void Reset_fearless()
		{
			GDEDataManager.ResetToDefault(_key, fearlessKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetBool(fearlessKey, out _fearless);
		}

		public void Reset_hasGhostForm()
		{
			GDEDataManager.ResetToDefault(_key, hasGhostFormKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetBool(hasGhostFormKey, out _hasGhostForm);
		}

		public void Reset_magicImmunity()
		{
			GDEDataManager.ResetToDefault(_key, magicImmunityKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetBool(magicImmunityKey, out _magicImmunity);
		}

		public void Reset_usesEnemySkin()
		{
			GDEDataManager.ResetToDefault(_key, usesEnemySkinKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetBool(usesEnemySkinKey, out _usesEnemySkin);
		}

		public void Reset_strongHate()
		{
			GDEDataManager.ResetToDefault(_key, strongHateKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetBool(strongHateKey, out _strongHate);
		}

		/// <summary>
		/// Int reset follows the isCard pattern: reset the key, fetch the record, then copy
		/// spawnCount via TryGetInt.
		/// </summary>
		public void Reset_spawnCount()
		{
			GDEDataManager.ResetToDefault(_key, spawnCountKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetInt(spawnCountKey, out _spawnCount);
		}

		public void Reset_spawnCost()
		{
			GDEDataManager.ResetToDefault(_key, spawnCostKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetInt(spawnCostKey, out _spawnCost);
		}

		public void Reset_spawnCooldown()
		{
			GDEDataManager.ResetToDefault(_key, spawnCooldownKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(spawnCooldownKey, out _spawnCooldown);
		}

		public void Reset_spawnDelay()
		{
			GDEDataManager.ResetToDefault(_key, spawnDelayKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(spawnDelayKey, out _spawnDelay);
		}

		/// <summary>
		/// Unlike LoadFromDict, this reset does not call LoadFromSavedData afterwards. The field
		/// takes the dictionary's value directly.
		/// </summary>
		public void Reset_life()
		{
			GDEDataManager.ResetToDefault(_key, lifeKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(lifeKey, out _life);
		}

		public void Reset_lifeIncrementMul()
		{
			GDEDataManager.ResetToDefault(_key, lifeIncrementMulKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(lifeIncrementMulKey, out _lifeIncrementMul);
		}

		public void Reset_lifeRegen()
		{
			GDEDataManager.ResetToDefault(_key, lifeRegenKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(lifeRegenKey, out _lifeRegen);
		}

		public void Reset_armor()
		{
			GDEDataManager.ResetToDefault(_key, armorKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(armorKey, out _armor);
		}

		public void Reset_visibilityRange()
		{
			GDEDataManager.ResetToDefault(_key, visibilityRangeKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(visibilityRangeKey, out _visibilityRange);
		}

		public void Reset_range()
		{
			GDEDataManager.ResetToDefault(_key, rangeKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(rangeKey, out _range);
		}

		public void Reset_damage()
		{
			GDEDataManager.ResetToDefault(_key, damageKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(damageKey, out _damage);
		}

		public void Reset_damageIncrementMul()
		{
			GDEDataManager.ResetToDefault(_key, damageIncrementMulKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(damageIncrementMulKey, out _damageIncrementMul);
		}

		public void Reset_attackSpeed()
		{
			GDEDataManager.ResetToDefault(_key, attackSpeedKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(attackSpeedKey, out _attackSpeed);
		}

		public void Reset_moveSpeed()
		{
			GDEDataManager.ResetToDefault(_key, moveSpeedKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(moveSpeedKey, out _moveSpeed);
		}

		public void Reset_dmgMultiplierToCat01()
		{
			GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat01Key);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(dmgMultiplierToCat01Key, out _dmgMultiplierToCat01);
		}

		public void Reset_dmgMultiplierToCat02()
		{
			GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat02Key);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(dmgMultiplierToCat02Key, out _dmgMultiplierToCat02);
		}

		public void Reset_dmgMultiplierToCat03()
		{
			GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat03Key);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(dmgMultiplierToCat03Key, out _dmgMultiplierToCat03);
		}

		public void Reset_dmgMultiplierToBuilding()
		{
			GDEDataManager.ResetToDefault(_key, dmgMultiplierToBuildingKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(dmgMultiplierToBuildingKey, out _dmgMultiplierToBuilding);
		}

		public void Reset_dmgMultiplierToUnit()
		{
			GDEDataManager.ResetToDefault(_key, dmgMultiplierToUnitKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(dmgMultiplierToUnitKey, out _dmgMultiplierToUnit);
		}

		public void Reset_berserkHpThreshold()
		{
			GDEDataManager.ResetToDefault(_key, berserkHpThresholdKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(berserkHpThresholdKey, out _berserkHpThreshold);
		}

		public void Reset_berserkBonusDamageMultiplier()
		{
			GDEDataManager.ResetToDefault(_key, berserkBonusDamageMultiplierKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(berserkBonusDamageMultiplierKey, out _berserkBonusDamageMultiplier);
		}

		public void Reset_physicalDmgResistance()
		{
			GDEDataManager.ResetToDefault(_key, physicalDmgResistanceKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(physicalDmgResistanceKey, out _physicalDmgResistance);
		}

		public void Reset_magicDmgResistance()
		{
			GDEDataManager.ResetToDefault(_key, magicDmgResistanceKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(magicDmgResistanceKey, out _magicDmgResistance);
		}

		public void Reset_poisonDmgResistance()
		{
			GDEDataManager.ResetToDefault(_key, poisonDmgResistanceKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(poisonDmgResistanceKey, out _poisonDmgResistance);
		}

		public void Reset_fireDmgResistance()
		{
			GDEDataManager.ResetToDefault(_key, fireDmgResistanceKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(fireDmgResistanceKey, out _fireDmgResistance);
		}

		public void Reset_frostDmgResistance()
		{
			GDEDataManager.ResetToDefault(_key, frostDmgResistanceKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(frostDmgResistanceKey, out _frostDmgResistance);
		}

		/// <summary>
		/// String reset. The field takes whatever TryGetString yields for packageNameKey from the
		/// fetched record.
		/// </summary>
		public void Reset_packageName()
		{
			GDEDataManager.ResetToDefault(_key, packageNameKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(packageNameKey, out _packageName);
		}

		public void Reset_entityName()
		{
			GDEDataManager.ResetToDefault(_key, entityNameKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(entityNameKey, out _entityName);
		}

		public void Reset_startRarity()
		{
			GDEDataManager.ResetToDefault(_key, startRarityKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(startRarityKey, out _startRarity);
		}

		public void Reset_fraction()
		{
			GDEDataManager.ResetToDefault(_key, fractionKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(fractionKey, out _fraction);
		}

		public void Reset_damageType()
		{
			GDEDataManager.ResetToDefault(_key, damageTypeKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(damageTypeKey, out _damageType);
		}

		public void Reset_dmgBonusToCategory01()
		{
			GDEDataManager.ResetToDefault(_key, dmgBonusToCategory01Key);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(dmgBonusToCategory01Key, out _dmgBonusToCategory01);
		}

		public void Reset_dmgBonusToCategory02()
		{
			GDEDataManager.ResetToDefault(_key, dmgBonusToCategory02Key);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(dmgBonusToCategory02Key, out _dmgBonusToCategory02);
		}

		public void Reset_dmgBonusToCategory03()
		{
			GDEDataManager.ResetToDefault(_key, dmgBonusToCategory03Key);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(dmgBonusToCategory03Key, out _dmgBonusToCategory03);
		}

		public void Reset_dmgBonusToBuilding()
		{
			GDEDataManager.ResetToDefault(_key, dmgBonusToBuildingKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(dmgBonusToBuildingKey, out _dmgBonusToBuilding);
		}

		public void Reset_dmgBonusToUnit()
		{
			GDEDataManager.ResetToDefault(_key, dmgBonusToUnitKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(dmgBonusToUnitKey, out _dmgBonusToUnit);
		}

		public void Reset_otherInfo()
		{
			GDEDataManager.ResetToDefault(_key, otherInfoKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(otherInfoKey, out _otherInfo);
		}

		public void Reset_descriptionInfo()
		{
			GDEDataManager.ResetToDefault(_key, descriptionInfoKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(descriptionInfoKey, out _descriptionInfo);
		}

		/// <summary>
		/// List reset replaces the skills reference with the list obtained from the fetched record.
		/// The list is not written back with SetStringList; Set_skills would have to be called to
		/// persist it.
		/// </summary>
		public void Reset_skills()
		{
			GDEDataManager.ResetToDefault(_key, skillsKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(skillsKey, out skills);
		}

		public void Reset_criticalPool()
		{
			GDEDataManager.ResetToDefault(_key, criticalPoolKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(criticalPoolKey, out criticalPool);
		}

		public void Reset_missPool()
		{
			GDEDataManager.ResetToDefault(_key, missPoolKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(missPoolKey, out missPool);
		}

		public void Reset_stunPool()
		{
			GDEDataManager.ResetToDefault(_key, stunPoolKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(stunPoolKey, out stunPool);
		}

		public void Reset_dodgePool()
		{
			GDEDataManager.ResetToDefault(_key, dodgePoolKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(dodgePoolKey, out dodgePool);
		}

		public void Reset_categories()
		{
			GDEDataManager.ResetToDefault(_key, categoriesKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(categoriesKey, out categories);
		}

		public void Reset_attackTargetCategories()
		{
			GDEDataManager.ResetToDefault(_key, attackTargetCategoriesKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(attackTargetCategoriesKey, out attackTargetCategories);
		}

		public void Reset_prioritizedTargetCategories()
		{
			GDEDataManager.ResetToDefault(_key, prioritizedTargetCategoriesKey);
			Dictionary<string,object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(prioritizedTargetCategoriesKey, out prioritizedTargetCategories);
		}

		/// <summary>
		/// Resets every one of the fifty-six field keys, then reloads the whole object in one pass.
		/// Unlike the single Reset_ methods, the reload goes through LoadFromDict, so its second
		/// stage re-applies any values GDEDataManager still returns for the saved keys.
		/// </summary>
		public void ResetAll()
		{
			// The key order here differs from declaration order. Each call targets one key of the
			// same record, and the field reload only happens after the last reset.
			GDEDataManager.ResetToDefault(_key, packageNameKey);
			GDEDataManager.ResetToDefault(_key, entityNameKey);
			GDEDataManager.ResetToDefault(_key, startRarityKey);
			GDEDataManager.ResetToDefault(_key, fractionKey);
			GDEDataManager.ResetToDefault(_key, isCardKey);
			GDEDataManager.ResetToDefault(_key, isReceivableKey);
			GDEDataManager.ResetToDefault(_key, spawnCountKey);
			GDEDataManager.ResetToDefault(_key, spawnCooldownKey);
			GDEDataManager.ResetToDefault(_key, spawnDelayKey);
			GDEDataManager.ResetToDefault(_key, canBeMindControlledKey);
			GDEDataManager.ResetToDefault(_key, canBeStunnedKey);
			GDEDataManager.ResetToDefault(_key, canBePushedKey);
			GDEDataManager.ResetToDefault(_key, fearlessKey);
			GDEDataManager.ResetToDefault(_key, hasGhostFormKey);
			GDEDataManager.ResetToDefault(_key, magicImmunityKey);
			GDEDataManager.ResetToDefault(_key, spawnCostKey);
			GDEDataManager.ResetToDefault(_key, lifeKey);
			GDEDataManager.ResetToDefault(_key, lifeIncrementMulKey);
			GDEDataManager.ResetToDefault(_key, lifeRegenKey);
			GDEDataManager.ResetToDefault(_key, armorKey);
			GDEDataManager.ResetToDefault(_key, skillsKey);
			GDEDataManager.ResetToDefault(_key, usesEnemySkinKey);
			GDEDataManager.ResetToDefault(_key, visibilityRangeKey);
			GDEDataManager.ResetToDefault(_key, rangeKey);
			GDEDataManager.ResetToDefault(_key, damageKey);
			GDEDataManager.ResetToDefault(_key, damageTypeKey);
			GDEDataManager.ResetToDefault(_key, damageIncrementMulKey);
			GDEDataManager.ResetToDefault(_key, attackSpeedKey);
			GDEDataManager.ResetToDefault(_key, criticalPoolKey);
			GDEDataManager.ResetToDefault(_key, missPoolKey);
			GDEDataManager.ResetToDefault(_key, stunPoolKey);
			GDEDataManager.ResetToDefault(_key, dodgePoolKey);
			GDEDataManager.ResetToDefault(_key, moveSpeedKey);
			GDEDataManager.ResetToDefault(_key, categoriesKey);
			GDEDataManager.ResetToDefault(_key, attackTargetCategoriesKey);
			GDEDataManager.ResetToDefault(_key, prioritizedTargetCategoriesKey);
			GDEDataManager.ResetToDefault(_key, strongHateKey);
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
			GDEDataManager.ResetToDefault(_key, berserkHpThresholdKey);
			GDEDataManager.ResetToDefault(_key, berserkBonusDamageMultiplierKey);
			GDEDataManager.ResetToDefault(_key, physicalDmgResistanceKey);
			GDEDataManager.ResetToDefault(_key, magicDmgResistanceKey);
			GDEDataManager.ResetToDefault(_key, poisonDmgResistanceKey);
			GDEDataManager.ResetToDefault(_key, fireDmgResistanceKey);
			GDEDataManager.ResetToDefault(_key, frostDmgResistanceKey);
			GDEDataManager.ResetToDefault(_key, otherInfoKey);
			GDEDataManager.ResetToDefault(_key, descriptionInfoKey);
			// The record is fetched only once, after all the resets, so the reload sees the state
			// left by all of them rather than a partial one.
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			// Passing _key keeps the object bound to the same record. If Get yields a null
			// dictionary, LoadFromDict falls through to LoadFromSavedData alone, using the fields'
			// current values as fallbacks.
			LoadFromDict(_key, dict);
		}
	}
}
