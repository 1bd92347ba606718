/*
 * Carries nullable tickets and day values plus two strings named resetDaily and setDaily.
 */
using UnityEngine;

public class CheatDailyRewardData
{
    public int? tickets;
    public int? day;
    public string resetDaily;
    public string setDaily;
}
