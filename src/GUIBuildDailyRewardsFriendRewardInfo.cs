/*
 * Plain data pairing a reward multiplier with a friend count.
 */
using UnityEngine;

public class GUIBuildDailyRewardsFriendRewardInfo
{
    public int multiplier;
    public int friendsNumber;
}
