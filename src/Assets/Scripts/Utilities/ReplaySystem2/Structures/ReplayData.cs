/*
 * Serializable root of a saved replay: the match setup, in-game values, one raw record per player
 * and the static-class randomizer record. StaticClassInfoContainer exposes that record for
 * playback. Its raw info implements IHasTimeStamp, so it can be held in a
 * SimplifiedTimeCollection.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InGameModels;
using Core.Settings;
using UnityEngine;

namespace Assets.Scripts.Utilities.ReplaySystem2.Structures
{
    [Serializable]
    public class ReplayData
    {
        /// <summary>
        /// if we update the structure of RData. 
        /// Fail to keep up this, we will arrest loading the Odler versions of rep
        /// </summary>
        public long repSystemVersionIdentificator;

        public string battleId;

        [Header("Game setup")]
        public string mapName;
        public GameMode gameMode;
        public EnemyMode enemyMode;
        public List<SpawnDropData> spawnDrops;
        public PlayerAttackSettings attackSettings;
        public PlayerDefendSettings defendSettings;
        public MainBaseInfo mainBaseInfo;

        [Header("InGame")]
        public float mapFlightSkipTime;
        public string dragonCodeName;


        public StaticClassRawInfo staticClassInfo;

        public PlayerRecordRawData[] players;

        public int growableLevel = 1; // Defensive Growable level

        public ReplayData() { }

        /// <summary>
        /// Linear search that returns the first player with the given role, or null when none
        /// matches; players must not be null.
        /// </summary>
        public PlayerRecordRawData GetPlayerRecordDataByRole(PlayerRole role)
        {
            foreach (var p in players)
            {
                if (p.role == role)
                {
                    return p;
                }
            }
            return null;
        }
    }

    public class StaticClassInfoContainer
    {
        public RandomizerRefreshTabRawInfo randomizerRefreshTabs;

        public StaticClassInfoContainer(StaticClassRawInfo staticClassInfo)
        {
            // Shares the same RandomizerRefreshTabRawInfo object as the saved data rather than
            // copying it, so a change made through either is seen by both.
            randomizerRefreshTabs = staticClassInfo.randomizerTabChanges;
        }
    }

    [Serializable]
    public class StaticClassRawInfo
    {
        public RandomizerRefreshTabRawInfo randomizerTabChanges;

        public StaticClassRawInfo() { }

        public StaticClassRawInfo(StaticClassRecordInfo staticClassInfo)
        {
            randomizerTabChanges = new RandomizerRefreshTabRawInfo(staticClassInfo.randomizerRefreshTabInfo);
        }
    }

    [Serializable]
    public class RandomizerRefreshTabRawInfo : IHasTimeStamp
    {
        public float time;
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public float[] tabs = new float[0];

        public RandomizerRefreshTabRawInfo() { }

        public RandomizerRefreshTabRawInfo(RandomizerRefreshTabRecordInfo e)
        {
            this.time = e.time;
            this.tabs = e.tabs;
        }

        public float Time
        {
            get { return time; }
        }
    }
}
