/*
 * Holds a user and their clan member data, stamped at creation with TimeManager.CurrentTime so
 * callers can tell when to refetch.
 */
using System;

using UnityEngine;

public class UserProfile
{
    const int userProfileFreshTime = 3 * 60; // 3min

    User user;
    ClanMemberData clanMemberData;

    DateTime userProfileTimeStamp;

    public UserProfile(User user, ClanMemberData clanMemberData)
    {
        this.user = user;
        this.clanMemberData = clanMemberData;
        userProfileTimeStamp = TimeManager.CurrentTime;
    }

    public User User { get { return user; } }
    public ClanMemberData ClanMemberData { get { return clanMemberData; } }
    public DateTime UserProfileTimeStamp { get { return userProfileTimeStamp; } }
    /// <summary>
    /// Fresh for 180 seconds after creation: a profile made at 0 s is fresh at 180 s and stale at
    /// 181 s.
    /// </summary>
    public bool IsFresh { get { return (TimeManager.CurrentTime - UserProfileTimeStamp).TotalSeconds <= userProfileFreshTime; } }
}
