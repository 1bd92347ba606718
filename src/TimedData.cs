using System.Collections.Generic;
using System;
using Core.Enums;

//JSON data:
/*
    "balanceGroup": "group_3",
    "tierSpendings": [
        {
            "tierSpendingId": "tierSpending_3",
            "startDateISO": "2016-12-12T08:30:00",
            "endDateISO": "2016-12-31T08:30:00",
            "rounds": 3,
            "currencyType": 1,
            "roundDuration": 30.0,
            "tiers": [
                {
                    "trigger": 100,
                    "description": "Hi! Just checking in. You’ve spent 100 gold now. 15% discount on your next purchase over 25 gold, if you buy within the next 10 minutes!",
                    "reward": "tierSpending_50discount"
                },
                {
                    "trigger": 1000,
                    "description": "Whoa. You don’t know how to slow down, don’t you? You’ve spent 1000 gold! Here’s a 50 gem chest, for... reasons!",
                    "reward": "SpendGoldChestReward"
                },
                {
                    "trigger": 10000,
                    "description": "Wow! 50% off on your next purchase over 100 gold! And only for 10 minutes!",
                    "reward": "tierSpending_50discount"
                }
            ]
        }
    ]
*/

[Serializable]
public class TimedData
{
    public string balanceGroup;
    public List<TierSpendingTimedData> tierSpendings = new List<TierSpendingTimedData>();
}


[Serializable]
public class TierSpendingTimedData
{
    /// <summary>
    /// Kept as ISO 8601 strings, as they appear in the JSON; this class does not parse them.
    /// </summary>
    public string tierSpendingId;
    public string startDateISO;
    public string endDateISO;
    /// <summary>
    /// Filled from the numeric currencyType in the JSON.
    /// </summary>
    public CurrencyType currencyType;
    public int rounds;
    public List<TierTimedData> tiers;
    /// <summary>
    /// Length of one round; the sample data has 3 rounds with a roundDuration of 30.0 each.
    /// </summary>
    public double roundDuration;
}

[Serializable]
public class TierTimedData
{
    /// <summary>
    /// Spent amount that unlocks this tier; the sample tiers rise 100, 1000, 10000.
    /// </summary>
    public int trigger;
    public string reward;
    public string description;
}
