/*
 * Pairs a clan invitation with its clan id and shows it as one list row with info, accept and
 * reject actions. Init must run before UpdateView, which reads the stored invitation to fill the
 * name, trophies and avatar. Each action calls ClanManager with the stored id and reacts through
 * callbacks. Info and accept navigate the clan menu through the owning invitations menu, and a
 * successful reject removes the row from it.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Both values are set only by the constructor and exposed through read-only properties.
/// </summary>
public class ClanInvitationWithClanDataWithClanID
{
	#region Constructors

    public ClanInvitationWithClanDataWithClanID(ClanInvitationWithClanData clanInvitationData, string clanID)
    {
        this.clanInvitationData = clanInvitationData;
        this.clanID = clanID;
    }

	#endregion Constructors


	#region Public properties

    public ClanInvitationWithClanData ClanInvitationData
    {
        get { return clanInvitationData; }
    }

    public string ClanID
    {
        get { return clanID; }
    }

	#endregion Public properties


	#region Private - Members

    private ClanInvitationWithClanData clanInvitationData;
    private string clanID;

	#endregion Private - Members
}

public class GUIBuildClanInvitesPanelInvitePanel : UIPro.ProListElement
{
	#region Public fields

    public GUIClanAvatarController clanAvatar;
    public TextMeshProUGUI clanNameLabel;
    public TextMeshProUGUI clanTrophies;

	#endregion Public fields


	#region Public methods

    public void UpdateView()
    {
        clanNameLabel.text = clanInvitationData.clanName;
        clanTrophies.text = clanInvitationData.clanTrophies.ToString();
        // The avatar is stored in the invitation as a string and is converted to settings before
        // display.
        clanAvatar.SetAvatarValues(ClanData.AvatarStringToAvatarSettings(clanInvitationData.clanAvatar));
    }

    public void Init(ClanInvitationWithClanDataWithClanID clanInvitationDataWithClanId, GUIBuildClanMenuInvitationsMenu parent)
    {
        clanInvitationData = clanInvitationDataWithClanId.ClanInvitationData;
        clanId = clanInvitationDataWithClanId.ClanID;
        this.parent = parent;
    }

    public void OnInfoClick()
    {
        // On success the fetched clan opens in the clan info menu; on failure a red message is
        // shown.
        PersistentSingleton<ClanManager>.instance.GetClan(clanId, OnGetClanSuccess, OnGetClanFailed, true);
    }

    public void OnAcceptClick()
    {
        // After accepting, the info menu is built from ClanManager's LocalUserClan instead of the
        // invitation data.
        PersistentSingleton<ClanManager>.instance.AcceptInvitationToClan(clanId, OnAcceptInvitationSuccess, OnAcceptClanInvitationFailed);
    }

    public void OnRejectClick()
    {
        // Only a successful reject removes the row; on failure the generic request-fail message is
        // shown and the row stays.
        PersistentSingleton<ClanManager>.instance.RejectInvitationToClan(clanId, RemoveThisPanel, FloatingText.instance.ShowRequestFail);
    }

	#endregion Public methods


	#region Private - Methods

    void RemoveThisPanel()
    {
        parent.RemovePanel(this);
    }

    void OnGetClanSuccess(ClanData clanData)
    {
        parent.Parent.clanMenuController.GoToMenu(Core.Enums.ClanMenuType.ClanInfo, new GUIBuildClanMenuClanInfoMenuDataModel(parent.Parent.clanMenuController, clanData));
    }

    void OnGetClanFailed()
    {
        FloatingText.instance.Show(Foundation.LocalizationService.Instance.Get("CLAN_GET_CLAN_FAILED"), UnityEngine.Color.red);
    }

    void OnAcceptInvitationSuccess()
    {
        parent.Parent.clanMenuController.GoToMenu(Core.Enums.ClanMenuType.ClanInfo, new GUIBuildClanMenuClanInfoMenuDataModel(parent.Parent.clanMenuController, PersistentSingleton<ClanManager>.instance.LocalUserClan));
    }

    void OnAcceptClanInvitationFailed()
    {
        FloatingText.instance.Show(Foundation.LocalizationService.Instance.Get("CLAN_ACCEPT_CLAN_INVITATION_FAILED"), UnityEngine.Color.red);
    }

	#endregion Private - Methods


	#region Private - Members

    private ClanInvitationWithClanData clanInvitationData;
    private GUIBuildClanMenuInvitationsMenu parent;
    private string clanId;

	#endregion Private - Members
}
