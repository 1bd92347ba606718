/*
 * Holds a tier spending round's dates, currency, exp and tier list, where each tier has an exp
 * trigger, and derives the current tier index from exp.
 */
using System;
using System.Collections.Generic;
using Core.Enums;

[System.Serializable]
public class TierData
{
    public int trigger;                    // exp trigger
    public string reward;                  // ctc code_name
    public string description;
    public bool isRedeemed;
    public bool isUnlocked;
}

[System.Serializable]
public class TierSpendingData
{
    public string tierSpendingId;

    public string endRoundDate;
    public string endDate;

    public CurrencyType currencyType;

    public int exp;
    public int roundsLeft;

    public List<TierData> tiers;

    public string currentRoundId;

    public DateTime? GetEndRoundDate()
    {
        return StringExtensions.ParseToUTCTime(this.endRoundDate);
    }

    public double GetTimeLeftInSeconds()
    {
        // Reads .Value, so if GetEndRoundDate returns null this throws InvalidOperationException;
        // a past end gives negative seconds.
        return (this.GetEndRoundDate().Value - TimeManager.CurrentUTCTime).TotalSeconds;
    }

    /// <summary>
    /// Call should return current tierId
    /// </summary>
    /// <returns>TierId which user should have at that moment</returns>
    public int CalcCurrentTierId()
    {
        // Returns the first tier whose trigger exceeds exp; example: triggers 100, 200, 300 with
        // exp 150 give 1, exp 300 gives the last index 2, and an empty list gives -1.
        for (int tierId = 0; tierId < this.tiers.Count; tierId++)
        {
            if (this.tiers[tierId].trigger > this.exp)
            {
                return tierId;
            }
        }

        return this.tiers.Count - 1;
    }
}
