/*
 * One clan's leaderboard row: id, name, avatar string, location, trophies, rank, and size against
 * capacity.
 */
using System;
using Core.Enums;

[Serializable]
public class ClanLeaderboardData
{
    public string clanId;

    public string name;
    public string avatar; // store indexes of avatar components
    public ClanLocationType location;

    public int clanTrophies;

    public int rank;
    public int clanSize;
    public int clanMaxSize;
}
