/*
 * Holds a user's dragon: its code name, level, stage, three care stats (feed, happiness,
 * training), their last-action dates stored as strings, and respawn state. The time properties
 * turn those dates into elapsed seconds. From these, the stats decay, care timers and a shared 30
 * second cooldown are derived. Level and stage init data come from InitDataManager, indexed by
 * level or found by code name. The level is 1-based, so level 1 maps to index 0.
 */
using System;
using Newtonsoft.Json;
using Core.Enums;
using Core.InitData;
using UnityEngine;

[System.Serializable]
public class UserDragon
{
    /// <summary>
    /// The selection attribute limits the field to dragon code names.
    /// </summary>
    [StringSelection(StringSelectionType.DragonCodeName)]
    public string codeName;
    public DragonCategory dragonCategory;

    public string nickName;

    /// <summary>
    /// Level and stage start at 1, and level must stay at least 1 for GetCurrentLevelInitData to
    /// index validly.
    /// </summary>
    public int level = 1;
    public int stage = 1;

    public int feedPoints;
    public int happinessPoints;
    public int trainingPoints;

    public string createDate;
    public string lastFeedDate;
    public string lastHappinessDate;
    public string lastTrainingDate;
    public bool isStunned;
    public string autoRespawnTillDate;

    /// <summary>
    /// Each date getter parses its string on every call, and a null result makes the matching
    /// time-diff property report infinity.
    /// </summary>
    public DateTime? GetAutoRespawnTillDate()
    {
        return StringExtensions.ParseToUTCTime(autoRespawnTillDate);
    }

    public DateTime? GetCreateDate()
    {
        return StringExtensions.ParseToUTCTime(createDate);
    }

    public DateTime? GetLastFeedDate()
    {
        return StringExtensions.ParseToUTCTime(lastFeedDate);
    }

    public DateTime? GetLastHappinessDate()
    {
        return StringExtensions.ParseToUTCTime(lastHappinessDate);
    }

    public DateTime? GetLastTrainingDate()
    {
        return StringExtensions.ParseToUTCTime(lastTrainingDate);
    }

    #region TIME STUFF

    [JsonIgnore]
    public float LastFeedTimeDiff
    {
        get
        {
            var nullable = GetLastFeedDate();
            if (!nullable.HasValue)
            {
                return float.PositiveInfinity;
            }
            var timeSpan = (TimeManager.CurrentUTCTime - nullable.Value);
            // Max. difference is 1 year (365 days). HACK to fix dragon depletion bugs when FeedDate is invalid and 'play' is initiated (UI shows zero, after call arrives > 0).
            if (timeSpan.TotalDays < -365.0)
            {
                // A date more than 365 days ahead is clamped to minus one year in seconds
                // (-31,536,000).
                return 365.0f * 24 * 60 * 60 * -1.0f;
            }
            return (float)(timeSpan.TotalSeconds);
        }
    }

    [JsonIgnore]
    public float TimeLeftForFeed
    {
        get
        {
            float feedInterval = GetCurrentLevelInitData().feedInterval;
            // For example, a 3600 s interval and 4000 s elapsed give -400, which means the feed is
            // due.
            float timeLeft = feedInterval - LastFeedTimeDiff;

            if (timeLeft <= 0f)
            {
                // Once the interval has passed, a positive shared cooldown is returned instead of
                // the negative value.
                float leftBeforeGoalSeek = DragonPlaysCooldownLeft;
                if (leftBeforeGoalSeek > 0f)
                {
                    return leftBeforeGoalSeek;
                }
            }

            return timeLeft;
        }
    }

    [JsonIgnore]
    public float LastHappinessTimeDiff
    {
        get
        {
            var nullable = GetLastHappinessDate();
            if (!nullable.HasValue)
            {
                return float.PositiveInfinity;
            }
            var timeSpan = (TimeManager.CurrentUTCTime - nullable.Value);
            // Max. difference is 1 year (365 days). HACK to fix dragon depletion bugs when HappinessDate is invalid and 'play' is initiated (UI shows zero, after call arrives > 0).
            if (timeSpan.TotalDays < -365.0)
            {
                return 365.0f * 24 * 60 * 60 * -1.0f;
            }
            return (float)(timeSpan.TotalSeconds);
        }
    }

    [JsonIgnore]
    public float TimeLeftForHappiness
    {
        get
        {
            float happinessInterval = GetCurrentLevelInitData().happinessInterval;
            // Follows the same rule as feeding: when the interval has passed, a running cooldown
            // takes over.
            float timeLeft = happinessInterval - LastHappinessTimeDiff;

            if (timeLeft <= 0f)
            {
                float leftBeforeGoalSeek = DragonPlaysCooldownLeft;
                if (leftBeforeGoalSeek > 0f)
                {
                    return leftBeforeGoalSeek;
                }
            }

            return timeLeft;
        }
    }

    [JsonIgnore]
    public float LastTrainingTimeDiff
    {
        get
        {
            var nullable = GetLastTrainingDate();
            if (!nullable.HasValue)
            {
                return float.PositiveInfinity;
            }
            var timeSpan = (TimeManager.CurrentUTCTime - nullable.Value);
            // Max. difference is 1 year (365 days). HACK to fix dragon depletion bugs when TrainingDate is invalid and 'play' is initiated (UI shows zero, after call arrives > 0).
            if (timeSpan.TotalDays < -365.0)
            {
                return 365.0f * 24 * 60 * 60 * -1.0f;
            }
            return (float)(timeSpan.TotalSeconds);
        }
    }

    [JsonIgnore]
    public float TimeLeftForTraining
    {
        get
        {
            float trainingInterval = GetCurrentLevelInitData().trainingInterval;
            // Follows the same rule as feeding: when the interval has passed, a running cooldown
            // takes over.
            float timeLeft = trainingInterval - LastTrainingTimeDiff;

            if (timeLeft <= 0f)
            {
                float leftBeforeGoalSeek = DragonPlaysCooldownLeft;
                if (leftBeforeGoalSeek > 0f)
                {
                    return leftBeforeGoalSeek;
                }
            }

            return timeLeft;
        }
    }

    #endregion

    [JsonIgnore]
    public float DragonPlaysCooldownLeft
    {
        get
        {
            // The most recent of the three actions sets the cooldown; if all three dates are
            // missing the minimum is infinity and this returns 0.
            float minimumLastTimeDiff = Mathf.Min(LastTrainingTimeDiff, LastFeedTimeDiff, LastHappinessTimeDiff);

            if (minimumLastTimeDiff < 30f)
            {
                // For example, a training 12 s ago leaves 18 s of cooldown.
                return 30f - minimumLastTimeDiff;
            }

            return 0f;
        }
    }

    public bool CanLevelUp
    {
        get
        {
            // Every stat's decayed ratio must reach this trigger. For example, with a trigger of
            // 0.8 and 100 max feed points, 79 true feed points return false.
            float requiredRatio = PersistentSingleton<Core.InitData.InitDataManager>.instance.GameSettings.dragonLevelUpTrigger;

            DragonLevelInitData currentLevel = GetCurrentLevelInitData();
            float ratio = (float)TrueFeedPoints / (float)currentLevel.maxFeedPoints;

            if (ratio < requiredRatio)
            {
                return false;
            }

            // Training and happiness are checked only when their level max is positive; feeding is
            // always checked.
            if (currentLevel.maxTrainingPoints > 0)
            {
                ratio = (float)TrueTrainingPoints / (float)currentLevel.maxTrainingPoints;
                if (ratio < requiredRatio)
                {
                    return false;
                }
            }

            if (currentLevel.maxHappinessPoints > 0)
            {
                ratio = (float)TrueHappinessPoints / (float)currentLevel.maxHappinessPoints;
                if (ratio < requiredRatio)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// Calculated truly points taking into consideration how many second has passed since our last play.
    public int TrueFeedPoints
    {
        get
        {
            // Stored points lose floor(elapsed × rate) and the result is clamped at 0. For
            // example, 100 points, 250 s and 0.1 per second give 75. A future date makes elapsed
            // negative and raises the value instead.
            int value = this.feedPoints - Mathf.FloorToInt(this.LastFeedTimeDiff * this.GetCurrentLevelInitData().feedPointsLosePerSecond);
            return (value > 0 ? value : 0);
        }
    }

    /// Calculated truly points taking into consideration how many second has passed since our last play.
    public int TrueHappinessPoints
    {
        get
        {
            int value = this.happinessPoints - Mathf.FloorToInt(this.LastHappinessTimeDiff * this.GetCurrentLevelInitData().happinessPointsLosePerSecond);
            return (value > 0 ? value : 0);
        }
    }

    /// Calculated truly points taking into consideration how many second has passed since our last play.
    public int TrueTrainingPoints
    {
        get
        {
            int value = this.trainingPoints - Mathf.FloorToInt(this.LastTrainingTimeDiff * this.GetCurrentLevelInitData().trainingPointsLosePerSecond);
            return (value > 0 ? value : 0);
        }
    }

    ///Returns the next sequental stage of the current dragon which available for Evolution
    public DragonInitData GetNextStageInitData(int step = 1)
    {
        // Step 0 returns the current stage.
        if (step == 0) {
            return GetCurrentStageInitData();
        }
        // find the next one
        for (int i = 0; i < PersistentSingleton<Core.InitData.InitDataManager>.instance.Dragons.Count - step; ++i)
        {
            // The loop stops at Count - step, so i + step stays in range; the first match is used.
            // With 5 dragons and step 2 it checks indexes 0 to 2.
            if (PersistentSingleton<Core.InitData.InitDataManager>.instance.Dragons[i].entityCodeName == this.codeName)
            {
                return PersistentSingleton<Core.InitData.InitDataManager>.instance.Dragons[i + step];
            }
        }
        // not found
        return null;
    }

    public DragonInitData GetPreviousStageInitData(int step = 1)
    {
        if (step == 0)
        {
            // Step 0 returns the current stage.
            return GetCurrentStageInitData();
        }
        for (int i = PersistentSingleton<Core.InitData.InitDataManager>.instance.Dragons.Count - 1; i >= step; --i)
        {
            // The loop runs from the end down to step, so i - step stays at least 0; the last
            // match in the list is used.
            if (PersistentSingleton<Core.InitData.InitDataManager>.instance.Dragons[i].entityCodeName == this.codeName)
            {
                return PersistentSingleton<Core.InitData.InitDataManager>.instance.Dragons[i - step];
            }
        }
        // not found
        return null;
    }

    /// Returns the current dragon DragonInitData
    public DragonInitData GetCurrentStageInitData()
    {
        return PersistentSingleton<Core.InitData.InitDataManager>.instance.FindDragon(this.codeName, true);
    }

    /// Returns the current dragon DragonLevelInitData
    public DragonLevelInitData GetCurrentLevelInitData()
    {
        // Level 1 maps to index 0, so a level below 1 or above the table size is out of range.
        return PersistentSingleton<Core.InitData.InitDataManager>.instance.DragonLevels[this.level - 1];
    }

    /// Returns the next DragonLevelInitData of the current level
    public DragonLevelInitData GetNextLevelInitData()
    {
        // The index equals level, so at the top level this is out of range.
        return PersistentSingleton<Core.InitData.InitDataManager>.instance.DragonLevels[this.level];
    }
}
