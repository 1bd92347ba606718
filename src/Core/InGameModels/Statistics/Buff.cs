/*
 * Buffs change parameters by flat and proportional amounts scaled by stack strength. A Buff copies
 * its init data and applies each modificator to the matching parameters in TakeEffectOneShot.
 * RemoveEffectOneShot subtracts the same amounts. AddStack raises the count only for stackable
 * buffs and always restarts the timer.
 */
using System.Collections.Generic;

namespace Core.InGameModels.Statistics
{
	public class BuffInitData
	{
		public string name;
		public BuffType type;
		public IEnumerable<ParameterModificator> targetTypes;
		public float duration;
		public bool isContinous;
		public bool isStackable;
	}

	public class ParameterModificator
	{
		public ParameterType type;
		public float additiveValue;
		public float additiveProcent;

		public ParameterModificator(ParameterType type, float additiveValue = 0, float coefficient = 0)
		{
			this.type = type;
			this.additiveValue = additiveValue;
			// The coefficient argument is stored as the proportional bonus.
			this.additiveProcent = coefficient;
		}
	}

	public abstract class Buff
	{
		public string Name;

		protected virtual float StackStrength
		{
			get { return StackCount; }
		}

		protected float Duration { get; set; }


		public Buff(Entity source, Entity target, BuffInitData data)
		{
			Source = source;
			Target = target;
			StackCount = 1;
			IsStarted = false;
			Name = data.name;

			Type = data.type;
			// The modificators are copied into a set. ParameterModificator does not override
			// equality, so only the very same instance is merged.
			TargetTypes = new HashSet<ParameterModificator>(data.targetTypes);
			Duration = data.duration;
			IsContinuos = data.isContinous;
			IsStackable = data.isStackable;
		}

		public int StackCount { get; protected set; }
		public HashSet<ParameterModificator> TargetTypes { get; private set; }
		public Entity Source { get; private set; }
		public Entity Target { get; private set; }
		public float EndTime { get; private set; }
		public bool IsStarted { get; private set; }
		public BuffType Type { get; protected set; }
		public bool IsContinuos { get; protected set; }
		public bool IsStackable { get; protected set; }

		public virtual void AddStack(int additiveStackAmount, float currentTime)
		{
			if (IsStackable)
			{
				StackCount += additiveStackAmount;
			}

			// Every call restarts the timer, stackable or not: a duration of 4 at time 10 gives an
			// EndTime of 14.
			EndTime = currentTime + Duration;
		}

		public virtual void TakeEffectOneShot(Dictionary<ParameterType, Parameter> parameters)
		{
			IsStarted = true;
			foreach (ParameterModificator param in TargetTypes)
			{
				Parameter p = null;
				// Parameters missing from the dictionary are skipped here.
				if (parameters.TryGetValue(param.type, out p))
				{
					p.Modify(param.additiveValue * StackStrength, param.additiveProcent * StackStrength);
				}
			}
		}

		/// <summary>
		/// This cancels TakeEffectOneShot only if StackStrength is unchanged between the two calls.
		/// A value of 5 at 2 stacks adds 10, but removing at 3 stacks subtracts 15.
		/// </summary>
		public virtual void RemoveEffectOneShot(Dictionary<ParameterType, Parameter> parameters)
		{
			IsStarted = false;
			foreach (ParameterModificator param in TargetTypes)
			{
				// Removal subtracts the full stacked strength and indexes the dictionary directly, so
				// a missing type throws.
				parameters[param.type].Modify(-param.additiveValue * StackStrength, -param.additiveProcent * StackStrength);
			}
		}
	}
}
