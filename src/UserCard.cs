/*
 * Base data for a user-owned card: a code name and its experience. Its derived properties look up
 * the base code name and init data on every access, so nothing is cached. Subclasses override
 * ClassType to report which kind they are.
 */
using System;
using Core.Enums;
using Core.InitData;
using Core.Settings;
using GameSparks.Core;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class UserCard
{
    public enum UserCardClassType
    {
        UserCard,
        UserGameCard,
    }

    public UserCard()
    {
    }

    #region VARIABLES
    public string CodeName
    {
        get;
        set;
    }

    public string BaseCodeName
    {
        get
        {
            // Worked out anew from CodeName each time.
            return Card.CardToBaseCodeName(CodeName);
        }
    }

    public double Experience {
        get;
        set;
    }

    /// <summary>
    /// Lets code tell a plain UserCard from a UserGameCard without a type check.
    /// </summary>
    public virtual UserCardClassType ClassType
    {
        get
        {
            return UserCardClassType.UserCard;
        }
    }

    public GameCard InitData
    {
        get
        {
            // A fresh lookup each time, so it follows changes to CodeName.
            return PersistentSingleton<Core.InitData.InitDataManager>.instance.FindGameCard(CodeName, true);
        }
    }
    #endregion

    public string ToJson()
    {
        return JsonConvert.SerializeObject(this);
    }

    public override string ToString()
    {
        // The "#" format rounds to a whole number and prints nothing for zero; for example, 12.6
        // shows as "[Exp:13]" and 0 as "[Exp:]".
        return CodeName + "[Exp:" + Experience.ToString("#") + "]";
    }
}
