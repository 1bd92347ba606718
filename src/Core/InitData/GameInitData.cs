/*
 * Game-wide tuning values, plus chat, clan, global bonus, player level and resistance records. Two
 * members are computed on read. heroRarityToSlotsCount is built lazily from the Rarity enum, and
 * buildingUnlocksDict is rebuilt from buildingUnlocks when its size no longer matches.
 * DailyRewardResetTime and ShopCardsRefreshTime parse their string fields on every access.
 * GlobalBonusList returns the first value stored for a bonus type, or 0.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.InitData
{
    [Serializable]
	public class GameInitData
	{
		public float freeChestSpawnInterval;
		public float starChestOpenInterval;

	    public float sheepSpawnInterval;
	    public int maxSheepCount;
	    public float dragonMaxStunTime;
		public int gemsToGoldMultiplier;
		public float timeToOpenChestToGemsCost;
		public float cardsRerollCostInGems;
		public float kickUserTimeBeforeMaintenance;

		public int videoAdRewardInGems;
		public int videoAdRewardDailyLimit;

		public int referralLevelRequired;
		public string referralLevelRewardId;

		public string balanceGroup;
		public float dragonLevelUpTrigger;

		public int rateUsReward;
		public List<int> rateUsTriggerBaseLevels;
		public List<int> rateUsPVPTriggerSessions;

		public float shieldTimeAfterBaseDestroy1star;
		public float shieldTimeAfterBaseDestroy2stars;
		public float shieldTimeAfterBaseDestroy3stars;
		public float shieldTimeAfterBaseDestroy3starsAndChestSteal;

		public float defenceSpawnWavesCooldown;

		public string dailyRewardResetTime;
		public int dailyRewardRemoveDays;
		public bool dailyRewardRequireSpin;

		public float growableSpawnInterval;

		public int campaignIdFinishedForPVP;

		public List<string> tutorialFirstMissionDraws;
		public List<string> heroSelectionList;
		public List<int> matchmakingRefreshPrices;
		public List<int> matchmakingLockPrices;
		public float matchmakingLockTime;

	    /// <summary>
	    /// Holds the table behind heroRarityToSlotsCount and is kept out of JSON.
	    /// </summary>
	    [Newtonsoft.Json.JsonIgnore]
       private Dictionary<Rarity, int> tmpHeroRarityToSlotsCount;

	    /// <summary>
	    /// No configured data feeds this table; it comes only from the Rarity enum values. A null
	    /// or empty cache is rebuilt on the next read.
	    /// </summary>
	    [SerializeField]
	    public Dictionary<Rarity, int> heroRarityToSlotsCount
	    {
	        get
	        {
	            if (tmpHeroRarityToSlotsCount == null || tmpHeroRarityToSlotsCount.Count == 0)
	            {
	                tmpHeroRarityToSlotsCount = new Dictionary<Rarity, int>();
	                foreach (Rarity rarity in Enum.GetValues(typeof (Rarity)))
	                {
	                    var i = (int)rarity;
	                    // Values below 5 get one slot. From 5 up the count is the value minus 4,
	                    // with a minimum of 4, so 5 to 8 give 4 and 9 gives 5.
	                    tmpHeroRarityToSlotsCount[rarity] = i < 5 ? 1 : Mathf.Max(4, i - 4);
	                }
	            }
	            return tmpHeroRarityToSlotsCount;
	        }
	    }

        public TimeSpan DailyRewardResetTime
        {
            // Parses on every read. A null string throws ArgumentNullException and a bad format
            // throws FormatException.
            get { return TimeSpan.Parse(dailyRewardResetTime); }
        }

        public TimeSpan ShopCardsRefreshTime {
            // Parses on every read, with the same failure rules as DailyRewardResetTime.
            get { return TimeSpan.Parse(shopCardsRefreshTime); }
        }

        public string shopCardsRefreshTime;
    }
}

[Serializable]
public class ChatMessageSettings
{
    public float stackMessageTimeInSec;
    public float banStackMessageTimeInSec;
    public int banStackMessageAmount;
    public float banTimeInSec;
}

[Serializable]
public class ClanSettingsData
{
    public int maxClanSize;
    public int maxClanUserInvites;
    public int maxClanRequests;
    public int clanUserInvitesSpanSeconds;
    public int clanRequestsSpanSeconds;
    public int elderRemoveTimeSeconds;
}

namespace Core.InitData
{

    [Serializable]

	public class GlobalBonus
    {
        public Core.Enums.GlobalBonusType type;
        public float val;
	}

    [Serializable]
    public class GlobalBonusList
    {
	    public List<GlobalBonus> bonuses = new List<GlobalBonus>();

        /// <summary>
        /// A linear scan returns the first match, so a later entry with the same type is never
        /// read. If no entry matches, the result is 0.
        /// </summary>
        public float GetBonus(GlobalBonusType type)
        {
            for (int i = 0; i < bonuses.Count; i++)
            {
                if (bonuses[i].type == type)
                    return bonuses[i].val;
            }
            return 0;
        }
    }


    [Serializable]
    public class PlayerLevelConfig
    {
	    public int level;
	    public int expRequired;
	    public int mainBaseLevel;
	    public int mana;
	    public float manaRegen;
	    public float buildLimitLengthFactor;
	    public float defenseTimeLimit;
	    public int levelUpHeroGoldCost;
        [Serializable]
        public class BuildingUnlock
        {
            public string packageName;
            public int count;
        }
        /// <summary>
        /// Holds the dictionary behind buildingUnlocksDict.
        /// </summary>
        private Dictionary<string, int> buildingUnlocksDictCache;

        [SerializeField]
        public Dictionary<string, int> buildingUnlocksDict
        {
            get
            {
                // Rebuilt when the cache is null or its key count differs from
                // buildingUnlocks.Count. An edit that keeps the count equal returns the earlier
                // dictionary. If two unlocks share a packageName, the later count overwrites the
                // earlier one.
                if(buildingUnlocksDictCache == null || buildingUnlocksDictCache.Count != buildingUnlocks.Count)
                {
                    buildingUnlocksDictCache = new Dictionary<string, int>();
                    foreach (var bu in buildingUnlocks)
                    {
                        buildingUnlocksDictCache[bu.packageName] = bu.count;
                    }
                }
                return buildingUnlocksDictCache;
            }
        }
	    public List<BuildingUnlock> buildingUnlocks = new List<BuildingUnlock>();
    }
    [Serializable]
    public class ResistanceInfo
    {
       
        public DamageType dmgType;
        public float value;
        public ResistanceInfo(DamageType dmgType, float value)
        {
            this.dmgType = dmgType;
            this.value = value;
        }

        public ResistanceInfo()
        {

        }
    }
}
