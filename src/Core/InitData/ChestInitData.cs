/*
 * Serializable configuration records for chests, chest workers, avatar color pairs and daily
 * rewards. Most of them only hold data. ChestInitData keeps reward ranges and a list of rarity
 * count rules, and AddRarityToCount appends to that list. AvatarColorsPair compares two instances
 * by their color indices instead of by reference.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.Models;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.InitData
{
    [Serializable]
	public class ChestInitData
	{
        /// <summary>
        /// Fixed at 3 for every chest. As a const it belongs to the type, not to any serialized
        /// instance.
        /// </summary>
        [JsonIgnore]
        public const int maxChestCount = 3;
        public string chestCodeName;
        public string chestSkinName;
        public string packageName;
        public Rarity chestRarity;
        public float openTime;
        public int goldMin;
        public int gemsMin;
        public int expMin;
        public int ticketsMin;

        public int goldMax;
        public int gemsMax;
        public int expMax;
        public int ticketsMax;
        public float ticketsChance;

        /// <summary>
        /// Filled by AddRarityToCount, which leaves out rules whose maximum is not positive.
        /// </summary>
        public List<RarityToCountMinMax> raritiesCounts = new List<RarityToCountMinMax>();

        public List<CardWeight> cardWeights = new List<CardWeight>();
        public string dropType;
        public float cardsWeightSum;
        public ChestType chestType;
        public bool forceJustGiveCards; //always give cards


        /// <summary>
        /// Appends one rarity rule, and dropChance is 1 when the caller omits it. For example,
        /// (Rare, 1, 3, 2) adds one entry with draws 2, while (Rare, 0, 0, 1) adds nothing.
        /// </summary>
        public void AddRarityToCount(Rarity rarity, int minCount, int maxCount, int drawsCount, float dropChance = 1)
        {
            // A maximum of zero or below stores no entry for that rarity.
            if (maxCount <= 0)
                return;
            raritiesCounts.Add(new RarityToCountMinMax
                               {
                                   rarity               = rarity,
                                   countMin             = minCount,
                                   countMax             = maxCount,
                                   draws                = drawsCount,
                                   dropChance           = dropChance
                               });
        }
    }


    [Serializable]
    public class ChestWorkerInitData
    {
        public string packageName;
        public string workerCodeName;
        public string workerSkinName;
        [NonSerialized]
        public const int maxWorkers = 3;
    }

    [Serializable]
    public class AvatarColorsPair
    {
        public int primaryColorIndex;
        public int secondaryColorIndex;

        /// <summary>
        /// Both indices are stored exactly as given, with no range check against any color list.
        /// </summary>
        public AvatarColorsPair(int primaryColorIndex, int secondaryColorIndex)
        {
            this.primaryColorIndex = primaryColorIndex;
            this.secondaryColorIndex = secondaryColorIndex;
        }

        /// <summary>
        /// Two pairs are equal only when both indices match. Null or any object that is not an
        /// AvatarColorsPair compares unequal, so List.Contains and IndexOf find an equal pair even
        /// when it is a different instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            AvatarColorsPair other = obj as AvatarColorsPair;
            if (other == null)
                return false;
            return primaryColorIndex.Equals(other.primaryColorIndex) && secondaryColorIndex.Equals(other.secondaryColorIndex);
        }
    }

    [Serializable]
    public class DailyRewardFreindsData
    {
        public int numberOfFriends;
        public int bonusMultiplier;
    }

    [Serializable]
    public class DailyRewardsData
    {
        public string rewardName;
        public int dayNumber;
        public float dropChance;
        public string chestId;
        public string iconName;
        public int rewardAmount;
        public RewardCategory rewardCategory;
    }

}
