using System.Collections.Generic;
using Core.Delegates;
using Core.InGameModels.Skills;

namespace Core.InGameModels.Statistics
{
	/// <summary>
	/// A value of an entity (life, armor, speed...) with the boosts that change it. FullValue is
	/// base + sum of flat boosts + base * sum of percent boosts: base 4 with +1 flat and a -0.5
	/// percent slow gives 4 + 1 - 2 = 3. Every recalculation raises onBoostRecalculated with the
	/// old and the new full value, even when they are equal.
	/// </summary>
	public class Statistic
	{
		private readonly List<EntityBoost> boosts = new List<EntityBoost>();
		private float fullValue;

		public event OnBoostRecalculate onBoostRecalculated;

		public Statistic(float baseValue)
		{
			BaseValue = baseValue;
			fullValue = baseValue;
		}

		public float BaseValue { get; protected set; }

		public float FullValue
		{
			get { return fullValue; }
		}

		/// <summary>
		/// Active boosts, oldest first.
		/// </summary>
		public List<EntityBoost> Boosts
		{
			get { return boosts; }
		}

		/// <summary>
		/// Skill of the newest active boost, or null without boosts.
		/// </summary>
		public Skill LastBoostSkillSource
		{
			get { return boosts.Count == 0 ? null : boosts[boosts.Count - 1].Skill; }
		}

		/// <summary>
		/// A boost with a stack key replaces the oldest boosts of that key once MaxStack of them
		/// are active, so reapplying a capped boost refreshes it instead of adding to it.
		/// </summary>
		public void AddBoost(EntityBoost boost)
		{
			if (boost.StackKey != EntityBoost.NoStackKey)
			{
				int cap = boost.MaxStack < 1 ? 1 : boost.MaxStack;
				int count = 0;
				for (int i = 0; i < boosts.Count; i++)
				{
					if (boosts[i].StackKey == boost.StackKey)
					{
						count++;
					}
				}

				for (int i = 0; i < boosts.Count && count >= cap; )
				{
					if (boosts[i].StackKey == boost.StackKey)
					{
						boosts.RemoveAt(i);
						count--;
					}
					else
					{
						i++;
					}
				}
			}

			boosts.Add(boost);
			Recalculate();
		}

		public void RemoveBoost(EntityBoost boost)
		{
			if (boosts.Remove(boost))
			{
				Recalculate();
			}
		}

		public void ResetBoost()
		{
			boosts.Clear();
			Recalculate();
		}

		/// <summary>
		/// Drops the boosts whose time has run out; called every frame by the entity.
		/// </summary>
		public void BoostCheck()
		{
			if (boosts.RemoveAll(b => b.IsExpired) > 0)
			{
				Recalculate();
			}
		}

		protected void Recalculate()
		{
			float old = fullValue;
			fullValue = CalculateFor(BaseValue);
			if (onBoostRecalculated != null)
			{
				onBoostRecalculated(this, old, fullValue);
			}
		}

		/// <summary>
		/// The full value the active boosts give for the given base.
		/// </summary>
		protected float CalculateFor(float baseValue)
		{
			float flat = 0f;
			float percent = 0f;
			for (int i = 0; i < boosts.Count; i++)
			{
				EntityBoost boost = boosts[i];
				if (boost.ValueType == BoostValueType.Percent)
				{
					percent += boost.Value;
				}
				else
				{
					flat += boost.Value;
				}
			}

			return baseValue + flat + baseValue * percent;
		}

		public override string ToString()
		{
			return FullValue + " (base " + BaseValue + ", " + boosts.Count + " boosts)";
		}
	}
}
