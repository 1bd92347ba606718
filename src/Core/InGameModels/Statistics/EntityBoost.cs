using Core.InGameModels.Skills;

namespace Core.InGameModels.Statistics
{
	/// <summary>
	/// A change to one statistic of an entity for a time. Flat boosts add Value, Percent boosts add
	/// Value times the statistic's base. Boosts that share a stack key (a skill's precomputed hash
	/// code, or a MultiSourceStackableBoostId) stack on one statistic up to MaxStack; a key of -1
	/// stacks without limit.
	/// </summary>
	public class EntityBoost
	{
		public const int NoStackKey = -1;

		public readonly BoostType type;

		public EntityBoost(float value, bool isPositive, BoostType type, float duration, SkillOwner owner, Skill skill, string name = null, int stackKey = NoStackKey, int maxStack = 1)
			: this(value, isPositive, BoostValueType.Flat, type, duration, owner, skill, name, stackKey, maxStack)
		{
		}

		/// <summary>
		/// The boost runs out duration seconds after it is made; an infinite duration never runs
		/// out.
		/// </summary>
		public EntityBoost(float value, bool isPositive, BoostValueType valueType, BoostType type, float duration, SkillOwner owner, Skill skill, string name = null, int stackKey = NoStackKey, int maxStack = 1)
		{
			Value = value;
			IsPositive = isPositive;
			ValueType = valueType;
			this.type = type;
			Duration = duration;
			Owner = owner;
			Skill = skill;
			Name = name;
			StackKey = stackKey;
			MaxStack = maxStack;
			DeactivationTime = UnityEngine.Time.time + duration;
		}

		public float Value { get; private set; }

		/// <summary>
		/// True for a buff, false for a debuff such as a slow or a stun.
		/// </summary>
		public bool IsPositive { get; private set; }

		public BoostValueType ValueType { get; private set; }

		public float Duration { get; private set; }

		/// <summary>
		/// Game time at which the statistic drops the boost; set to minus infinity on removal.
		/// </summary>
		public float DeactivationTime { get; set; }

		public SkillOwner Owner { get; private set; }

		public Skill Skill { get; private set; }

		public string Name { get; private set; }

		public int StackKey { get; private set; }

		/// <summary>
		/// How many boosts with this stack key one statistic keeps at once; below 1 counts as 1.
		/// </summary>
		public int MaxStack { get; private set; }

		public bool IsExpired
		{
			get { return DeactivationTime <= UnityEngine.Time.time; }
		}

		public override string ToString()
		{
			return Name + "[" + type + " " + Value + (ValueType == BoostValueType.Percent ? "%" : "") + "]";
		}
	}
}
