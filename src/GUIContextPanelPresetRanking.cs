/*
 * Context menu for a player picked from a ranking list, with a Profile button and an Invite to
 * Clan button. Set stores the target id that both click handlers read at click time, and Prepare
 * enables inviting only when it is allowed.
 */
using System.Collections.Generic;
using System.Linq;

public class GUIContextPanelPresetRanking : GUIContextPanelPresetBase
{
    public enum ButtonName
    {
        None = 0,
        Profile = 1,
		Invite = 2
    }
    
    string userID;

    public string UserId { get{ return this.userID; } }

    public GUIContextPanelPresetRanking(List<GUIContextPanelButton> buttons = null) : base(GUIContextPanelPresetType.Ranking, buttons) { }

    public static GUIContextPanelPresetRanking CreateFromTemplate()
    {
        var newPreset = new GUIContextPanelPresetRanking();

        newPreset.buttons.Add(new GUIContextPanelButton(
                "Profile",
                ButtonColorType.Blue,
                () =>
                {
                    PersistentSingleton<UserProfileManager>.instance.GetUserProfile(
                        newPreset.UserId,
                        (newUserProfile) =>
                        {
                            // The fetched profile's user id is overwritten with the id this preset
                            // was set with before the profile page model is built from it.
                            newUserProfile.User.UserId = newPreset.userID;
                            
                            // Unlike the clan preset, this opens the profile through the main menu
                            // controller, going to the clan menu with the player profile page as
                            // its starting mode.
                            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(
                                    GUIBuildViewModelType.ClanMenu,
                                    new GUIBuildClanMenu.ClanWindowModeParameters(
                                        Core.Enums.ClanMenuType.PlayerProfile, 
                                        new GUIBuildClanMenuPlayerProfileMenuDataModel(Singleton<GUIBuild>.instance.MainMenuController, newUserProfile.User, newUserProfile.ClanMemberData)
                                    ),
                                    false
                            );
                            
                        },
                        () =>
                        {
                            GUICommon.OnRequestGenericFail("CLAN_SEE_PROFILE");
                        });
                },
                (int)ButtonName.Profile));

				newPreset.buttons.Add(new GUIContextPanelButton(
                "Invite to Clan",
                ButtonColorType.Blue,
                () =>
                {
					PersistentSingleton<ClanManager>.instance.InviteUserToClan(newPreset.UserId);
                },
                (int)ButtonName.Invite));
        return newPreset;
    }

    public GUIContextPanelPresetRanking Set(string userID)
    {
        this.userID = userID;
        return this;
    }

	public override void Prepare()
    {
        base.Prepare();
        
        // Invite always stays visible and only its interactability changes. It needs the invite
        // permission and no pending invitation for this user id in the local clan's invitation
        // table.
        var inviteButton = this.buttons.First(b => b.ButtonName == (int)ButtonName.Invite);
		
        inviteButton.IsInteractable = PersistentSingleton<ClanManager>.instance.IsLocalUserInClanAndCanPerformClanAction(Core.Enums.ClanActionType.InviteUser) && !PersistentSingleton<ClanManager>.instance.LocalUserClan.memberInvitations.ContainsKey(userID);
    }
}
