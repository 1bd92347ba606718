using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InGameModels.Skills;

namespace Core.InitData
{
	/// <summary>
	/// Definition of a skill from the init data. Per-level lists (coolDown, usageCost) are indexed
	/// by level minus one; each skill input holds a formula or value per level, separated by ';'.
	/// </summary>
	[Serializable]
	public class SkillInitData
	{
		public string skillCodeName;
		public string skillName;
		public string packageName;
		public string description;
		public Rarity rarity;
		public SkillCategory category;
		public SkillUsageType usageType;
		public DamageType damageType;
		public bool isPlayerUsable;
		public List<float> coolDown = new List<float>();
		public List<float> usageCost = new List<float>();
		public List<SkillInput> skillInputs = new List<SkillInput>();

		/// <summary>
		/// The input's value: the whole string for a negative level index, else its ';' entry for
		/// the level index (0 is level 1), the last entry standing for higher levels. A skill
		/// without the input gives "0", as Skill does.
		/// </summary>
		public string GetScriptableVal(SkillInputType type, int levelIndex = -1)
		{
			string value;
			return TryGetScriptableVal(type, levelIndex, out value) ? value : "0";
		}

		/// <summary>
		/// False when the skill has no such input or its value is empty.
		/// </summary>
		public bool TryGetScriptableVal(SkillInputType type, int levelIndex, out string value)
		{
			value = null;
			if (skillInputs == null)
			{
				return false;
			}

			SkillInput input = null;
			// The last entry of a type wins, as in Skill's input dictionary.
			for (int i = 0; i < skillInputs.Count; i++)
			{
				if (skillInputs[i] != null && skillInputs[i].type == type)
				{
					input = skillInputs[i];
				}
			}
			if (input == null || string.IsNullOrEmpty(input.input))
			{
				return false;
			}

			if (levelIndex < 0)
			{
				value = input.input;
				return true;
			}

			string[] parts = input.input.Split(';');
			value = parts[Math.Min(levelIndex, parts.Length - 1)].Trim();
			return value.Length > 0;
		}
	}
}
