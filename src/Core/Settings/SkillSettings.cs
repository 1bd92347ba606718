using System;
using Core.InitData;
using UnityEngine;

namespace Core.Settings
{
    [Serializable]
    public class SkillSettings
    {
        [StringSelection(StringSelectionType.UsabeSkillCodeName)]
        public string skillCodeName;

        /// <summary>
        /// Fixed card count constant for gameplay.
        /// </summary>
        public const int gameplayCardCount = 10000000;

        /// <summary>
        /// Store all permanent upgrades for skill (dmg value, cooldown etc.)
        /// Usage dif cards should be EntitySetting
        /// upgrade will be realised as level
        /// </summary>
        public int level = 1;

        /// <summary>
        /// Parameterless constructor that Unity serialization relies on.
        /// </summary>
        public SkillSettings()
        {
        }

        public SkillSettings(string codeName)
        {
            skillCodeName = codeName;
        }
    }
}
