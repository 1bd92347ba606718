/*
 * Lists a user's received and sent invitations, friends and ignored users, each element holding a
 * target id and date; friendsCount is stored separately from the lists.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FriendsData
{
    public string userId;

    public List<FriendsDataElement> invitationsReceived;
    public List<FriendsDataElement> invitationsSend;
    public List<FriendsDataElement> friends;
    public List<FriendsDataElement> ignored;

    public int friendsCount;
}

[Serializable]
public class FriendsDataElement
{
    public string targetId;
    public DateTime date;
}
