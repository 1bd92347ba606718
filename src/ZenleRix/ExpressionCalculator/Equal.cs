namespace ZenleRix.ExpressionCalculator
{
	/// <summary>
	/// "==" of the trigger condition language; a comparison, so it binds like the other
	/// comparisons (6) and yields 1 or 0.
	/// </summary>
	class Equal : TriggerConditionOperator
	{
		public Equal(string value, IInterpretationData data) : base(value, data)
		{
		}

		public override TriggerConditionOperatorType Type
		{
			get
			{ return TriggerConditionOperatorType.Equal; }
		}

		public override int Precedence
		{
			get { return 6; }
		}

		public override float Calculate(float left, float right)
		{
			return left == right ? 1.0f : 0.0f;
		}
	}
}
