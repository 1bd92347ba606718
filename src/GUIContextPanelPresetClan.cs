/*
 * Builds and configures the context menu shown for a clan member. CreateFromTemplate adds six
 * buttons whose click handlers read the preset's user fields at click time. Set fills those
 * fields, and Prepare decides, each time the menu opens, which buttons are visible and whether the
 * kick button works. Set must run before Prepare and before any click, because the handlers
 * capture the preset itself rather than copies of the name and id. Role changes and kicks go
 * through the clan menu on the GUIBuild singleton, while permission checks go to the ClanManager
 * singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUIContextPanelPresetClan : GUIContextPanelPresetBase
{
    /// <summary>
    /// These values are stored as each button's integer ButtonName, and Prepare uses them with
    /// First to find buttons, so every value used there needs a matching button or First throws.
    /// </summary>
    public enum ButtonName
    {
        None = 0,
        Profile = 1,
        PromoteToLeader = 2,
        PromoteToCoLeader = 3,
        PromoteToElder = 4,
        DemoteToMember = 5,
        KickOut = 6
    }
    
    string userName;
    string userID;
    bool isLocalUserClan;
    /// <summary>
    /// Holds the kick button's click handler as the template built it; Prepare puts it back each
    /// time because the Elder path may swap in a handler that only shows a message.
    /// </summary>
    Action defaultKickButtonAction;

    public string UserId { get{ return this.userID; } }
    public bool IsLocalUserClan { get{ return this.isLocalUserClan; } }

    public GUIContextPanelPresetClan(List<GUIContextPanelButton> buttons = null) : base(GUIContextPanelPresetType.Clan, buttons) { }

    /// <summary>
    /// Buttons are added in enum order with Kick out last, and the default-kick capture below
    /// depends on that order.
    /// </summary>
    public static GUIContextPanelPresetClan CreateFromTemplate()
    {
        var newPreset = new GUIContextPanelPresetClan();

        newPreset.buttons.Add(new GUIContextPanelButton(
                "Profile",
                ButtonColorType.Blue,
                () =>
                {
                    // Fetches the profile asynchronously; on success it opens the player profile
                    // page inside the clan menu, and on failure it shows the generic error for the
                    // CLAN_SEE_PROFILE key.
                    PersistentSingleton<UserProfileManager>.instance.GetUserProfile(
                    newPreset.UserId,
                    (newUserProfile) =>
                    {
                        Singleton<GUIBuild>.instance.ClanMenu.clanMenuController.GoToMenu(
                            Core.Enums.ClanMenuType.PlayerProfile,
                            new GUIBuildClanMenuPlayerProfileMenuDataModel(Singleton<GUIBuild>.instance.ClanMenu.clanMenuController, newUserProfile.User, newUserProfile.ClanMemberData));
                    },
                    () =>
                    {
                        GUICommon.OnRequestGenericFail("CLAN_SEE_PROFILE");
                    });
                },
                (int)ButtonName.Profile));

        newPreset.buttons.Add(new GUIContextPanelButton(
                "Promote to Leader",
                ButtonColorType.Orange,
                () =>
                {
                    // Leader promotion goes through AbandonLeadership instead of PromotePlayer,
                    // but success and failure still report under the same CLAN_CHANGE_ROLE key as
                    // the other role buttons.
                    Singleton<GUIBuild>.instance.ClanMenu.AbandonLeadership(
                        newPreset.userName,
                        newPreset.UserId, 
                        Core.Enums.ClanRoleType.Leader,
                        () => {GUICommon.OnRequestGenericSuccess("CLAN_CHANGE_ROLE");},
                        () => {GUICommon.OnRequestGenericFail("CLAN_CHANGE_ROLE");});
                },
                (int)ButtonName.PromoteToLeader));
        newPreset.buttons.Add(new GUIContextPanelButton(
                "Promote to CoLeader",
                ButtonColorType.Orange,
                () =>
                {
                    Singleton<GUIBuild>.instance.ClanMenu.PromotePlayer(
                        newPreset.userName,
                        newPreset.UserId, 
                        Core.Enums.ClanRoleType.CoLeader,
                        () => {GUICommon.OnRequestGenericSuccess("CLAN_CHANGE_ROLE");},
                        () => {GUICommon.OnRequestGenericFail("CLAN_CHANGE_ROLE");});
                },
                (int)ButtonName.PromoteToCoLeader));
        newPreset.buttons.Add(new GUIContextPanelButton(
                "Promote to Elder",
                ButtonColorType.Orange,
                () =>
                {
                    Singleton<GUIBuild>.instance.ClanMenu.PromotePlayer(
                        newPreset.userName,
                        newPreset.UserId, 
                        Core.Enums.ClanRoleType.Elder,
                        () => {GUICommon.OnRequestGenericSuccess("CLAN_CHANGE_ROLE");},
                        () => {GUICommon.OnRequestGenericFail("CLAN_CHANGE_ROLE");});
                },
                (int)ButtonName.PromoteToElder));
        newPreset.buttons.Add(new GUIContextPanelButton(
                "Demote to Member",
                ButtonColorType.Orange,
                () =>
                {
                    Singleton<GUIBuild>.instance.ClanMenu.DemotePlayer(
                        newPreset.userName,
                        newPreset.UserId, 
                        Core.Enums.ClanRoleType.Member,
                        () => {GUICommon.OnRequestGenericSuccess("CLAN_CHANGE_ROLE");},
                        () => {GUICommon.OnRequestGenericFail("CLAN_CHANGE_ROLE");});
                },
                (int)ButtonName.DemoteToMember));
        newPreset.buttons.Add(new GUIContextPanelButton(
                "Kick out",
                ButtonColorType.Red,
                () =>
                {
                    // Unlike the role buttons, kick passes no success or failure callbacks here.
                    Singleton<GUIBuild>.instance.ClanMenu.KickUser(newPreset.userName, newPreset.UserId);
                },
                (int)ButtonName.KickOut));

        // Last() returns the Kick out button only because it is added last; reordering the
        // additions would store another button's handler.
        newPreset.defaultKickButtonAction = newPreset.buttons.Last().OnClick;

        return newPreset;
    }

    /// <summary>
    /// Returns this so callers can chain further calls; it does not refresh button state, so
    /// Prepare is still needed.
    /// </summary>
    public GUIContextPanelPresetClan Set(string userName, string userID, bool isLocalUserClan)
    {
        this.userName = userName;
        this.userID = userID;
        this.isLocalUserClan = isLocalUserClan;
        return this;
    }

    public override void Prepare()
    {
        base.Prepare();

        // Outside the local user's own clan only Profile stays visible, and every other button is
        // hidden, including Kick out.
        if (isLocalUserClan == false)
            foreach (var b in this.buttons)
                b.IsVisible = b.ButtonName == (int)ButtonName.Profile;
        else
        {
            // Each role button is shown only when ClanManager allows moving this member to that
            // role; First throws if the button is missing from the list.
            var b = this.buttons.First(x=>x.ButtonName == (int)ButtonName.PromoteToLeader);
            b.IsVisible = PersistentSingleton<ClanManager>.instance.CanChangeClanRoleOfClanMember(this.userID, Core.Enums.ClanRoleType.Leader);

            b = this.buttons.First(x=>x.ButtonName == (int)ButtonName.PromoteToCoLeader);
            b.IsVisible = PersistentSingleton<ClanManager>.instance.CanChangeClanRoleOfClanMember(this.userID, Core.Enums.ClanRoleType.CoLeader);

            b = this.buttons.First(x=>x.ButtonName == (int)ButtonName.PromoteToElder);
            b.IsVisible = PersistentSingleton<ClanManager>.instance.CanChangeClanRoleOfClanMember(this.userID, Core.Enums.ClanRoleType.Elder);

            b = this.buttons.First(x=>x.ButtonName == (int)ButtonName.DemoteToMember);
            b.IsVisible = PersistentSingleton<ClanManager>.instance.CanChangeClanRoleOfClanMember(this.userID, Core.Enums.ClanRoleType.Member);

            // Both roles are read by user id from the local clan's member table, so the local user
            // and the viewed user both need entries in it.
            var localUserRole = PersistentSingleton<ClanManager>.instance.LocalUserClan.clanMembers[User.LocalUser.UserId].role;
            var userRole = PersistentSingleton<ClanManager>.instance.LocalUserClan.clanMembers[this.userID].role;
            var clanAction = Core.Enums.ClanActionType.None;

            // Maps the target's role to the clan action whose permission governs the kick.
            // Example: a Member target viewed by an Elder gives KickMemberTimeRestricted, a Leader
            // or CoLeader viewer gets KickMemberUnlimited instead, and a Leader target maps to
            // None.
            switch(userRole)
            {
                case Core.Enums.ClanRoleType.Member:
                    if(localUserRole == Core.Enums.ClanRoleType.Leader || localUserRole == Core.Enums.ClanRoleType.CoLeader)
                    {
                        clanAction = Core.Enums.ClanActionType.KickMemberUnlimited;
                    }
                    else
                    {
                        clanAction = Core.Enums.ClanActionType.KickMemberTimeRestricted;
                    }
                    break;
                case Core.Enums.ClanRoleType.Elder:
                    clanAction = Core.Enums.ClanActionType.KickElder;
                    break;
                case Core.Enums.ClanRoleType.CoLeader:
                    clanAction = Core.Enums.ClanActionType.KickCoLeader;
                    break;
                case Core.Enums.ClanRoleType.Leader:
                    clanAction = Core.Enums.ClanActionType.None;
                    break;
                // An unknown role is logged and the action stays None.
                default:
                    Debug.LogError("Unknown ClanRoleType: " + userRole);
                    break;
            }

            b = this.buttons.First(x=>x.ButtonName == (int)ButtonName.KickOut);

            b.IsVisible = PersistentSingleton<ClanManager>.instance.IsLocalUserInClanAndCanPerformClanAction(clanAction);
            // Interactability and the handler are reset on every Prepare because an earlier Elder
            // pass may have disabled the button or replaced its click handler.
            b.IsInteractable = true;
            b.OnClick = this.defaultKickButtonAction;

            // Elders face a kick cooldown. If ClanManager says they cannot kick now but gives an
            // end time, the button stays clickable and only shows when kicking becomes possible;
            // with no end time it is left disabled.
            if(localUserRole == Core.Enums.ClanRoleType.Elder)
            {
                DateTime? userKickBanEndTime;
                b.IsInteractable = PersistentSingleton<ClanManager>.instance.CheckIfCanKickNowAsElder(out userKickBanEndTime);
                if(b.IsInteractable == false)
                {
                    if(userKickBanEndTime != null)
                    {
                        b.IsInteractable = true;
                        b.OnClick = () =>
                        {
                            // The end time is converted to local time and formatted as hours,
                            // minutes, seconds and AM/PM, for example 3:05:09 PM.
                            FloatingText.instance.Show(string.Format("Due to Elder role restrictions, you can't kick that user NOW.\nYou must wait until: {0}.", userKickBanEndTime.Value.ToLocalTime().ToString("h:mm:ss tt")), Color.red);
                        };
                    }
                }
            }
        }
    }
}
