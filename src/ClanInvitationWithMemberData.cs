/*
 * Summary of a user in a clan's member requests or invitations: date, name, level, trophies.
 */
using System;

[Serializable]
public class ClanInvitationWithMemberData
{
    public string date;
    public string userName;
    public int userLevel;
    public int userTrophies;
}
