namespace ZenleRix.ExpressionCalculator
{
	/// <summary>
	/// Parameter token registered under each TriggerConditionParameterType name: the matched text
	/// is that name, so it reads back as the enum value.
	/// </summary>
	class MatchedTriggerConditionParameter : TriggerConditionParameter
	{
		private readonly TriggerConditionParameterType parameterType;

		public MatchedTriggerConditionParameter(string value, IInterpretationData data) : base(value, data)
		{
			parameterType = (TriggerConditionParameterType)System.Enum.Parse(typeof(TriggerConditionParameterType), value);
		}

		public override TriggerConditionParameterType Value
		{
			get { return parameterType; }
		}
	}
}
