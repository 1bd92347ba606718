/*
 * Describes an achievement as an id, a type and a list of tiers, where each tier carries its
 * condition params, a chest reward and per-store ids, and finds a param by condition type with a
 * linear scan.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Enums;

[Serializable]
public class AchievementTier
{
    public List<AchievementConditionParam> conditionParams = new List<AchievementConditionParam>();
    public string chestReward;
    public string appStoreId;
    public string googlePlayId;

    public AchievementTier() { }

    public AchievementConditionParam GetConditionParam(AchievementCondType achievementCondType, bool logErrorIfMissing = true)
    {
        // The first param of the requested type wins, so later duplicates are never returned.
        for (int i = 0; i < conditionParams.Count; i++)
            if (conditionParams[i].paramType == achievementCondType)
                return conditionParams[i];
        
        // If we got here we didn't find the condition type in the achievement tier
        if (logErrorIfMissing)
            Debug.LogError("Not found condition param: " + achievementCondType);
        // Callers get null when the type is absent, even with logging turned off.
        return null;
    }

    /// <summary>
    /// The cached value stays out of serialized data and is null until something sets it.
    /// </summary>
    [JsonIgnore]
    public int? RepresentativeUserIntValueCache { get; set; }//Due to performance we cache this value
}

[Serializable]
public class AchievementInitData
{
    public string achievementId;
    public AchievementType achievementType;
    public List<AchievementTier> tiers;
}
