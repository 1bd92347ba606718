/*
 * Serializable copies of the in-memory replay records, one class per kind of recorded event, each
 * holding just a timestamp and that event's payload. Every constructor that takes a record copies
 * its fields into the matching raw class, and the RawInfo base copies the record's time.
 * Parameterless constructors let the classes be created empty when they are not built from a
 * record. RandomPoolChangeRawInfoWrapper converts a whole wrapper of random-pool records in one
 * pass, and the Time property exposes each entry's timestamp through IHasTimeStamp.
 */
using Core.Enums;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utilities.ReplaySystem2.Structures
{
    [Serializable]
    public class SkillWithPosUsageRawInfo : SkillUsageRawInfo
    {
        public Vector3 position;

        public SkillWithPosUsageRawInfo() : base() { }
        public SkillWithPosUsageRawInfo(SkillUsageRecordInfo e) : base(e)
        {
            // The 'as' cast yields null when the record is a plain SkillUsageRecordInfo, so
            // position then keeps its default zero vector instead of throwing.
            var recordWithPos = e as SkillWithPosUsageRecordInfo;
            if (recordWithPos != null)
            {
                position = recordWithPos.position;
            }
        }
    }

    [Serializable]
    public class SkillUsageRawInfo : RawInfo
    {
        public string Name;

        public SkillUsageRawInfo() : base() { }
        public SkillUsageRawInfo(SkillUsageRecordInfo e) : base(e)
        {
            Name = e.Name;
        }
    }

    [Serializable]
    public class MoveTargetPositionChangeRawInfo : RawInfo
    {
        public Vector2 targetXZ;

        public MoveTargetPositionChangeRawInfo() : base() { }
        public MoveTargetPositionChangeRawInfo(MoveTargetPositionChangeRecordInfo e) : base(e)
        {
            targetXZ = e.targetXZ;
        }
    }

    [Serializable]
    public class ForceAttackStateChangeRawInfo : RawInfo
    {
        public bool newValue;

        public ForceAttackStateChangeRawInfo() : base() { }
        public ForceAttackStateChangeRawInfo(ForceAttackStateChangeRecordInfo e) : base(e)
        {
            newValue = e.newValue;
        }
    }

    [Serializable]
    public class AttackTargetChangeRawInfo : RawInfo
    {
        public int newTargetId;
        public int newTargetSourceSpawn;

        public AttackTargetChangeRawInfo() : base() { }
        public AttackTargetChangeRawInfo(AttackTargetChangeRecordInfo e) : base(e)
        {
            newTargetId = e.newTargetId;
            // The field names differ between the two classes: newTargetSourceSpawn receives the
            // record's newTargetSpawnSourceId.
            newTargetSourceSpawn = e.newTargetSpawnSourceId;
        }
    }

    [Serializable]
    public class AttackTypeChangeRawInfo : RawInfo
    {
        public AttackType attackType;

        public AttackTypeChangeRawInfo() : base() { }
        public AttackTypeChangeRawInfo(AttackTypeChangeRecordInfo e) : base(e)
        {
            attackType = e.attackType;
        }
    }

    [Serializable]
    public class EntityLostLifeChangeRawInfo : RawInfo
    {
        public float lostLife;

        public EntityLostLifeChangeRawInfo() : base() { }
        public EntityLostLifeChangeRawInfo(EntityLostLifeChangeRecordInfo e) : base(e)
        {
            lostLife = e.lostLife;
        }
    }

    [Serializable]
    public class EntityStateChangeRawInfo : RawInfo
    {
        public int newState;

        public EntityStateChangeRawInfo() : base() { }
        public EntityStateChangeRawInfo(EntityStateChangeRecordInfo e) : base(e)
        {
            newState = e.newState;
        }

    }

    [Serializable]
    public class EntityOwnerChangeRawInfo : RawInfo
    {
        public bool isOrigin;

        public EntityOwnerChangeRawInfo() : base() { }
        public EntityOwnerChangeRawInfo(EntityOwnerChangeRecordInfo e) : base(e)
        {
            isOrigin = e.isOrigin;
        }
    }

    [Serializable]
    public class RandomPoolChangeRawInfo : RawInfo
    {
        public int[] values;

        public RandomPoolChangeRawInfo() : base() { }
        public RandomPoolChangeRawInfo(RandomPoolChangeRecordInfo element) : base(element)
        {
            // Only the array reference is assigned, so the raw info and the record share one int
            // array and later writes to either are visible through both.
            values = element.values;
        }
    }

    [Serializable]
    public abstract class RawInfo : IHasTimeStamp
    {
        /// <summary>
        /// Seconds taken from the source record's time, which that record stamped from Time.time
        /// when it was created or which a caller set.
        /// </summary>
        public float time;

        public RawInfo() { }
        protected RawInfo(RecordInfo recordInfo)
        {
            // The base constructor runs before each subclass body, so time is set before any
            // payload field is copied.
            time = recordInfo.time;
        }

        /// <summary>
        /// Read-only accessor that satisfies IHasTimeStamp by returning the serialized time field.
        /// </summary>
        public float Time => time;
    }

    [Serializable]
    public class RandomPoolChangeRawInfoWrapper
    {
        [HideInInspector] public string Name;
        public List<RandomPoolChangeRawInfo> changeList;
        public RandomPoolDataType type;

        public RandomPoolChangeRawInfoWrapper()
        {

        }
        /// <summary>
        /// Copies type and Name, then builds a fresh list holding one raw entry per record, in the
        /// records' original order; a null changeList on the source would throw
        /// NullReferenceException in the loop.
        /// </summary>
        public RandomPoolChangeRawInfoWrapper(RandomPoolChangeRecordInfoWrapper e)
        {
            type = e.type;
            Name = e.Name;
            changeList = new List<RandomPoolChangeRawInfo>();
            foreach (var element in e.changeList)
            {
                changeList.Add(new RandomPoolChangeRawInfo(element));
            }
        }
    }

    /// <summary>
    /// Plain serializable data with no constructor from a record; chestSkinName is hidden in the
    /// Unity inspector but is still serialized.
    /// </summary>
    [Serializable]
    public class ChestInfo
    {
        [HideInInspector] public string chestSkinName;
        public int slotIndex;
        public bool isProtected;
    }
}
