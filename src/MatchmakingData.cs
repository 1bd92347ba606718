/*
 * Matchmaking profile of a player with trophies, win counts, building counts, clan, chests, dragon
 * and defend deck; IsRevenge stays out of JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class MatchmakingData
{
    public string UserId;

    public string Name;
    public int Gold;
    public int Level;
    public int Rank;

    public int Trophies;
    public int TrophiesToWin;
    public int TrophiesToLose;

    public int Wins;
    public int WinsAttacks;

    public Dictionary<string, int> BuildingsCounts = new Dictionary<string, int>();

    public string Clan;

    /// <summary>
    /// Derived rather than stored: Wins 10 and WinsAttacks 6 give 4.
    /// </summary>
    public int WinsDefences { get { return Wins - WinsAttacks; } }

    [JsonIgnore]
    public bool IsRevenge { get; set; }

    public string ClanAvatar;

    public int RewardExp { get { return 0; } }
    public int RewardGold { get { return 0; } }
    public int ChestCount;
    public List<UserChest> Chests;

    public UserDragon Dragon;

    public List<string> DefendDeck;
}
