/*
 * Keeps one boss record's settings as typed fields and keeps them in step with GDEDataManager,
 * which stores values per record. LoadFromDict fills the fields from a definition dictionary. It
 * then calls LoadFromSavedData, which replaces each field with any stored value found under a
 * composite key made of the record key, an underscore and the field's name. Scalar property
 * setters write a changed value straight back to the store. The ten string lists are public fields
 * that reach the store only through their Set_ methods. The Reset_ methods and ResetAll ask the
 * store to restore defaults, then reread the fields from the dictionary the store returns for this
 * record.
 */
using System.Collections.Generic;
using GameDataEditor;

namespace GameDataEditor
{
	/// <summary>
	/// Every member builds store keys from the inherited _key. A record therefore needs its key,
	/// from the keyed constructor or from LoadFromDict or LoadFromSavedData, before any setter,
	/// Set_ or Reset_ call writes under a meaningful composite key.
	/// </summary>
	public class GDEBossesData : IGDEData
	{
		/// <summary>
		/// Backing fields hold the in-memory copy of each value. They start at the type defaults
		/// (false, 0, 0f, null) until a load fills them, and getters read only these fields, never
		/// the store.
		/// </summary>
		private bool _usesEnemySkin;
		/// <summary>
		/// Each int field is written with SetInt and read with GetInt, just as float fields use
		/// SetFloat/GetFloat. Keeping each field on one typed pair matters because writes and reads
		/// share the same composite key.
		/// </summary>
		private int _weight1st;
		private int _weight2nd;
		/// <summary>
		/// The float fields from here through frostDmgResistance are read, written and reset
		/// through the float variants of every store call.
		/// </summary>
		private float _life;
		private float _lifeRegen;
		private float _armor;
		private float _visibilityRange;
		private float _attackRange1st;
		private float _attackDamage1st;
		private float _attackSpeed1st;
		private float _attackRange2nd;
		private float _attackDamage2nd;
		private float _attackSpeed2nd;
		private float _moveSpeed;
		private float _moveRangeFromBase;
		private float _dmgMultiplierToCat01;
		private float _dmgMultiplierToCat02;
		private float _dmgMultiplierToCat03;
		private float _dmgMultiplierToBuilding;
		private float _dmgMultiplierToUnit;
		private float _berserkHpThreshold;
		private float _berserkBonusDamageMultiplier;
		private float _physicalDmgResistance;
		private float _magicDmgResistance;
		private float _poisonDmgResistance;
		private float _fireDmgResistance;
		private float _frostDmgResistance;
		/// <summary>
		/// String fields start as null. The string != in their setters compares contents, so
		/// assigning an equal but separate string instance causes no store write.
		/// </summary>
		private string _packageName;
		private string _entityName;
		private string _fraction;
		private string _damageType;
		private string _attackType1st;
		private string _attackType2nd;
		private string _dmgBonusToCategory01;
		private string _dmgBonusToCategory02;
		private string _dmgBonusToCategory03;
		private string _dmgBonusToBuilding;
		private string _dmgBonusToUnit;
		private string _otherInfo;
		private string _descriptionInfo;

		/// <summary>
		/// Leaves _key empty, so a composite key built before any load has nothing in front of the
		/// underscore, for example "_life". LoadFromDict or LoadFromSavedData later replace _key
		/// with the record key.
		/// </summary>
		public GDEBossesData()
		{
			_key = string.Empty;
		}

		/// <summary>
		/// Stores the key only. No field is read from the store here, so every value stays at its
		/// type default until LoadFromSavedData or LoadFromDict runs.
		/// </summary>
		public GDEBossesData(string key)
		{
			_key = key;
		}


		#region ACCESSORS

		/// <summary>
		/// Every scalar setter in this region follows one pattern. If the value is unchanged it
		/// returns without a store call; otherwise it updates the field, then writes it under _key
		/// + "_" + the field's key. With _key "X", this property writes to "X_usesEnemySkin".
		/// </summary>
		public bool usesEnemySkin
		{
			get
			{
				return _usesEnemySkin;
			}
			set
			{
				// Skipping equal values avoids redundant store writes. The store keeps whatever it
				// already held for this key, including nothing if the key was never written.
				if (_usesEnemySkin != value)
				{
					_usesEnemySkin = value;
					// The field is updated before the store write, so the getter reports the new
					// value even if the write call fails afterwards.
					GDEDataManager.SetBool(_key + "_" + usesEnemySkinKey, _usesEnemySkin);
				}
			}
		}

		/// <summary>
		/// Paired with weight2nd. Both are plain ints with no range check here, so zero or negative
		/// values are written exactly as assigned.
		/// </summary>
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
					GDEDataManager.SetInt(_key + "_" + weight1stKey, _weight1st);
				}
			}
		}

		/// <summary>
		/// Stored under its own composite key, for example "X_weight2nd"; changing it never touches
		/// weight1st.
		/// </summary>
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
					GDEDataManager.SetInt(_key + "_" + weight2ndKey, _weight2nd);
				}
			}
		}

		/// <summary>
		/// Float setters compare with an exact !=, so assigning 10f twice writes once. Assigning
		/// NaN writes every time, because NaN never equals itself.
		/// </summary>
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
					// This key must match the one LoadFromSavedData and Reset_life use. That is
					// why each accessor builds it from the shared static key string rather than a
					// literal.
					GDEDataManager.SetFloat(_key + "_" + lifeKey, _life);
				}
			}
		}

		/// <summary>
		/// lifeRegen is kept apart from life. Nothing here relates the two values or limits one by
		/// the other.
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + lifeRegenKey, _lifeRegen);
				}
			}
		}

		/// <summary>
		/// Persisted as given; no lower or upper bound is applied before the store write.
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + armorKey, _armor);
				}
			}
		}

		/// <summary>
		/// Stored under "X_visibilityRange" for record key "X". No check against the attack ranges
		/// below is made here.
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + visibilityRangeKey, _visibilityRange);
				}
			}
		}

		/// <summary>
		/// The 1st and 2nd groups of range, damage and speed are independent values. Nothing here
		/// checks one group against the other or against visibilityRange.
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + attackRange1stKey, _attackRange1st);
				}
			}
		}

		/// <summary>
		/// Stored under "X_attackDamage1st"; it is reset by Reset_attackDamage1st and by ResetAll.
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + attackDamage1stKey, _attackDamage1st);
				}
			}
		}

		/// <summary>
		/// Only a change in value triggers the SetFloat call, the same rule as every other float
		/// setter.
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + attackSpeed1stKey, _attackSpeed1st);
				}
			}
		}

		/// <summary>
		/// The second attack group mirrors the first, each value under its own key ending in "2nd".
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + attackRange2ndKey, _attackRange2nd);
				}
			}
		}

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
					GDEDataManager.SetFloat(_key + "_" + attackDamage2ndKey, _attackDamage2nd);
				}
			}
		}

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
					GDEDataManager.SetFloat(_key + "_" + attackSpeed2ndKey, _attackSpeed2nd);
				}
			}
		}

		/// <summary>
		/// moveSpeed and moveRangeFromBase are stored separately; assigning one does not touch the
		/// other.
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + moveSpeedKey, _moveSpeed);
				}
			}
		}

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
					GDEDataManager.SetFloat(_key + "_" + moveRangeFromBaseKey, _moveRangeFromBase);
				}
			}
		}

		/// <summary>
		/// The three numbered category multipliers line up by number with the
		/// dmgBonusToCategory01..03 strings. Each is still stored and reset on its own, so setting
		/// one does not change its partner.
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToCat01Key, _dmgMultiplierToCat01);
				}
			}
		}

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
					GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToCat02Key, _dmgMultiplierToCat02);
				}
			}
		}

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
					GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToCat03Key, _dmgMultiplierToCat03);
				}
			}
		}

		/// <summary>
		/// The building and unit multipliers pair with dmgBonusToBuilding and dmgBonusToUnit in the
		/// same name-only way as the numbered categories.
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToBuildingKey, _dmgMultiplierToBuilding);
				}
			}
		}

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
					GDEDataManager.SetFloat(_key + "_" + dmgMultiplierToUnitKey, _dmgMultiplierToUnit);
				}
			}
		}

		/// <summary>
		/// No range is enforced on the threshold or on the bonus multiplier below. Whatever float
		/// is assigned is persisted.
		/// </summary>
		public float berserkHpThreshold
		{
			get
			{
				return _berserkHpThreshold;
			}
			set
			{
				if (_berserkHpThreshold != value)
				{
					_berserkHpThreshold = value;
					GDEDataManager.SetFloat(_key + "_" + berserkHpThresholdKey, _berserkHpThreshold);
				}
			}
		}

		public float berserkBonusDamageMultiplier
		{
			get
			{
				return _berserkBonusDamageMultiplier;
			}
			set
			{
				if (_berserkBonusDamageMultiplier != value)
				{
					_berserkBonusDamageMultiplier = value;
					GDEDataManager.SetFloat(_key + "_" + berserkBonusDamageMultiplierKey, _berserkBonusDamageMultiplier);
				}
			}
		}

		/// <summary>
		/// Five resistance values follow, one per damage kind. Each is persisted under its own
		/// composite key with no clamping here.
		/// </summary>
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
					GDEDataManager.SetFloat(_key + "_" + physicalDmgResistanceKey, _physicalDmgResistance);
				}
			}
		}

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
					GDEDataManager.SetFloat(_key + "_" + magicDmgResistanceKey, _magicDmgResistance);
				}
			}
		}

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
					GDEDataManager.SetFloat(_key + "_" + poisonDmgResistanceKey, _poisonDmgResistance);
				}
			}
		}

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
					GDEDataManager.SetFloat(_key + "_" + fireDmgResistanceKey, _fireDmgResistance);
				}
			}
		}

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
					GDEDataManager.SetFloat(_key + "_" + frostDmgResistanceKey, _frostDmgResistance);
				}
			}
		}

		/// <summary>
		/// Assigning null when the field already holds null is a no-op, since null != null is false
		/// for strings. Otherwise the new value is handed to SetString as it is.
		/// </summary>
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
					GDEDataManager.SetString(_key + "_" + packageNameKey, _packageName);
				}
			}
		}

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
					GDEDataManager.SetString(_key + "_" + entityNameKey, _entityName);
				}
			}
		}

		/// <summary>
		/// Stored as free text; the setter does not check the value against any list of allowed
		/// names.
		/// </summary>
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
					GDEDataManager.SetString(_key + "_" + fractionKey, _fraction);
				}
			}
		}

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
					GDEDataManager.SetString(_key + "_" + damageTypeKey, _damageType);
				}
			}
		}

		/// <summary>
		/// attackType1st and attackType2nd sit beside the two numeric attack groups above, but they
		/// are saved and reset independently of them.
		/// </summary>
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
					GDEDataManager.SetString(_key + "_" + attackType1stKey, _attackType1st);
				}
			}
		}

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
					GDEDataManager.SetString(_key + "_" + attackType2ndKey, _attackType2nd);
				}
			}
		}

		/// <summary>
		/// The category bonus strings are persisted one per key, under names ending in 01, 02 and
		/// 03.
		/// </summary>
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
					GDEDataManager.SetString(_key + "_" + dmgBonusToCategory01Key, _dmgBonusToCategory01);
				}
			}
		}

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
					GDEDataManager.SetString(_key + "_" + dmgBonusToCategory02Key, _dmgBonusToCategory02);
				}
			}
		}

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
					GDEDataManager.SetString(_key + "_" + dmgBonusToCategory03Key, _dmgBonusToCategory03);
				}
			}
		}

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
					GDEDataManager.SetString(_key + "_" + dmgBonusToBuildingKey, _dmgBonusToBuilding);
				}
			}
		}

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
					GDEDataManager.SetString(_key + "_" + dmgBonusToUnitKey, _dmgBonusToUnit);
				}
			}
		}

		/// <summary>
		/// otherInfo and descriptionInfo are plain text fields, saved the same way as the other
		/// strings.
		/// </summary>
		public string otherInfo
		{
			get
			{
				return _otherInfo;
			}
			set
			{
				if (_otherInfo != value)
				{
					_otherInfo = value;
					GDEDataManager.SetString(_key + "_" + otherInfoKey, _otherInfo);
				}
			}
		}

		public string descriptionInfo
		{
			get
			{
				return _descriptionInfo;
			}
			set
			{
				if (_descriptionInfo != value)
				{
					_descriptionInfo = value;
					GDEDataManager.SetString(_key + "_" + descriptionInfoKey, _descriptionInfo);
				}
			}
		}

		/// <summary>
		/// The list fields are public and have no setter hook. Adding or removing items changes
		/// only the in-memory list, and the store sees the change only after the matching Set_
		/// method runs.
		/// </summary>
		public List<string> skills;
		/// <summary>
		/// Writes the current skills list under "X_skills" for record key "X". It does not compare
		/// the list with any earlier value, so each call writes.
		/// </summary>
		public void Set_skills()
		{
			GDEDataManager.SetStringList(_key + "_" + skillsKey, skills);
		}

		/// <summary>
		/// The two usedAgainstCategories lists line up with the 1st and 2nd attack groups by name
		/// only; each has its own Set_ and Reset_ method.
		/// </summary>
		public List<string> usedAgainstCategories1st;
		public void Set_usedAgainstCategories1st()
		{
			GDEDataManager.SetStringList(_key + "_" + usedAgainstCategories1stKey, usedAgainstCategories1st);
		}

		public List<string> usedAgainstCategories2nd;
		public void Set_usedAgainstCategories2nd()
		{
			GDEDataManager.SetStringList(_key + "_" + usedAgainstCategories2ndKey, usedAgainstCategories2nd);
		}

		/// <summary>
		/// Each of the four pool lists below is written only when its own Set_ method is called.
		/// Editing one pool and saving another leaves the first pool's stored copy unchanged.
		/// </summary>
		public List<string> criticalPool;
		public void Set_criticalPool()
		{
			GDEDataManager.SetStringList(_key + "_" + criticalPoolKey, criticalPool);
		}

		public List<string> missPool;
		public void Set_missPool()
		{
			GDEDataManager.SetStringList(_key + "_" + missPoolKey, missPool);
		}

		public List<string> stunPool;
		public void Set_stunPool()
		{
			GDEDataManager.SetStringList(_key + "_" + stunPoolKey, stunPool);
		}

		public List<string> dodgePool;
		public void Set_dodgePool()
		{
			GDEDataManager.SetStringList(_key + "_" + dodgePoolKey, dodgePool);
		}

		/// <summary>
		/// categories, attackTargetCategories and prioritizedTargetCategories are separate lists,
		/// each stored under its own composite key.
		/// </summary>
		public List<string> categories;
		public void Set_categories()
		{
			GDEDataManager.SetStringList(_key + "_" + categoriesKey, categories);
		}

		public List<string> attackTargetCategories;
		public void Set_attackTargetCategories()
		{
			GDEDataManager.SetStringList(_key + "_" + attackTargetCategoriesKey, attackTargetCategories);
		}

		public List<string> prioritizedTargetCategories;
		public void Set_prioritizedTargetCategories()
		{
			GDEDataManager.SetStringList(_key + "_" + prioritizedTargetCategoriesKey, prioritizedTargetCategories);
		}

		#endregion


		/// <summary>
		/// Loads in two phases. The dictionary supplies the base values, then LoadFromSavedData
		/// replaces them with stored values, so a value written earlier through a setter or Set_
		/// call wins over the dictionary's. With a null dictionary only the second phase runs, and
		/// each field falls back to what it already held.
		/// </summary>
		public override void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			// _key must be assigned first, because LoadFromSavedData and any later setter build
			// composite keys from it.
			_key = dataKey;
			// A null dictionary skips the TryGet reads entirely, so with nothing in the store the
			// fields keep their earlier values, or their type defaults on a fresh object.
			if(dict == null)
			{
				LoadFromSavedData(dataKey);
			}
			else
			{
				// These reads use the bare field key, not the composite one, because the
				// dictionary belongs to this single record. A method must assign its out argument,
				// so each field is replaced by what the reader assigns even if the key is absent.
				dict.TryGetBool(usesEnemySkinKey, out _usesEnemySkin);
				dict.TryGetInt(weight1stKey, out _weight1st);
				dict.TryGetInt(weight2ndKey, out _weight2nd);
				// The float readers from here to frostDmgResistance follow the same order as the
				// field declarations. The order has no effect, since each call touches only its
				// own field.
				dict.TryGetFloat(lifeKey, out _life);
				dict.TryGetFloat(lifeRegenKey, out _lifeRegen);
				dict.TryGetFloat(armorKey, out _armor);
				dict.TryGetFloat(visibilityRangeKey, out _visibilityRange);
				dict.TryGetFloat(attackRange1stKey, out _attackRange1st);
				dict.TryGetFloat(attackDamage1stKey, out _attackDamage1st);
				dict.TryGetFloat(attackSpeed1stKey, out _attackSpeed1st);
				dict.TryGetFloat(attackRange2ndKey, out _attackRange2nd);
				dict.TryGetFloat(attackDamage2ndKey, out _attackDamage2nd);
				dict.TryGetFloat(attackSpeed2ndKey, out _attackSpeed2nd);
				dict.TryGetFloat(moveSpeedKey, out _moveSpeed);
				dict.TryGetFloat(moveRangeFromBaseKey, out _moveRangeFromBase);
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
				// String fields are read with TryGetString under their bare keys, such as
				// "packageName" for _packageName.
				dict.TryGetString(packageNameKey, out _packageName);
				dict.TryGetString(entityNameKey, out _entityName);
				dict.TryGetString(fractionKey, out _fraction);
				dict.TryGetString(damageTypeKey, out _damageType);
				dict.TryGetString(attackType1stKey, out _attackType1st);
				dict.TryGetString(attackType2ndKey, out _attackType2nd);
				dict.TryGetString(dmgBonusToCategory01Key, out _dmgBonusToCategory01);
				dict.TryGetString(dmgBonusToCategory02Key, out _dmgBonusToCategory02);
				dict.TryGetString(dmgBonusToCategory03Key, out _dmgBonusToCategory03);
				dict.TryGetString(dmgBonusToBuildingKey, out _dmgBonusToBuilding);
				dict.TryGetString(dmgBonusToUnitKey, out _dmgBonusToUnit);
				dict.TryGetString(otherInfoKey, out _otherInfo);
				dict.TryGetString(descriptionInfoKey, out _descriptionInfo);
				// The list fields are replaced wholesale. Any unsaved edits to the previous list
				// objects are dropped, and outside references to those old lists no longer match
				// the fields.
				dict.TryGetStringList(skillsKey, out skills);
				dict.TryGetStringList(usedAgainstCategories1stKey, out usedAgainstCategories1st);
				dict.TryGetStringList(usedAgainstCategories2ndKey, out usedAgainstCategories2nd);
				dict.TryGetStringList(criticalPoolKey, out criticalPool);
				dict.TryGetStringList(missPoolKey, out missPool);
				dict.TryGetStringList(stunPoolKey, out stunPool);
				dict.TryGetStringList(dodgePoolKey, out dodgePool);
				dict.TryGetStringList(categoriesKey, out categories);
				dict.TryGetStringList(attackTargetCategoriesKey, out attackTargetCategories);
				dict.TryGetStringList(prioritizedTargetCategoriesKey, out prioritizedTargetCategories);
				// This call must come after the TryGet reads. Each Get in LoadFromSavedData uses
				// the field's current value as its default, so the dictionary values act as
				// defaults for keys the store does not hold.
				LoadFromSavedData(dataKey);
			}
		}

		/// <summary>
		/// Reads each field from the store by composite key, passing the field's current value as
		/// the default argument. For record key "X", life is read from "X_life" with the previously
		/// loaded life as the fallback.
		/// </summary>
		public override void LoadFromSavedData(string dataKey)
		{
			// Setting _key again here lets this method be called on its own, not only from
			// LoadFromDict, and still read under the right record key.
			_key = dataKey;
			// Every line below uses the typed Get matching that field's Set, so a value written by
			// a setter is read back with the same type and key.
			_usesEnemySkin = GDEDataManager.GetBool(_key + "_" + usesEnemySkinKey, _usesEnemySkin);
			_weight1st = GDEDataManager.GetInt(_key + "_" + weight1stKey, _weight1st);
			_weight2nd = GDEDataManager.GetInt(_key + "_" + weight2ndKey, _weight2nd);
			_life = GDEDataManager.GetFloat(_key + "_" + lifeKey, _life);
			_lifeRegen = GDEDataManager.GetFloat(_key + "_" + lifeRegenKey, _lifeRegen);
			_armor = GDEDataManager.GetFloat(_key + "_" + armorKey, _armor);
			_visibilityRange = GDEDataManager.GetFloat(_key + "_" + visibilityRangeKey, _visibilityRange);
			_attackRange1st = GDEDataManager.GetFloat(_key + "_" + attackRange1stKey, _attackRange1st);
			_attackDamage1st = GDEDataManager.GetFloat(_key + "_" + attackDamage1stKey, _attackDamage1st);
			_attackSpeed1st = GDEDataManager.GetFloat(_key + "_" + attackSpeed1stKey, _attackSpeed1st);
			_attackRange2nd = GDEDataManager.GetFloat(_key + "_" + attackRange2ndKey, _attackRange2nd);
			_attackDamage2nd = GDEDataManager.GetFloat(_key + "_" + attackDamage2ndKey, _attackDamage2nd);
			_attackSpeed2nd = GDEDataManager.GetFloat(_key + "_" + attackSpeed2ndKey, _attackSpeed2nd);
			_moveSpeed = GDEDataManager.GetFloat(_key + "_" + moveSpeedKey, _moveSpeed);
			_moveRangeFromBase = GDEDataManager.GetFloat(_key + "_" + moveRangeFromBaseKey, _moveRangeFromBase);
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
			_packageName = GDEDataManager.GetString(_key + "_" + packageNameKey, _packageName);
			_entityName = GDEDataManager.GetString(_key + "_" + entityNameKey, _entityName);
			_fraction = GDEDataManager.GetString(_key + "_" + fractionKey, _fraction);
			_damageType = GDEDataManager.GetString(_key + "_" + damageTypeKey, _damageType);
			_attackType1st = GDEDataManager.GetString(_key + "_" + attackType1stKey, _attackType1st);
			_attackType2nd = GDEDataManager.GetString(_key + "_" + attackType2ndKey, _attackType2nd);
			_dmgBonusToCategory01 = GDEDataManager.GetString(_key + "_" + dmgBonusToCategory01Key, _dmgBonusToCategory01);
			_dmgBonusToCategory02 = GDEDataManager.GetString(_key + "_" + dmgBonusToCategory02Key, _dmgBonusToCategory02);
			_dmgBonusToCategory03 = GDEDataManager.GetString(_key + "_" + dmgBonusToCategory03Key, _dmgBonusToCategory03);
			_dmgBonusToBuilding = GDEDataManager.GetString(_key + "_" + dmgBonusToBuildingKey, _dmgBonusToBuilding);
			_dmgBonusToUnit = GDEDataManager.GetString(_key + "_" + dmgBonusToUnitKey, _dmgBonusToUnit);
			_otherInfo = GDEDataManager.GetString(_key + "_" + otherInfoKey, _otherInfo);
			_descriptionInfo = GDEDataManager.GetString(_key + "_" + descriptionInfoKey, _descriptionInfo);
			// Lists are read with GetStringList and assigned directly to the public fields,
			// replacing the previous list objects just as LoadFromDict does.
			skills = GDEDataManager.GetStringList(_key + "_" + skillsKey, skills);
			usedAgainstCategories1st = GDEDataManager.GetStringList(_key + "_" + usedAgainstCategories1stKey, usedAgainstCategories1st);
			usedAgainstCategories2nd = GDEDataManager.GetStringList(_key + "_" + usedAgainstCategories2ndKey, usedAgainstCategories2nd);
			criticalPool = GDEDataManager.GetStringList(_key + "_" + criticalPoolKey, criticalPool);
			missPool = GDEDataManager.GetStringList(_key + "_" + missPoolKey, missPool);
			stunPool = GDEDataManager.GetStringList(_key + "_" + stunPoolKey, stunPool);
			dodgePool = GDEDataManager.GetStringList(_key + "_" + dodgePoolKey, dodgePool);
			categories = GDEDataManager.GetStringList(_key + "_" + categoriesKey, categories);
			attackTargetCategories = GDEDataManager.GetStringList(_key + "_" + attackTargetCategoriesKey, attackTargetCategories);
			prioritizedTargetCategories = GDEDataManager.GetStringList(_key + "_" + prioritizedTargetCategoriesKey, prioritizedTargetCategories);
		}

		/// <summary>
		/// Each Reset_ method takes three steps. It asks the store to restore this one field for
		/// _key, fetches the record's dictionary, then copies just this field from it. Unlike
		/// LoadFromDict, it does not apply stored values afterwards, so the field ends with the
		/// dictionary's value.
		/// </summary>
		public void Reset_usesEnemySkin()
		{
			// The store call receives the record key and the bare field key separately, unlike the
			// setters, which pass one joined composite key.
			GDEDataManager.ResetToDefault(_key, usesEnemySkinKey);
			Dictionary<string, object> dict;
			// The whole record dictionary is fetched through an out argument, even though only one
			// entry is then read from it.
			GDEDataManager.Get(_key, out dict);
			// Only this field is refreshed; every other field keeps its in-memory value. Other
			// objects loaded with the same key are not refreshed.
			dict.TryGetBool(usesEnemySkinKey, out _usesEnemySkin);
		}

		/// <summary>
		/// Same three steps with the int reader; weight2nd and the in-memory lists are not
		/// affected.
		/// </summary>
		public void Reset_weight1st()
		{
			GDEDataManager.ResetToDefault(_key, weight1stKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetInt(weight1stKey, out _weight1st);
		}

		public void Reset_weight2nd()
		{
			GDEDataManager.ResetToDefault(_key, weight2ndKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetInt(weight2ndKey, out _weight2nd);
		}

		/// <summary>
		/// Restores life alone. lifeRegen and armor keep their current in-memory and stored values
		/// until their own Reset_ methods or ResetAll run.
		/// </summary>
		public void Reset_life()
		{
			GDEDataManager.ResetToDefault(_key, lifeKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(lifeKey, out _life);
		}

		public void Reset_lifeRegen()
		{
			GDEDataManager.ResetToDefault(_key, lifeRegenKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(lifeRegenKey, out _lifeRegen);
		}

		public void Reset_armor()
		{
			GDEDataManager.ResetToDefault(_key, armorKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(armorKey, out _armor);
		}

		public void Reset_visibilityRange()
		{
			GDEDataManager.ResetToDefault(_key, visibilityRangeKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(visibilityRangeKey, out _visibilityRange);
		}

		/// <summary>
		/// The per-field reset methods for the attack groups follow; each one refreshes a single
		/// number and leaves the rest of its group as it is.
		/// </summary>
		public void Reset_attackRange1st()
		{
			GDEDataManager.ResetToDefault(_key, attackRange1stKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(attackRange1stKey, out _attackRange1st);
		}

		public void Reset_attackDamage1st()
		{
			GDEDataManager.ResetToDefault(_key, attackDamage1stKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(attackDamage1stKey, out _attackDamage1st);
		}

		public void Reset_attackSpeed1st()
		{
			GDEDataManager.ResetToDefault(_key, attackSpeed1stKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(attackSpeed1stKey, out _attackSpeed1st);
		}

		public void Reset_attackRange2nd()
		{
			GDEDataManager.ResetToDefault(_key, attackRange2ndKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(attackRange2ndKey, out _attackRange2nd);
		}

		public void Reset_attackDamage2nd()
		{
			GDEDataManager.ResetToDefault(_key, attackDamage2ndKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(attackDamage2ndKey, out _attackDamage2nd);
		}

		public void Reset_attackSpeed2nd()
		{
			GDEDataManager.ResetToDefault(_key, attackSpeed2ndKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(attackSpeed2ndKey, out _attackSpeed2nd);
		}

		public void Reset_moveSpeed()
		{
			GDEDataManager.ResetToDefault(_key, moveSpeedKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(moveSpeedKey, out _moveSpeed);
		}

		public void Reset_moveRangeFromBase()
		{
			GDEDataManager.ResetToDefault(_key, moveRangeFromBaseKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(moveRangeFromBaseKey, out _moveRangeFromBase);
		}

		/// <summary>
		/// The category multiplier resets leave the matching dmgBonusToCategory strings untouched;
		/// reset those separately if both should return to defaults.
		/// </summary>
		public void Reset_dmgMultiplierToCat01()
		{
			GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat01Key);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(dmgMultiplierToCat01Key, out _dmgMultiplierToCat01);
		}

		public void Reset_dmgMultiplierToCat02()
		{
			GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat02Key);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(dmgMultiplierToCat02Key, out _dmgMultiplierToCat02);
		}

		public void Reset_dmgMultiplierToCat03()
		{
			GDEDataManager.ResetToDefault(_key, dmgMultiplierToCat03Key);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(dmgMultiplierToCat03Key, out _dmgMultiplierToCat03);
		}

		public void Reset_dmgMultiplierToBuilding()
		{
			GDEDataManager.ResetToDefault(_key, dmgMultiplierToBuildingKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(dmgMultiplierToBuildingKey, out _dmgMultiplierToBuilding);
		}

		public void Reset_dmgMultiplierToUnit()
		{
			GDEDataManager.ResetToDefault(_key, dmgMultiplierToUnitKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(dmgMultiplierToUnitKey, out _dmgMultiplierToUnit);
		}

		/// <summary>
		/// Resetting the berserk threshold does not reset berserkBonusDamageMultiplier; the two are
		/// independent keys.
		/// </summary>
		public void Reset_berserkHpThreshold()
		{
			GDEDataManager.ResetToDefault(_key, berserkHpThresholdKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(berserkHpThresholdKey, out _berserkHpThreshold);
		}

		public void Reset_berserkBonusDamageMultiplier()
		{
			GDEDataManager.ResetToDefault(_key, berserkBonusDamageMultiplierKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(berserkBonusDamageMultiplierKey, out _berserkBonusDamageMultiplier);
		}

		/// <summary>
		/// The resistance resets follow, one per damage kind, each using the float reader on its
		/// own key.
		/// </summary>
		public void Reset_physicalDmgResistance()
		{
			GDEDataManager.ResetToDefault(_key, physicalDmgResistanceKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(physicalDmgResistanceKey, out _physicalDmgResistance);
		}

		public void Reset_magicDmgResistance()
		{
			GDEDataManager.ResetToDefault(_key, magicDmgResistanceKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(magicDmgResistanceKey, out _magicDmgResistance);
		}

		public void Reset_poisonDmgResistance()
		{
			GDEDataManager.ResetToDefault(_key, poisonDmgResistanceKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(poisonDmgResistanceKey, out _poisonDmgResistance);
		}

		public void Reset_fireDmgResistance()
		{
			GDEDataManager.ResetToDefault(_key, fireDmgResistanceKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(fireDmgResistanceKey, out _fireDmgResistance);
		}

		public void Reset_frostDmgResistance()
		{
			GDEDataManager.ResetToDefault(_key, frostDmgResistanceKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetFloat(frostDmgResistanceKey, out _frostDmgResistance);
		}

		/// <summary>
		/// String resets read with TryGetString. The field ends with whatever that reader assigns
		/// for the key.
		/// </summary>
		public void Reset_packageName()
		{
			GDEDataManager.ResetToDefault(_key, packageNameKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(packageNameKey, out _packageName);
		}

		public void Reset_entityName()
		{
			GDEDataManager.ResetToDefault(_key, entityNameKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(entityNameKey, out _entityName);
		}

		public void Reset_fraction()
		{
			GDEDataManager.ResetToDefault(_key, fractionKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(fractionKey, out _fraction);
		}

		public void Reset_damageType()
		{
			GDEDataManager.ResetToDefault(_key, damageTypeKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(damageTypeKey, out _damageType);
		}

		public void Reset_attackType1st()
		{
			GDEDataManager.ResetToDefault(_key, attackType1stKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(attackType1stKey, out _attackType1st);
		}

		public void Reset_attackType2nd()
		{
			GDEDataManager.ResetToDefault(_key, attackType2ndKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(attackType2ndKey, out _attackType2nd);
		}

		public void Reset_dmgBonusToCategory01()
		{
			GDEDataManager.ResetToDefault(_key, dmgBonusToCategory01Key);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(dmgBonusToCategory01Key, out _dmgBonusToCategory01);
		}

		public void Reset_dmgBonusToCategory02()
		{
			GDEDataManager.ResetToDefault(_key, dmgBonusToCategory02Key);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(dmgBonusToCategory02Key, out _dmgBonusToCategory02);
		}

		public void Reset_dmgBonusToCategory03()
		{
			GDEDataManager.ResetToDefault(_key, dmgBonusToCategory03Key);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(dmgBonusToCategory03Key, out _dmgBonusToCategory03);
		}

		public void Reset_dmgBonusToBuilding()
		{
			GDEDataManager.ResetToDefault(_key, dmgBonusToBuildingKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(dmgBonusToBuildingKey, out _dmgBonusToBuilding);
		}

		public void Reset_dmgBonusToUnit()
		{
			GDEDataManager.ResetToDefault(_key, dmgBonusToUnitKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(dmgBonusToUnitKey, out _dmgBonusToUnit);
		}

		public void Reset_otherInfo()
		{
			GDEDataManager.ResetToDefault(_key, otherInfoKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(otherInfoKey, out _otherInfo);
		}

		public void Reset_descriptionInfo()
		{
			GDEDataManager.ResetToDefault(_key, descriptionInfoKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetString(descriptionInfoKey, out _descriptionInfo);
		}

		/// <summary>
		/// Replaces the list field with the list read from the dictionary. Unsaved edits to the old
		/// list are lost, and code still holding the old list object no longer sees the field's
		/// contents.
		/// </summary>
		public void Reset_skills()
		{
			GDEDataManager.ResetToDefault(_key, skillsKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(skillsKey, out skills);
		}

		public void Reset_usedAgainstCategories1st()
		{
			GDEDataManager.ResetToDefault(_key, usedAgainstCategories1stKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(usedAgainstCategories1stKey, out usedAgainstCategories1st);
		}

		public void Reset_usedAgainstCategories2nd()
		{
			GDEDataManager.ResetToDefault(_key, usedAgainstCategories2ndKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(usedAgainstCategories2ndKey, out usedAgainstCategories2nd);
		}

		/// <summary>
		/// The pool resets below each restore one list; the other pools keep their current
		/// contents.
		/// </summary>
		public void Reset_criticalPool()
		{
			GDEDataManager.ResetToDefault(_key, criticalPoolKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(criticalPoolKey, out criticalPool);
		}

		public void Reset_missPool()
		{
			GDEDataManager.ResetToDefault(_key, missPoolKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(missPoolKey, out missPool);
		}

		public void Reset_stunPool()
		{
			GDEDataManager.ResetToDefault(_key, stunPoolKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(stunPoolKey, out stunPool);
		}

		public void Reset_dodgePool()
		{
			GDEDataManager.ResetToDefault(_key, dodgePoolKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(dodgePoolKey, out dodgePool);
		}

		public void Reset_categories()
		{
			GDEDataManager.ResetToDefault(_key, categoriesKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(categoriesKey, out categories);
		}

		public void Reset_attackTargetCategories()
		{
			GDEDataManager.ResetToDefault(_key, attackTargetCategoriesKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(attackTargetCategoriesKey, out attackTargetCategories);
		}

		public void Reset_prioritizedTargetCategories()
		{
			GDEDataManager.ResetToDefault(_key, prioritizedTargetCategoriesKey);
			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			dict.TryGetStringList(prioritizedTargetCategoriesKey, out prioritizedTargetCategories);
		}

		/// <summary>
		/// Resets each of the 50 field keys in the store, one call per key. It then reloads every
		/// field through LoadFromDict, which reads the dictionary and then applies stored values
		/// through LoadFromSavedData.
		/// </summary>
		public void ResetAll()
		{
			// These calls run in a different order from the field declarations; each touches only
			// its own key. A new field's key must also be added here, or ResetAll leaves that
			// field's stored value in place and the final reload brings it back.
			GDEDataManager.ResetToDefault(_key, packageNameKey);
			GDEDataManager.ResetToDefault(_key, entityNameKey);
			GDEDataManager.ResetToDefault(_key, fractionKey);
			GDEDataManager.ResetToDefault(_key, lifeKey);
			GDEDataManager.ResetToDefault(_key, lifeRegenKey);
			GDEDataManager.ResetToDefault(_key, armorKey);
			GDEDataManager.ResetToDefault(_key, skillsKey);
			GDEDataManager.ResetToDefault(_key, usesEnemySkinKey);
			GDEDataManager.ResetToDefault(_key, visibilityRangeKey);
			GDEDataManager.ResetToDefault(_key, damageTypeKey);
			GDEDataManager.ResetToDefault(_key, attackType1stKey);
			GDEDataManager.ResetToDefault(_key, attackRange1stKey);
			GDEDataManager.ResetToDefault(_key, attackDamage1stKey);
			GDEDataManager.ResetToDefault(_key, attackSpeed1stKey);
			GDEDataManager.ResetToDefault(_key, usedAgainstCategories1stKey);
			GDEDataManager.ResetToDefault(_key, weight1stKey);
			GDEDataManager.ResetToDefault(_key, attackType2ndKey);
			GDEDataManager.ResetToDefault(_key, attackRange2ndKey);
			GDEDataManager.ResetToDefault(_key, attackDamage2ndKey);
			GDEDataManager.ResetToDefault(_key, attackSpeed2ndKey);
			GDEDataManager.ResetToDefault(_key, usedAgainstCategories2ndKey);
			GDEDataManager.ResetToDefault(_key, weight2ndKey);
			GDEDataManager.ResetToDefault(_key, criticalPoolKey);
			GDEDataManager.ResetToDefault(_key, missPoolKey);
			GDEDataManager.ResetToDefault(_key, stunPoolKey);
			GDEDataManager.ResetToDefault(_key, dodgePoolKey);
			GDEDataManager.ResetToDefault(_key, moveSpeedKey);
			GDEDataManager.ResetToDefault(_key, moveRangeFromBaseKey);
			GDEDataManager.ResetToDefault(_key, categoriesKey);
			GDEDataManager.ResetToDefault(_key, attackTargetCategoriesKey);
			GDEDataManager.ResetToDefault(_key, prioritizedTargetCategoriesKey);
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

			Dictionary<string, object> dict;
			GDEDataManager.Get(_key, out dict);
			// Going through LoadFromDict rather than the per-field pattern means stored values are
			// applied after the dictionary read, so any key the store still holds wins. If the
			// store returns no dictionary, only that stored-value pass runs.
			LoadFromDict(_key, dict);
		}

		/// <summary>
		/// Each of these names is used in two ways: as the lookup key inside a record dictionary,
		/// and, after _key + "_", as the store key. Renaming one changes where its field is read
		/// and written, so data saved under the old name is no longer found.
		/// </summary>
		private static string usesEnemySkinKey = "usesEnemySkin";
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
		private static string moveSpeedKey = "moveSpeed";
		private static string moveRangeFromBaseKey = "moveRangeFromBase";
		private static string dmgMultiplierToCat01Key = "dmgMultiplierToCat01";
		private static string dmgMultiplierToCat02Key = "dmgMultiplierToCat02";
		private static string dmgMultiplierToCat03Key = "dmgMultiplierToCat03";
		private static string dmgMultiplierToBuildingKey = "dmgMultiplierToBuilding";
		private static string dmgMultiplierToUnitKey = "dmgMultiplierToUnit";
		private static string berserkHpThresholdKey = "berserkHpThreshold";
		private static string berserkBonusDamageMultiplierKey = "berserkBonusDamageMultiplier";
		private static string physicalDmgResistanceKey = "physicalDmgResistance";
		private static string magicDmgResistanceKey = "magicDmgResistance";
		private static string poisonDmgResistanceKey = "poisonDmgResistance";
		private static string fireDmgResistanceKey = "fireDmgResistance";
		private static string frostDmgResistanceKey = "frostDmgResistance";
		/// <summary>
		/// The string field keys follow; the same name is used for the dictionary lookup, the
		/// stored value and the reset of each field.
		/// </summary>
		private static string packageNameKey = "packageName";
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
		private static string otherInfoKey = "otherInfo";
		private static string descriptionInfoKey = "descriptionInfo";
		/// <summary>
		/// The list keys name the ten string-list fields. Their Set_ methods, LoadFromSavedData,
		/// the Reset_ methods and ResetAll all build composite keys from these strings.
		/// </summary>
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
	}
}
