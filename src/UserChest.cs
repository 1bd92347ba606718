/*
 * Holds one chest's rewards, rarity, timing strings and per-user unlock progress. The two date
 * getters parse ISO-style UTC strings into nullable DateTimes. GetUnlockDurationInSeconds uses
 * them to report how long a user has spent unlocking the chest.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;
using Newtonsoft.Json;
 
[System.Serializable]
public class UserChest
{
    public string chestCodeName;
    public int gold;
    public int exp;
    public int gems;
    public int chestRarity;
    public float openTime;
    public string createDate;
    public string startUnlockDate;
    public bool isStolen;

    /// <summary>
    /// Stored unlock time per user id in milliseconds; used only when the live timer does not
    /// apply.
    /// </summary>
    public Dictionary<string, long> unlockDurationsInMsByUID = new Dictionary<string, long>();

    public UserChest()
    {
    }

    public DateTime? GetStartUnlockDate()
    {
        if (startUnlockDate.IsNullOrEmpty())
        {
            return null;
        }
        DateTime parsedDate;
        // Needs exactly three fraction digits and a trailing Z; AssumeUniversal and
        // ToUniversalTime give a UTC DateTime.
        if (!DateTime.TryParseExact(startUnlockDate, "yyyy-MM-dd\\THH:mm:ss.fff\\Z", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out parsedDate))
        {
            Debug.LogError("Unable to parse date: " + startUnlockDate);
            return null;
        }
        return parsedDate.ToUniversalTime();
    }

    public DateTime? GetChestCreateDate()
    {
        if (createDate.IsNullOrEmpty())
        {
            return null;
        }
        DateTime parsedDate;
        // An empty or badly formed string gives null, and a bad one is also logged.
        if (!DateTime.TryParseExact(createDate, "yyyy-MM-dd\\THH:mm:ss.fff\\Z", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out parsedDate))
        {
            Debug.LogError("Unable to parse date: " + createDate);
            return null;
        }
        return parsedDate.ToUniversalTime();
    }


    public float GetUnlockDurationInSeconds(string uid, bool ownedChest = true)
    {
        double firstPartDuration = 0;
        double secondPartDuration = 0;

        DateTime? startUnlockDate = GetStartUnlockDate();
        // The local user's owned chest with a start date counts live elapsed time; any other case
        // reads the stored duration.
        if (uid == User.LocalUser.UserId && ownedChest && startUnlockDate != null)
        {
            // This is negative if the start date lies after the current time.
            secondPartDuration = (TimeManager.CurrentUTCTime - startUnlockDate.Value).TotalSeconds;
        }
        else
        {
            long unlockedTimePartMs = 0;
            if (unlockDurationsInMsByUID.TryGetValue(uid, out unlockedTimePartMs))
            {
                // For example, 90000 ms becomes 90 seconds; an unknown uid leaves 0.
                firstPartDuration = unlockedTimePartMs * 0.001;
            }
        }

        // Only one of the two parts is ever nonzero, since the branches are exclusive.
        double unlockDuration = firstPartDuration + secondPartDuration;

        return Convert.ToSingle(unlockDuration);
    }
}
