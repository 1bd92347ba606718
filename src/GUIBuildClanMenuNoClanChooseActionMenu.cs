/*
 * Menu for users without a clan, offering to create a clan, search for one or open invitations,
 * all through the parent GUIBuildClanMenu. UpdateView reads the local user's invitation count and
 * sets the flag that says whether any exist. Init keeps the parent cast to GUIBuildClanMenu, so
 * this menu only works when hosted there, and Dispose clears it.
 */
using Core.Enums;

public class GUIBuildClanMenuNoClanChooseActionMenu : GUIBuildClanMenuViewModel
{
    GUIBuildClanMenu parentWindow;

    bool areAnyInvitationsAvailable;

    int invitationsAmount;

    public bool AreAnyInvitationsAvailable
    {
        get
        {
            return areAnyInvitationsAvailable;
        }
        set
        {
            areAnyInvitationsAvailable = value;
            NotifyProperty("AreAnyInvitationsAvailable", AreAnyInvitationsAvailable);
        }
    }

    public int InvitationsAmount
    {
        get
        {
            return invitationsAmount;
        }
        set
        {
            invitationsAmount = value;
            NotifyProperty("InvitationsAmount", InvitationsAmount);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void OnCreateClanButtonClick()
    {
        parentWindow.clanMenuController.GoToMenu(ClanMenuType.CreateEditClan);
    }

    public void OnSearchButtonClick()
    {
        // Goes through the parent's tab handler so that the Clans tab is highlighted and the open
        // menus are hidden as well.
        parentWindow.OnClansClick();
    }

    public void OnInvitesButtonClick()
    {
        parentWindow.clanMenuController.GoToMenu(ClanMenuType.ClanInvites);
    }

    public override void UpdateView()
    {
        InvitationsAmount = User.LocalUser.ClanMemberInvitations.Count;
        // Set after the count, so for example 0 invitations gives false.
        AreAnyInvitationsAvailable = InvitationsAmount > 0;
    }

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);

        parentWindow = (GUIBuildClanMenu)parent;
    }

    public override void Dispose()
    {
        base.Dispose();
        parentWindow = null;
    }
}
