/*
 * A shot that, when it hits a spell-targetable entity, applies a damage-over-time instance. The
 * instance is built from the level's damage, duration, interval and stack cap. OnHitEntity is
 * sealed, so subclasses cannot change this.
 */
using Assets.Scripts.InGameModels;
using ZenleRix;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class DpsShoot : SimpleShoot, IHasDpsVisualEffect
    {
        #region FIELDS
        [Header ("IHasDpsVisualEffect")]
        [SerializeField] private Transform dpsVFX;

        protected float dmg;
        protected float interval;
        protected float duration;
        protected int maxStack;

        #endregion

        #region PROPERTIES

        public Transform DpsVFX { get { return dpsVFX; } }

        #endregion

        public override void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
        {
            base.Init(owner, skillCodeName, level, ownerListSkillId);
            dmg = CalcStr(GetScriptableVal(Enums.SkillInputType.Damage), Level - 1);
            duration = CalcStr(GetScriptableVal(Enums.SkillInputType.WorkTime), Level - 1);
            interval = CalcStr(GetScriptableVal(Enums.SkillInputType.SendWaitTime), Level - 1);
            maxStack = (int)CalcStr(GetScriptableVal(Enums.SkillInputType.MaxStack), Level - 1);
        }

        sealed protected override void OnHitEntity(Entity attacked)
        {
            if (attacked.IsTargetableBySpell)
            {
                // time / tics = number of iterations
                var numberOfTics = Mathf.FloorToInt(duration / interval);

                // numberOfTics rounds down. A 5 s duration with a 2 s interval gives 2 tics of dmg
                // each, and the leftover second is dropped.
                var dpsInstance = new Assets.Scripts.InGameModels.DpsInstance(dmg, DamageType, numberOfTics, interval, this, maxStack);
                attacked.ApplyDpsInstance(dpsInstance);
            }
        }
    }
}
