/*
 * Describes one clan card request with its counts, time window and donations, and offers static
 * checks for completion and expiry.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;
using Assets.Scripts.Backend.Models;

[Serializable]
public class ClanCardRequestData
{
    public string requesterUid;

    public string cardCodeName;
    public int receivedCards;
    public int requiredCards;
    public DateTime requestStartDate;
    public DateTime requestFinishDate;

    public Dictionary<string, int> donations;

    public DateTime requestAvailableDate;

    /// <summary>
    /// Completed once received reaches required, so extra donations still count; with requiredCards
    /// at 0 a request is complete at once.
    /// </summary>
    public static bool IsCompleted(ClanCardRequestData clanCardRequestData)
    {
        return clanCardRequestData.receivedCards >= clanCardRequestData.requiredCards;
    }

    public static bool IsExpired(ref ClanCardRequestData clanCardRequestData)
    {
        // The ref parameter is never written to; expiry is inclusive and holds from
        // requestFinishDate onward.
        return TimeManager.CurrentTime >= clanCardRequestData.requestFinishDate;
    }
}
