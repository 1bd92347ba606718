using UnityEngine;
using UIPro;
using System.Collections.Generic;
using System;
using Core.Enums;
using Foundation;
using Foundation.Tasks;

/// <summary>
/// ClanInvitationWithMemberData object and clan members corresponding userID object.
/// </summary>
public class ClanInvitationWithMemberDataWithUserID
{
    /// <summary>
    /// Pairs a join request with the id of the user who sent it, since the request dictionary keeps
    /// the id only as its key.
    /// </summary>
    private ClanInvitationWithMemberData clanInvitationData;
    private string userId;

    /// <summary>
    /// Initializes new object by given clanInvitationData object and userID string.
    /// </summary>
    /// <param name="clanInvitationData">ClanInvitationWithMemberData object to be stored.</param>
    /// <param name="userId">User's id object to be stored.</param>
    public ClanInvitationWithMemberDataWithUserID(ClanInvitationWithMemberData clanInvitationData, string userId) 
    {
        this.clanInvitationData = clanInvitationData;
        this.userId = userId;
    }

    /// <summary>
    /// ClanInvitationWithMemberData object getter.
    /// </summary>
    public ClanInvitationWithMemberData ClanInvitationData { get { return clanInvitationData; } }

    /// <summary>
    /// UserID string getter.
    /// </summary>
    public string UserId { get { return userId; } }
}

public class GUIBuildClanMenuJoinRequestsMenu : GUIBuildClanMenuViewModel
{
    /// <summary>
    /// Helper for join requests list.
    /// </summary>
    public ProListHelper joinRequestsListPH = null;

    /// <summary>
    /// Join request panels list. 
    /// </summary>
    private ProList<GUIBuildClanMenuJoinRequestsMenuJoinRequestPanel> joinRequestPanelsList = null;

    /// <summary>
    /// Clan's requests list. 
    /// </summary>
    private List<ClanInvitationWithMemberDataWithUserID> clanInvitationDataWithUserIDList = null;

    private GUIBuildClanMenu parent = null;
    public GUIBuildClanMenu Parent { get { return parent; } }

    // Clan's join requests
    private Dictionary<string, ClanInvitationWithMemberData> joinRequests = null;

    // Any requests available
    private bool isAnyRequestAvailable = false;
    public bool IsAnyRequestAvailable
    {
        get { return isAnyRequestAvailable; }
        set
        {
            isAnyRequestAvailable = value;
            NotifyProperty("IsAnyRequestAvailable", IsAnyRequestAvailable);
        }
    }

    #region Update GUI

    /// <summary>
    /// Updates whether any join request is available.
    /// </summary>
    private void UpdateNoJoinRequestsInfoVisibility()
    {
        IsAnyRequestAvailable = joinRequestPanelsList.Count > 0;
    }

    /// <summary>
    /// Calls UpdateView on each of visible applicants panels.
    /// </summary>
    private void UpdateRequestsViews()
    {
        foreach (GUIBuildClanMenuJoinRequestsMenuJoinRequestPanel panel in joinRequestPanelsList)
        {
            panel.UpdateView();
        }
        UpdateNoJoinRequestsInfoVisibility();
    }

    public override void UpdateView()
    {
        base.UpdateView();

        UpdateRequestsViews();
    }

    #endregion

    #region GUI Dispacth

    /// <summary>
    /// Called on object initialization.
    /// </summary>
    /// <param name="parent">Window parent (controller).</param>
    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);

        this.parent = (GUIBuildClanMenu)parent;
    }

    /// <summary>
    /// Called before showing window to the player.
    /// </summary>
    /// <param name="dataModel">Data model for window.</param>
    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);

        // Requires the local user to be in a clan; a null current clan throws here.
        joinRequests = User.LocalUser.CurrentClan.memberRequests;

        InitRequestsList();
    }

    /// <summary>
    /// Removes join requests panel on the list, keeping rest of it untouched.
    /// </summary>
    /// <param name="panel">Panel to be removed.</param>
    public void RemovePanel(GUIBuildClanMenuJoinRequestsMenuJoinRequestPanel panel)
    {
        // The removed panel is destroyed; the backing request list is left unchanged.
        joinRequestPanelsList.Remove(panel, destroyGameObject: true);
        UpdateNoJoinRequestsInfoVisibility();
    }

    /// <summary>
    /// Initializes requests list.
    /// </summary>
    private void InitRequestsList()
    {
        if (joinRequestPanelsList != null)
        {
            // Panels from the previous Prepare are cleared before a fresh list is built, so each
            // Prepare reflects only the current requests.
            joinRequestPanelsList.Clear(true);
        }

        if (clanInvitationDataWithUserIDList != null)
        {
            clanInvitationDataWithUserIDList.Clear();
        }

        // Convert clan members requests dictionary to list.
        clanInvitationDataWithUserIDList = new List<ClanInvitationWithMemberDataWithUserID>();

        foreach (KeyValuePair<string, ClanInvitationWithMemberData> entry in joinRequests)
        {
            clanInvitationDataWithUserIDList.Add(
                new ClanInvitationWithMemberDataWithUserID(entry.Value, entry.Key));
        }

        // Create clan members requests list.
        joinRequestPanelsList = new ProList<GUIBuildClanMenuJoinRequestsMenuJoinRequestPanel>(joinRequestsListPH);

        for (int i = 0; i < clanInvitationDataWithUserIDList.Count; i++)
        {
            GUIBuildClanMenuJoinRequestsMenuJoinRequestPanel panel 
                = joinRequestPanelsList.AddNew(Vector3.zero);
            
            panel.Init(clanInvitationDataWithUserIDList[i], this);
        }
    }

    #endregion
}
