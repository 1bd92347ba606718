/*
 * Read-only data model handed to the clan player profile menu, exposing a User's stats and clan
 * fields plus an optional clan member record. Most getters read the User on each access, so they
 * reflect that object when UpdateView asks.
 */
using UnityEngine;

public class GUIBuildClanMenuPlayerProfileMenuDataModel : GUIBuildClanMenuDataModel
{
    private User userData;
    private ClanMemberData memberData;
    private bool isInClan;

    /// <summary>
    /// IsInClan comes from whether a member record was passed. Omitting it, as the join request
    /// panel does, marks the player as not in a clan.
    /// </summary>
    public GUIBuildClanMenuPlayerProfileMenuDataModel(MenuController source, User userData, ClanMemberData memberData = null) : base(source)
    {
        this.userData = userData;
        this.memberData = memberData;
        isInClan = memberData != null;
    }

    public bool IsInClan
    {
        get { return isInClan; }
    }

    public Texture2D PlayerAvatar
    {
        get
        {
            return null;
        }
    }

    public string PlayerName
    {
        get
        {
            return userData.Name;
        }
    }

    public string PlayerRefferal
    {
        get
        {
            return userData.ReferralCode;
        }
    }

    public string PlayerArena
    {
        get
        {
            return userData.GetCurrentArena().arenaCodeName;
        }
    }

    public int AttacksWon
    {
        get
        {
            return userData.WinsAttacks;
        }
    }

    public int DefencesWon
    {
        get
        {
            // Defences are all wins minus attack wins, so 40 wins with 25 from attacks gives 15.
            return userData.Wins - userData.WinsAttacks;
        }
    }

    public int CardsFound
    {
        get
        {
            return userData.UniqueCardsCount;
        }
    }

    public int Trophies
    {
        get
        {
            return userData.Trophies;
        }
    }

    public int HighestTrophies
    {
        get
        {
            return userData.MaxTrophies;
        }
    }

    public int TotalDonations
    {
        get
        {
            // Throws a NullReferenceException when no member record was given. The menu reads this
            // only when IsInClan is true.
            return memberData.givenCards;
        }
    }

    public string PlayerID
    {
        get { return userData.UserId; }
    }

    public string ClanName
    {
        get { return userData.ClanName; }
    }

    public string ClanCode
    {
        get { return userData.Clan; }
    }

    public string ClanAvatar
    {
        get { return userData.ClanAvatar; }
    }

}
