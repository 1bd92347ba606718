/*
 * Wraps a User, and optionally that player's clan member record, as read-only profile values for
 * display. Most getters read the User on every access, and IsInClan records which constructor was
 * used rather than looking at the data.
 */
using UnityEngine;

public class GUIBildPlayerProfileData 
{
    private User userData;
    private ClanMemberData memberData;
    private bool isInClan;

    /// <summary>
    /// Used for a player outside a clan: IsInClan stays false and there is no member record.
    /// </summary>
    public GUIBildPlayerProfileData(User userData)
    {
        this.userData = userData;
        memberData = null;
        isInClan = false;   
    }

    /// <summary>
    /// Marks the player as in a clan whatever memberData holds, so IsInClan is true even if null is
    /// passed here.
    /// </summary>
    public GUIBildPlayerProfileData(User userData, ClanMemberData memberData)
    {
        this.userData = userData;
        this.memberData = memberData;
        this.isInClan = true;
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
            // Looks the arena up on each read and returns its code name, not a localized title.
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
            return 0;
        }
    }

    public int CardsFound
    {
        get
        {
            return 0;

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
            return 0;
        }
    }

    public int TotalDonations
    {
        get
        {
            // Needs the member record, which the one-argument constructor leaves null, so read
            // this only when IsInClan is true.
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
        // The clan code is the User's Clan value itself.
        get { return userData.Clan; }
    }

    public string ClanAvatar
    {
        get { return userData.ClanAvatar; }
    }

}
