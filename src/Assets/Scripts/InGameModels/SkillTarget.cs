/*
 * Wraps a skill with an optional target position and an optional callback; Activate casts the
 * skill at that position and passes the skill and its success flag to the callback.
 */
using System;
using UnityEngine;
using Core.InGameModels.Skills;

namespace Assets.Scripts.InGameModels 
{
    /// <summary>
    /// Represents a skill activation with an optional target position and an after-cast callback
    /// </summary>
    public class SkillTarget 
    {
        public Skill Skill { get; private set; }
        
        private Vector3? pos;
        private Action<Skill, bool> afterCast;

        public SkillTarget(Skill skill, Vector3? pos, Action<Skill, bool> afterCast = null) 
        {
            this.Skill = skill;
            this.pos = pos;
            this.afterCast = afterCast;
        }

        internal bool Activate()
        {
            bool success = Skill.Activate(pos);

            if (afterCast != null)
            {
                afterCast(Skill, success);
                // Clearing the callback makes it fire at most once, even if Activate is called
                // again on the same instance.
                afterCast = null;
            }

            return success;
        }
    }
}
