/*
 * Holds a clan's profile, counters and keyed collections of members, card requests, join requests
 * and invitations, and serializes itself with Json.NET. The avatar is stored as seven
 * '#'-separated integers. AvatarSettingsToAvatarString writes that form, and
 * AvatarStringToAvatarSettings parses it back; the ClanAvatarSettings property calls the parser on
 * every read.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using Assets.Scripts.Backend.Models;

[Serializable]
public class ClanData
{
    //
    // BE RECEIVABLE
    //
    public string clanId;

    public string name;
    public string avatar; // store indexes of avatar components
    public ClanLocationType location;
    public string description;
    public ClanRecrutationType recrutationType;

    public int requiredMemberTrophies;
    public int clanTrophies;
    public int clanMaxSize;
    public int clanSize;

    public Dictionary<string, ClanMemberData> clanMembers = new Dictionary<string, ClanMemberData>();
    public Dictionary<string, ClanCardRequestData> cardRequests = new Dictionary<string, ClanCardRequestData>();
    public Dictionary<string, ClanInvitationWithMemberData> memberRequests = new Dictionary<string, ClanInvitationWithMemberData>();
    public Dictionary<string, ClanInvitationWithMemberData> memberInvitations = new Dictionary<string, ClanInvitationWithMemberData>();


    /// <summary>
    /// Compares the dictionary's entry count, not clanSize, against clanMaxSize, and treats a clan
    /// above its limit as full too.
    /// </summary>
    public bool IsClanFull { get { return clanMembers.Count >= clanMaxSize; } }

    public ClanAvatarSettings ClanAvatarSettings
    {
        get
        {
            return AvatarStringToAvatarSettings(avatar);
        }
    }

    public static string AvatarSettingsToAvatarString(ClanAvatarSettings clanAvatarSettings)
    {
        // The order here must match the order AvatarStringToAvatarSettings passes to the
        // ClanAvatarSettings constructor; example: indexes 1 to 7 give "1#2#3#4#5#6#7".
        return "{0}#{1}#{2}#{3}#{4}#{5}#{6}".SetArgs(
            clanAvatarSettings.BannerGraphicIndex,
            clanAvatarSettings.PatternGraphicIndex,
            clanAvatarSettings.SigilGraphicIndex,
            clanAvatarSettings.BorderColorIndex,
            clanAvatarSettings.PatternColor1Index,
            clanAvatarSettings.PatternColor2Index,
            clanAvatarSettings.SigilColorIndex);
    }

    public static ClanAvatarSettings AvatarStringToAvatarSettings(string avatarStr)
    {
        // Null, empty or wrong-count strings log an error and return a default ClanAvatarSettings
        // instead of throwing; "1#2#3" splits into 3 parts and is rejected.
        if (avatarStr.IsNullOrEmpty())
        {
            UnityEngine.Debug.LogError("Clan Avatar string is null!!");
            return new ClanAvatarSettings();
        }

        string[] args = avatarStr.Split('#');

        if (args.Length != 7)
        {
            UnityEngine.Debug.LogError("Clan Avatar string is wrong: incorrect arguments amount: " + args.Length);
            return new ClanAvatarSettings();
        }

        // int.Parse throws FormatException on a non-numeric part, which the checks above do not
        // catch.
        return new ClanAvatarSettings(
            int.Parse(args[0]),
            int.Parse(args[1]),
            int.Parse(args[2]),
            int.Parse(args[3]),
            int.Parse(args[4]),
            int.Parse(args[5]),
            int.Parse(args[6]));
    }


    public string ToJSON()
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(this);
    }

    public static string RecrutationTypeToLocalizationKey(ClanRecrutationType recrutationType)
    {
        // Example: a value named Open becomes "CLAN_RECRUTATION_TYPE_OPEN".
        return "CLAN_RECRUTATION_TYPE_" + recrutationType.ToString().ToUpper();
    }
}
