/*
 * Mutable, in-memory event records gathered while a game runs, before conversion into the
 * serializable RawInfo classes. Each record's time is stamped from Unity's Time.time when the
 * record is constructed, so a caller that needs a different time must overwrite the field
 * afterwards. RandomPoolChangeRecordInfoWrapper groups the changes of one random pool type under
 * its enum name. StaticClassRecordInfo is a lazily created shared instance that holds only the
 * latest snapshot of randomizer tabs.
 */
using Core.Enums;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utilities.ReplaySystem2.Structures
{
    public class SkillWithPosUsageRecordInfo : SkillUsageRecordInfo
    {
        public Vector3 position;
        public SkillWithPosUsageRecordInfo()
        {
        }
    }

    public class SkillUsageRecordInfo : RecordInfo
    {
        public string Name;
        public SkillUsageRecordInfo()
        {

        }
    }

    public class EntityStateChangeRecordInfo : RecordInfo
    {
        public int newState;

        public EntityStateChangeRecordInfo() { }
    }

    public class EntityOwnerChangeRecordInfo : RecordInfo
    {
        public bool isOrigin;

        public EntityOwnerChangeRecordInfo() { }
    }

    public class EntityLostLifeChangeRecordInfo : RecordInfo
    {
        public float lostLife;
        public EntityLostLifeChangeRecordInfo() { }
    }

    public class EntityLifeRegenChangeRecordInfo : RecordInfo
    {
        public float lifeRegen;
        public EntityLifeRegenChangeRecordInfo() { }
    }

    public class RandomPoolChangeRecordInfo : RecordInfo
    {
        public int[] values;
        public RandomPoolChangeRecordInfo() { }
    }

    public class RandomPoolChangeRecordInfoWrapper
    {
        [HideInInspector] public string Name;
        [HideInInspector] public RandomPoolDataType type;

        public List<RandomPoolChangeRecordInfo> changeList;

        public RandomPoolChangeRecordInfoWrapper(RandomPoolDataType type)
        {
            this.type = type;
            // Name is the enum member's name as text, so it always matches type for the wrapper it
            // was built with.
            Name = type.ToString();
            changeList = new List<RandomPoolChangeRecordInfo>();
        }
    }

    public class MoveTargetPositionChangeRecordInfo : RecordInfo
    {
        public Vector2 targetXZ;
        public MoveTargetPositionChangeRecordInfo() { }
    }

    public class ForceAttackStateChangeRecordInfo : RecordInfo
    {
        public bool newValue;
        public ForceAttackStateChangeRecordInfo() { }
    }

    public class AttackTargetChangeRecordInfo : RecordInfo
    {
        public int newTargetId;
        public int newTargetSpawnSourceId;
        public AttackTargetChangeRecordInfo() { }
    }

    public class AttackTypeChangeRecordInfo : RecordInfo
    {
        public AttackType attackType;
        public AttackTypeChangeRecordInfo() { }
    }

    public class RandomizerRefreshTabRecordInfo : RecordInfo
    {
        public float[] tabs;
        public RandomizerRefreshTabRecordInfo() { }
    }

    public abstract class RecordInfo
    {
        public float time;
        protected RecordInfo()
        {
            // Time.time holds Unity's seconds since the game started and stays the same within a
            // frame, so records created in one frame share one timestamp.
            time = Time.time;
        }

    }
    
    public class StaticClassRecordInfo
    {
        private static StaticClassRecordInfo staticClassRawInfoInstance;
        public RandomizerRefreshTabRecordInfo randomizerRefreshTabInfo;

        public StaticClassRecordInfo() { }
        public static StaticClassRecordInfo Instance
        {
            get
            {
                // The instance is created on first access, and every later access returns that
                // same object.
                if (staticClassRawInfoInstance == null)
                {
                    staticClassRawInfoInstance = new StaticClassRecordInfo();
                }

                return staticClassRawInfoInstance;
            }
        }

        /// <summary>
        /// Snap RandomTab's in Randomizer
        /// </summary>
        public void RandomTabSnap(float[] newValues, float t = 0f)
        {
            // A new record is created on each call, replacing the previous snapshot, so only the
            // latest tabs are kept.
            randomizerRefreshTabInfo = new RandomizerRefreshTabRecordInfo();
            // The caller's array is stored by reference, not copied.
            randomizerRefreshTabInfo.tabs = newValues;
            // This overwrites the Time.time stamp set by the base constructor; when t is omitted,
            // the snapshot time becomes 0.
            randomizerRefreshTabInfo.time = t;
        }
    }
}
