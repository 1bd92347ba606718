/*
 * Shows one pending request to join the clan as a list row and carries out what its buttons
 * trigger. Init must run before UpdateView, because UpdateView reads the invitation data that Init
 * stores. The stored user id is what the info, accept and reject calls send to the managers. After
 * an accept or reject succeeds, the row asks its owning menu to remove it. Info opens the player's
 * profile through the parent's clan menu controller, and every failure shows the shared
 * request-failed text.
 */
using Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UIPro;
using Enums = Core.Enums;

public class GUIBuildClanMenuJoinRequestsMenuJoinRequestPanel : ProListElement
{
    public TextMeshProUGUI userNameLabel;
    public TextMeshProUGUI userLevelLabel;
    public TextMeshProUGUI trophiesLabel;

    private ClanInvitationWithMemberData clanInvitationData;
    private string userId;
    private GUIBuildClanMenuJoinRequestsMenu parent;

    public void UpdateView()
    {
        userNameLabel.text = clanInvitationData.userName;
        userLevelLabel.text = clanInvitationData.userLevel.ToString();
        trophiesLabel.text = clanInvitationData.userTrophies.ToString();
    }

    /// <summary>
    /// The invitation record is only used for the labels, while the id taken here drives every
    /// server call.
    /// </summary>
    public void Init(ClanInvitationWithMemberDataWithUserID clanInvitationDataWithUserID, GUIBuildClanMenuJoinRequestsMenu parent)
    {
        this.clanInvitationData = clanInvitationDataWithUserID.ClanInvitationData;
        this.userId = clanInvitationDataWithUserID.UserId;
        this.parent = parent;
    }

    // Clicked on Info button
    public void OnInfoClick()
    {
        // Fetches the profile asynchronously, and the result arrives in OnFindUserSuccess or
        // OnFindUserFail.
        PersistentSingleton<UserProfileManager>.instance.GetUserProfile(userId, OnFindUserSuccess, OnFindUserFail, true);
    }

    //Clicked on button check
    public void OnAcceptClick()
    {
        PersistentSingleton<ClanManager>.instance.AcceptInviteRequest(userId, OnAcceptSuccess, FloatingText.instance.ShowRequestFail);
    }

    //Clicked on button X
    public void OnRejectClick()
    {
        PersistentSingleton<ClanManager>.instance.RejectInviteRequest(userId, OnRejectSuccess, FloatingText.instance.ShowRequestFail);
    }

    private void OnFindUserSuccess(UserProfile userProfile)
    {
        // Passes no member record, so the profile data model reports this player as not in a clan.
        // This lets the profile menu's invite checks treat them as invitable.
        parent.Parent.clanMenuController.GoToMenu(Enums.ClanMenuType.PlayerProfile, new GUIBuildClanMenuPlayerProfileMenuDataModel(parent.Parent.clanMenuController, userProfile.User));
    }

    private void OnAcceptSuccess()
    {
        RemoveThisPanel();
    }

    private void OnRejectSuccess()
    {
        RemoveThisPanel();
    }

    private void OnFindUserFail()
    {
        FloatingText.instance.ShowRequestFail();
    }

    /// <summary>
    /// Leaves removal to the parent menu, which owns the list this row belongs to.
    /// </summary>
    private void RemoveThisPanel()
    {
        parent.RemovePanel(this);
    }
}
