/*
 * Wraps a skill so that interpreter calculations are evaluated against it.
 */
using ZenleRix.ExpressionCalculator;

namespace Core.InGameModels.Skills
{
	public class SkillInterpretationData : IInterpretationData
	{
		public Skill skill;

		public SkillInterpretationData(Skill skill)
		{
			this.skill = skill;
		}
	}
}
