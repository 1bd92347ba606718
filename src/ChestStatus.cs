/*
 * Nullable gold, gems, exp and ticket values let an absent field be told apart from zero; card exp
 * changes come as a list of code names and a list of exp values.
 */
using System.Collections.Generic;

/// <summary>
/// Data for handling the chest rewards.
/// </summary>
public class ChestStatus
{
    public UserCardExpChangeStatus userCardExpChange;
    public float? userGold;
    public float? userGems;
    public float? userExp;
    public int? userDailyRewardsTickets;
    public string item;

    public class UserCardExpChangeStatus
    {
        public List<string> codeNames;
        public List<float> exps;
    }
}
