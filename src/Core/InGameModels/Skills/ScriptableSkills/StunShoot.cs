/*
 * Declares a distinct shooting skill type with SimpleShoot's behaviour unchanged.
 */
using Core.InGameModels;
using Core.InGameModels.Skills.ScriptableSkills;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
	public class StunShoot : SimpleShoot
	{
	}
}
