using System.Collections.Generic;

namespace Core.InGameModels.Statistics
{
	/// <summary>
	/// A statistic with one base value per key (an attacker's attack, speed and range per attack
	/// type). Boosts are shared by all keys; SetBaseValue switches which base FullValue uses.
	/// </summary>
	public class MultipleBaseStatistic<T> : Statistic
	{
		private readonly Dictionary<T, float> baseValues = new Dictionary<T, float>();

		public MultipleBaseStatistic(float baseValue, T key)
			: base(baseValue)
		{
			baseValues[key] = baseValue;
			CurrentKey = key;
		}

		public T CurrentKey { get; private set; }

		/// <summary>
		/// Keys in the order they were added.
		/// </summary>
		public IEnumerable<T> Keys
		{
			get { return baseValues.Keys; }
		}

		public void AddVariant(float baseValue, T key)
		{
			baseValues[key] = baseValue;
			if (EqualityComparer<T>.Default.Equals(key, CurrentKey))
			{
				SetBaseValue(key);
			}
		}

		/// <summary>
		/// Makes the key's base the current one and recalculates; an unknown key keeps the current
		/// base.
		/// </summary>
		public void SetBaseValue(T key)
		{
			float value;
			if (baseValues.TryGetValue(key, out value))
			{
				CurrentKey = key;
				BaseValue = value;
			}
			Recalculate();
		}

		/// <summary>
		/// The full value the key's base would have with the active boosts; an unknown key uses the
		/// current base.
		/// </summary>
		public float GetFullValueOf(T key)
		{
			float value;
			if (!baseValues.TryGetValue(key, out value))
			{
				value = BaseValue;
			}
			return CalculateFor(value);
		}

		/// <summary>
		/// The key with the highest full value; the first added wins a tie.
		/// </summary>
		public T GetBestKey()
		{
			T best = CurrentKey;
			float bestValue = float.NegativeInfinity;
			foreach (T key in baseValues.Keys)
			{
				float value = GetFullValueOf(key);
				if (value > bestValue)
				{
					bestValue = value;
					best = key;
				}
			}
			return best;
		}
	}
}
