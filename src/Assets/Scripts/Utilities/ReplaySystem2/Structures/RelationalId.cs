using System;

namespace Assets.Scripts.Utilities.ReplaySystem2.Structures
{
    /// <summary>
    /// Save relational Id for a entity , source spawn can be -1 means its not planted/spawned by
    /// </summary>
    [Serializable]
    public class RelationalId
    {
        /// <summary>
        /// -1 means the entity was not spawned by another entity.
        /// </summary>
        public int sourceSpawnId; // for target entity, when they belong to a spawned entity , reference as that entity sub-Id
        public int id; // for target entity, when they belong to a spawned entity , reference as that entity sub-Id, if not , use entity.id to reference it.

        public RelationalId() { }
    }
}
