/*
 * Summary of an inviting clan: date string, avatar string, name and trophies.
 */
using System;
using Assets.Scripts.Backend.Models;

[Serializable]
public class ClanInvitationWithClanData
{
    public string date;
    public string clanAvatar;
    public string clanName;
    public int clanTrophies;
}
