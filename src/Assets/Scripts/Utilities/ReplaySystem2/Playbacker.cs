/*
 * Replays a recorded match by attaching recorded per-entity playback data to live game entities
 * and advancing them all against a shared elapsed-time clock. The constructor indexes every
 * player's recorded entities, and a static player event hands over the entities created at game
 * start. Entities spawned later by other entities are matched through their spawn source id and
 * sub id; matches not yet possible are queued and retried on each Step. Prepare must run before
 * Step because it sets the time origin, and StopAndRemoveEvents ends playback and removes the
 * event handlers.
 */
using System.Collections.Generic;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using Core.InGameModels;
using Core.Models;
using UnityEngine;

namespace Assets.Scripts.Utilities.ReplaySystem2
{
    public class Playbacker
    {
        public ReplayData data;

        /// <summary>
        /// Holds every entity that gets Playback calls in Step, whether or not its playback data
        /// has been attached yet.
        /// </summary>
        public Dictionary<int, Entity> entityLiveMap; // entityId -> entity
        /// <summary>
        /// Keyed by relational id; when several players record the same id, the player listed later
        /// in data.players wins.
        /// </summary>
        public Dictionary<int, EntityRecordRawData> staticEntityPlaybackDataMap; // entityId -> playback data
        /// <summary>
        /// Entities spawned during play are found by the id of the entity that spawned them, then
        /// by the sub id that spawner reported.
        /// </summary>
        public Dictionary<int, Dictionary<int, EntityRecordRawData>> dynamicEntityPlaybackDataMap; // sourceId -> (subId -> playback data)

        public StaticClassInfoContainer staticClassInfo;

        public Player[] players;

        public float playbackFreq = 0.05f;
        private float playbackTimer;
        private List<DelayedOnSpawnAnotherEntity> delayedOnSpawnAnotherEntityList;
        private List<int> delayedOnSpawnAnotherEntityListRemovalIndex;


        /// <summary>
        /// Builds both lookup maps up front, then listens for game-start entity creation; the
        /// subscription is static, so it stays until StopAndRemoveEvents.
        /// </summary>
        public Playbacker(ReplayData data)
        {
            this.data = data;
            staticClassInfo = new StaticClassInfoContainer(data.staticClassInfo);

            entityLiveMap = new Dictionary<int, Entity>();
            staticEntityPlaybackDataMap = new Dictionary<int, EntityRecordRawData>();
            dynamicEntityPlaybackDataMap = new Dictionary<int, Dictionary<int, EntityRecordRawData>>();

            delayedOnSpawnAnotherEntityList = new List<DelayedOnSpawnAnotherEntity>();
            delayedOnSpawnAnotherEntityListRemovalIndex = new List<int>();

            foreach (var player in data.players)
            {
                FillStaticMap(staticEntityPlaybackDataMap, player.staticEntityList);
                FillStaticMap(staticEntityPlaybackDataMap, player.staticAttackerList);
                FillStaticMap(staticEntityPlaybackDataMap, player.staticTrapList);
                FillStaticMap(staticEntityPlaybackDataMap, player.staticMoverList);

                FillDynamicDataMap(dynamicEntityPlaybackDataMap, player.dynamicEntityList);
                FillDynamicDataMap(dynamicEntityPlaybackDataMap, player.dynamicAttackerList);
                FillDynamicDataMap(dynamicEntityPlaybackDataMap, player.dynamicMoverList);
            }

            Player.onStartGameInitEntities += OnStartGameInitEntites;
        }

        /// <summary>
        /// Groups records by relationalId.sourceSpawnId, creating the inner map on first sight of a
        /// source; a repeated id under the same source overwrites the earlier record.
        /// </summary>
        private void FillDynamicDataMap<T>(Dictionary<int, Dictionary<int, EntityRecordRawData>> map, List<T> dynamicEntityList)
            where T : EntityRecordRawData
        {
            foreach (var entityRawData in dynamicEntityList)
            {
                var id = entityRawData.relationalId.id;
                var sourceId = entityRawData.relationalId.sourceSpawnId;

                Dictionary<int, EntityRecordRawData> subMap;
                if (!dynamicEntityPlaybackDataMap.TryGetValue(sourceId, out subMap))
                {
                    var newDic = new Dictionary<int, EntityRecordRawData>();
                    dynamicEntityPlaybackDataMap[sourceId] = newDic;
                    subMap = newDic;
                }
                subMap[id] = entityRawData;
            }
        }

        private void FillStaticMap<T>(Dictionary<int, EntityRecordRawData> map, List<T> staticEntityList) where T : EntityRecordRawData
        {
            foreach (var entityRawData in staticEntityList)
            {
                map[entityRawData.relationalId.id] = entityRawData;
            }
        }

        #region PlaybackEvents

        /// <summary>
        /// A failure for one entity is logged and the loop moves on to the rest of the list.
        /// Because SetPlaybackData runs first, an entity whose id is absent from the static map
        /// throws before it reaches entityLiveMap and so is never played back.
        /// </summary>
        private void OnStartGameInitEntites(Player player, List<Entity> list)
        {
            PlayerRecordRawData playerRawData = null;
            foreach (var recordRawData in data.players)
            {
                if (recordRawData.team == player.Team)
                {
                    playerRawData = recordRawData;
                }
            }

            foreach (var entity in list)
            {
                try
                {
                    entity.SetPlaybackData(staticEntityPlaybackDataMap[entity.Id]);
                    entityLiveMap[entity.Id] = entity;
                    // Removing before adding keeps exactly one subscription, even if the same
                    // entity arrives twice.
                    entity.onSpawnAnotherEntity -= OnSpawnAnotherEntity;
                    entity.onSpawnAnotherEntity += OnSpawnAnotherEntity;
                }
                catch (System.NullReferenceException e)
                {
                    this.LogError("Entity in list is null");
                }
                catch (System.Exception e)
                {
                    EntityRecordRawData playbackData;
                    staticEntityPlaybackDataMap.TryGetValue(entity.Id, out playbackData);
                    // TryGetValue is used here because the indexer is what may have thrown in the
                    // first place.
                    this.LogError("{0}\nEntity :{1}, PlaybackDataMap[entity.Id] :{2}", e.Message, entity.name, playbackData != null ? playbackData.Name : "null");
                }
            }
        }

        /// <summary>
        /// The new entity joins the live map before any lookup, so it is stepped even while its
        /// data is still missing. When no record exists for the source or sub id, or attaching it
        /// fails, the spawn is queued for retry in Step.
        /// </summary>
        private void OnSpawnAnotherEntity(Entity newEntity, Entity spawnSource, int subId)
        {
            entityLiveMap[newEntity.Id] = newEntity;

            if (!dynamicEntityPlaybackDataMap.ContainsKey(spawnSource.Id))
            {
                delayedOnSpawnAnotherEntityList.Add(new DelayedOnSpawnAnotherEntity(newEntity, spawnSource, subId));
                return;
            }
            if (!dynamicEntityPlaybackDataMap[spawnSource.Id].ContainsKey(subId))
            {
                delayedOnSpawnAnotherEntityList.Add(new DelayedOnSpawnAnotherEntity(newEntity, spawnSource, subId));
                return;
            }

            try
            {
                newEntity.SetPlaybackData(dynamicEntityPlaybackDataMap[spawnSource.Id][subId]);
                newEntity.onSpawnAnotherEntity -= OnSpawnAnotherEntity;
                newEntity.onSpawnAnotherEntity += OnSpawnAnotherEntity;
            }
            catch (System.Exception e)
            {
                this.LogError("{0}\nEntity :{1}, PlaybackDataMap[entity.Id] :{2}",
                    e.Message, newEntity.name, dynamicEntityPlaybackDataMap[spawnSource.Id][subId].Name);
                delayedOnSpawnAnotherEntityList.Add(new DelayedOnSpawnAnotherEntity(newEntity, spawnSource, subId));
            }
        }

        /// <summary>
        /// Holds the three arguments of a spawn event so the match can be retried on a later Step.
        /// </summary>
        public class DelayedOnSpawnAnotherEntity
        {
            public Entity newEntity;
            public Entity spawnSource;
            public int subId;

            public DelayedOnSpawnAnotherEntity(Entity newEntity, Entity spawnSource, int subId)
            {
                this.newEntity = newEntity;
                this.spawnSource = spawnSource;
                this.subId = subId;
            }
        }

        /// <summary>
        /// Retry form of OnSpawnAnotherEntity: it returns true once data is attached, which lets
        /// Step drop the entry, and false to keep it queued. Writing to the live map again has no
        /// further effect.
        /// </summary>
        private bool OnDelaySpawnAnotherEntity(Entity newEntity, Entity spawnSource, int subId)
        {
            entityLiveMap[newEntity.Id] = newEntity;

            if (!dynamicEntityPlaybackDataMap.ContainsKey(spawnSource.Id))
            {
                return false;
            }
            if (!dynamicEntityPlaybackDataMap[spawnSource.Id].ContainsKey(subId))
            {
                return false;
            }

            try
            {
                newEntity.SetPlaybackData(dynamicEntityPlaybackDataMap[spawnSource.Id][subId]);
                newEntity.onSpawnAnotherEntity -= OnSpawnAnotherEntity;
                newEntity.onSpawnAnotherEntity += OnSpawnAnotherEntity;
            }
            catch (System.Exception)
            {
                this.LogError("OnDelaySpawnAnotherEntity: failed to setPlaybackData for {0}[{1}]", spawnSource.Id, subId);
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// The version mismatch is only logged, and playback still goes ahead. The randomizer is
        /// refreshed with the recorded tables.
        /// </summary>
        public void Prepare()
        {
            if (data.repSystemVersionIdentificator != ReplayDataManager.repVersionIdentificator)
            {
                this.LogError("REPLAY: Different version identificators, unexpected behavior");
            }

            playbackTimer = 0;
            // Step measures elapsed time from this mark; for example, a mark of 10 and a
            // currentTime of 12.5 give a playbackTimer of 2.5.
            TimeMark = Time.time;
            Randomizer.ForceRefreshRandomTab(staticClassInfo.randomizerRefreshTabs.tabs);
        }

        public float TimeMark { get; private set; }

        public void Step(float currentTime)
        {
            playbackTimer = currentTime - TimeMark;

            // A mapFlightSkipTime of zero or less turns skipping off; otherwise an ongoing map
            // flight is cut short once elapsed time passes that value.
            if (data.mapFlightSkipTime > 0f && DestroyableSingleton<CameraController>.instance.IsInMapFlight && playbackTimer > data.mapFlightSkipTime)
            {
                DestroyableSingleton<CameraController>.instance.SkipMapFlight();
            }

            foreach (var entity in entityLiveMap.Values)
            {
                entity.Playback(playbackTimer);
            }

            // Indices are collected in ascending order during the scan and then removed from last
            // to first, so each removal leaves the positions still to be removed unchanged. For
            // example, with indices 1 and 3, index 3 is removed first, then 1.
            delayedOnSpawnAnotherEntityListRemovalIndex.Clear();
            for (var i = 0; i < delayedOnSpawnAnotherEntityList.Count; i++)
            {
                var delayedOnSpawnAnotherEntity = delayedOnSpawnAnotherEntityList[i];
                var _delayedOnSpawnAnotherEntity = delayedOnSpawnAnotherEntity;
                if (OnDelaySpawnAnotherEntity(
                    _delayedOnSpawnAnotherEntity.newEntity,
                    _delayedOnSpawnAnotherEntity.spawnSource,
                    _delayedOnSpawnAnotherEntity.subId))
                {
                    delayedOnSpawnAnotherEntityListRemovalIndex.Add(i);
                }
            }
            for (var i = delayedOnSpawnAnotherEntityListRemovalIndex.Count - 1; i>=0; i--)
            {
                delayedOnSpawnAnotherEntityList.RemoveAt(delayedOnSpawnAnotherEntityListRemovalIndex[i]);
            }
        }

        /// <summary>
        /// The attacker is stored at index 0 and the defender at index 1.
        /// </summary>
        public void SetPlayers(Player attackerPlayer, Player defenderPlayer)
        {
            players = new[] {attackerPlayer, defenderPlayer};
        }

        /// <summary>
        /// Stops every live entity and detaches both handlers; entities still waiting in the retry
        /// queue are not in this loop unless they are in the live map, which OnSpawnAnotherEntity
        /// already ensures.
        /// </summary>
        internal void StopAndRemoveEvents()
        {
            foreach (var entity in entityLiveMap.Values)
            {
                entity.OnStopPlayback();
                entity.onSpawnAnotherEntity -= OnSpawnAnotherEntity;
            }
            Player.onStartGameInitEntities -= OnStartGameInitEntites;
        }
    }
}
