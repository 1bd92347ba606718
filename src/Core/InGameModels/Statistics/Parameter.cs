/*
 * A number with a base value plus accumulated flat and proportional bonuses. Reset clears the
 * bonuses and keeps the base.
 */
namespace Core.InGameModels.Statistics
{
	public class Parameter
	{
		private float additiveBonus;
		private float procentBonus;

		public Parameter()
		: this(0)
		{
		}

		public Parameter(float _baseValue)
		{
			BaseValue = _baseValue;
			additiveBonus = 0;
			procentBonus = 0;
		}

		/// <summary>
		/// Example: base 100, flat bonus 10 and proportional bonus 0.2 give 100 + 10 + 20 = 130.
		/// </summary>
		public float FullValue => (BaseValue + additiveBonus + BaseValue * procentBonus);

		public float BaseValue { get; private set; }

		public void SetBaseValue(float v)
		{
			BaseValue = v;
		}

		public void Modify(float _addiveValue, float _procent)
		{
			additiveBonus += _addiveValue;
			procentBonus += _procent;
		}

		public void Reset()
		{
			additiveBonus = 0f;
			procentBonus = 0f;
		}
	}
}
