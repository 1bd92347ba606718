/*
 * Lists the local user's pending clan invitations as panels. Prepare rebuilds the list from
 * User.LocalUser.ClanMemberInvitations, and UpdateView then refreshes each panel. A panel calls
 * back into RemovePanel when its invitation is rejected.
 */
using System.Collections.Generic;
using Core;
using Core.Enums;
using Foundation;
using UnityEngine;

public class GUIBuildClanMenuInvitationsMenu : GUIBuildClanMenuViewModel
{
	#region Public properties

    public GUIBuildClanMenu Parent
    {
        get { return parent; }
    }

    public UIPro.ProListHelper invitesListPLH;
    private UIPro.ProList<GUIBuildClanInvitesPanelInvitePanel> invitesPanelsList;
    
    private List<ClanInvitationWithClanDataWithClanID> clanInvitationDataWithClanIDList;
    
    public bool AreAnyInvitesAvailable 
    {
        get { return areAnyInvitesAvailable; }
        set 
        { 
            areAnyInvitesAvailable = value;
            NotifyProperty("AreAnyInvitesAvailable", AreAnyInvitesAvailable); 
        }
    }

	#endregion Public properties


	#region Public methods

    public override void UpdateView()
    {
        base.UpdateView();
        UpdateInvitesView();
    }

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);
        this.parent = (GUIBuildClanMenu)parent;
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);
        InitInvitesList(User.LocalUser.ClanMemberInvitations);
    }

    public void UpdateInvitesView()
    {
        // No list exists until invitations have been found at least once, so this guards a refresh
        // when there have never been any invites.
        if (invitesPanelsList == null) return;

        foreach (var invitesPanel in invitesPanelsList)
        {
            invitesPanel.UpdateView();
        }
    }

    public void RemovePanel(GUIBuildClanInvitesPanelInvitePanel panel)
    {
        invitesPanelsList.Remove(panel,false);
    }

	#endregion Public methods


	#region Private - Methods

    void InitInvitesList(Dictionary<string, ClanInvitationWithClanData> clanInvitationData)
    {
        // Clears the previous lists before rebuilding, so repeated Prepare calls do not duplicate
        // panels.
        if (clanInvitationDataWithClanIDList != null) clanInvitationDataWithClanIDList.Clear();
        if (invitesPanelsList != null) invitesPanelsList.Clear();

        AreAnyInvitesAvailable = clanInvitationData.Count > 0;

        // With no invitations, the old cleared list is kept and no panels are created.
        if (!AreAnyInvitesAvailable) return;

        // A new ProList is created on each rebuild, bound to the helper assigned in the inspector.
        invitesPanelsList = new UIPro.ProList<GUIBuildClanInvitesPanelInvitePanel>(invitesListPLH);
        foreach (var pair in clanInvitationData)
        {   
            var panel = invitesPanelsList.AddNew();

            // The dictionary key is the clan id, kept alongside the invitation so the panel can
            // act on that clan.
            panel.Init(new ClanInvitationWithClanDataWithClanID(pair.Value, pair.Key), this);
        }
    }

	#endregion Private - Methods


	#region Private - Members

    private GUIBuildClanMenu parent;
    private bool areAnyInvitesAvailable;

	#endregion Private - Members
}
