/*
 * Extends UserCard with an entity level and an attached hero package name. It reports its own
 * ClassType so the two card kinds can be told apart.
 */
using System;
using Core.Enums;
using Core.InitData;
using Core.Settings;
using GameSparks.Core;
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class UserGameCard : UserCard
{

    public UserGameCard()
    {
    }

    public string AttchedToHeroPackageName
    {
        get;
        set;
    }

    public override UserCardClassType ClassType
    {
        get
        {
            // This override is how callers holding a UserCard know it is a game card.
            return UserCardClassType.UserGameCard;
        }
    }
    
    
    [SerializeField]
    public int EntityLevel {
        get;
        set;
    }

    public string ToJson()
    {
        // This hides the base ToJson; both serialize the runtime object, so either call gives the
        // same JSON.
        return JsonConvert.SerializeObject(this);
    }

    public GameCard GetGameCard()
    {
        // Does the same lookup as the inherited InitData property.
        return PersistentSingleton<Core.InitData.InitDataManager>.instance.FindGameCard(CodeName, true);
    }
}
