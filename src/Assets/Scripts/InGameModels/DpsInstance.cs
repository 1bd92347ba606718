/*
 * Tracks damage over time. DamageInstance is a plain record of an amount, a damage type and
 * attribute flags. DpsInstance holds one such record and, each time ConsumeDmgInstance is called,
 * hands out a copy scaled by the current stack and counts down its remaining ticks. Callers are
 * expected to check CanDealDmage first, because ConsumeDmgInstance does not check the interval or
 * the count itself. Equality and hashing use team, skill code name, damage type, attributes,
 * interval and maxStack, but not value, remaining count or stack. A repeat application of the same
 * skill by the same team therefore compares equal to the existing one and can be merged with
 * Stack.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using Core.InGameModels.Skills;
using UnityEngine;

namespace Assets.Scripts.InGameModels
{
    public struct DamageInstance
    {
        public DamageType type;
        public float value;
        public DamageAttribute attribute;

        public DamageInstance(float value, DamageType type, DamageAttribute attribute = DamageAttribute.None)
        {
            this.value = value;
            this.type = type;
            this.attribute = attribute;
        }
    }

    public class DpsInstance
    {
        private DamageInstance originDmgInstance;
        private int stack;

        private float interval;
        private float instanceCount; //  control how many times display the effect

        private float lastDealDamageTime;
        private Skill source;
        private int maxStack;

        public DpsInstance(float value, DamageType type, int instanceCount, float interval, Skill source, int maxStack = 1)
        {
            // Every damage-over-time hit is flagged both Undodgable and OverTime, whatever the
            // caller passes.
            this.originDmgInstance = new DamageInstance(value, type, DamageAttribute.Undodgable | DamageAttribute.OverTime);
            this.source = source;
            this.instanceCount = instanceCount;
            this.interval = interval;
            // With -1 the first tick is ready at once: for an interval of 0.5 the check is
            // Time.time > -0.5, which already holds at time 0.
            this.lastDealDamageTime = -1f;
            this.stack = 1;
            this.maxStack = maxStack;
        }

        public SkillOwner Attacker { get { return source.Owner; } }

        public Skill Source { get { return source; } }

        public bool IsValid { get { return instanceCount > 0; } }

        public bool CanDealDmage { get { return instanceCount > 0 && Time.time > lastDealDamageTime + interval; } }

        public DamageInstance ConsumeDmgInstance()
        {
            instanceCount--;
            lastDealDamageTime = Time.time;
            // The base value is multiplied by the stack count, so a base of 10 with a stack of 3
            // deals 30. The stored base value itself is never changed.
            return new DamageInstance(originDmgInstance.value * stack, originDmgInstance.type, originDmgInstance.attribute);
        }

        public void Stack(DpsInstance other)
        {
            // The base damage and remaining ticks are replaced by the newer application's, and the
            // multiplier grows by one but is capped. With maxStack 3, a stack of 3 stays at 3.
            originDmgInstance = other.originDmgInstance;
            instanceCount = other.instanceCount;
            stack = Mathf.Min(maxStack, stack + 1);
        }

        /// <summary>
        /// The hash uses exactly the fields that == compares, so instances that compare equal also
        /// hash equal.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 23 + source.Owner.Team.GetHashCode();
            hash = hash * 23 + source.SkillCodeName.GetHashCode();
            hash = hash * 23 + originDmgInstance.type.GetHashCode();
            hash = hash * 23 + originDmgInstance.attribute.GetHashCode();
            hash = hash * 23 + interval.GetHashCode();
            hash = hash * 23 + maxStack.GetHashCode();
            return hash;
        }
        public override bool Equals(object obj)
        {
            return this == obj as DpsInstance;
        }

        public static bool operator ==(DpsInstance obj1, DpsInstance obj2)
        {
            // Two nulls are equal, and a null is never equal to a non-null instance.
            if (System.Object.ReferenceEquals(null, obj1)) return System.Object.ReferenceEquals(null, obj2);
            if (System.Object.ReferenceEquals(null, obj2)) return System.Object.ReferenceEquals(null, obj1);

            return obj1.source.Owner.Team == obj2.source.Owner.Team &&
                obj1.source.SkillCodeName == obj2.source.SkillCodeName &&
                obj1.originDmgInstance.type == obj2.originDmgInstance.type &&
                obj1.originDmgInstance.attribute == obj2.originDmgInstance.attribute &&
                obj1.interval == obj2.interval &&
                obj1.maxStack == obj2.maxStack;
        }

        public static bool operator !=(DpsInstance obj1, DpsInstance obj2)
        {
            return !(obj1 == obj2);
        }
    }
}
