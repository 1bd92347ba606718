namespace ZenleRix.ExpressionCalculator
{
	/// <summary>
	/// Operand of a trigger condition that names a user value (Level, Wins, ...) instead of a
	/// number; the parser turns it into a TriggerCondition leaf with that parameterType.
	/// </summary>
	abstract class TriggerConditionParameter : ExpressionToken
	{
		public TriggerConditionParameter(string value, IInterpretationData data) : base(value, data)
		{
		}

		public abstract TriggerConditionParameterType Value { get; }
	}
}
