/*
 * Delegate that delivers a friend's loaded profile, with flags for whether the friend can be
 * invited and gives a reward.
 */
using UnityEngine;

public delegate void FriendDataLoaded(UserProfileData userData, bool invitable, bool givesReward);
