using System.Collections.Generic;
using Core.InGameModels;

namespace Assets.Scripts.Utilities.ReplaySystem2.Structures
{
    /// <summary>
    /// Per-player container splitting entities by how a recorded target is referenced: static ones
    /// by entity id, dynamic ones by sub-id plus spawn source id.
    /// </summary>
    public class PlayerRecordLiveData
    {
        public Dictionary<Entity, EntityRecordLiveData> staticEntity; // entities but does not has spawnSource, use entity to reference it.
        public Dictionary<Entity, EntityRecordLiveData> dynamicEntitiesWithSpawnSource; // there a having spawn source ! use spawn source to reference it
        public Player player;

        public PlayerRecordLiveData(Player p)
        {
            player = p;
            staticEntity = new Dictionary<Entity, EntityRecordLiveData>();
            dynamicEntitiesWithSpawnSource = new Dictionary<Entity, EntityRecordLiveData>();
        }

        /// <summary>
        /// Applies the same time shift to every entity of this player so all records share one
        /// start time.
        /// </summary>
        public void SetTimeMark(float timeMark)
        {
            // static entity
            foreach (var entityData in staticEntity.Values)
            {
                entityData.SetTimeMark(timeMark);
            }
            // dynamic entity
            foreach (var entityData in dynamicEntitiesWithSpawnSource.Values)
            {
                entityData.SetTimeMark(timeMark);
            }
        }
    }
}
