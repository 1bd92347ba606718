/*
 * Holds one expression interpreter, created on first access and shared by every skill's CalcStr
 * calls.
 */
using ZenleRix.ExpressionCalculator;

namespace Core.InGameModels.Skills
{
	public class SkillManager
	{
		private static ExpressionInterpreter<SkillInterpretationData> interpreter;

		public static ExpressionInterpreter<SkillInterpretationData> Interpreter
		{
			get
			{
				if (interpreter == null)
				{
					interpreter = new ExpressionInterpreter<SkillInterpretationData>();
				}

				return interpreter;
			}
		}
	}
}
