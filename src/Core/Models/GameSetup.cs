/*
 * Holds the settings of one game session: game mode, enemy mode, a few flags and a list of spawn
 * drops keyed by progress. AddDrop appends drops in call order, and CopyWithSortedData returns a
 * copy whose drop list is ordered by progress while the original list stays as it was.
 */
using System;
using System.Collections.Generic;

namespace Core.Models
{
    [Serializable]
    public class GameSetup
    {
        public string VictimEnemyOrCampaignId { get; set; }
        public Core.Enums.GameMode gameMode;
        public Core.Enums.EnemyMode enemyMode;
        public bool isBuildMode;
        public bool isInPlaybackMode;
        public bool isRevenge;
        public List<SpawnDropData> spawnDrops = new List<SpawnDropData>();

        public bool IsPvpGameSetup
        {
            get
            {
                // True only for Normal mode against a PvP enemy while playback mode is off.
                return gameMode == Core.Enums.GameMode.Normal && enemyMode == Core.Enums.EnemyMode.PvP && !isInPlaybackMode;
            }
        }

        public override string ToString()
        {
            return "gameMode=" + gameMode + " enemyMode=" + enemyMode + " isInplayBackMode=" + isInPlaybackMode;
        }

        public GameSetup CopyWithSortedData()
        {
            var copy = new GameSetup();
            copy.spawnDrops = new List<SpawnDropData>(spawnDrops);
            // List.Sort is not stable, so drops with equal progress may change their relative
            // order.
            copy.spawnDrops.Sort(CompareSpawnDrop);
            copy.gameMode = gameMode;
            copy.enemyMode = enemyMode;
            copy.VictimEnemyOrCampaignId = VictimEnemyOrCampaignId;
            return copy;
        }

        public void AddDrop(SpawnDropType spawnDropType, float progress, float value)
        {
            var dropData = new SpawnDropData();
            dropData.progress = progress;
            dropData.type = spawnDropType;
            dropData.value = value;
            spawnDrops.Add(dropData);
        }

        int CompareSpawnDrop(SpawnDropData x, SpawnDropData y)
        {
            return x.progress.CompareTo(y.progress);
        }

    }
}
