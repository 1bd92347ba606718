using System;
using Core.Enums;
using Foundation;
using TMPro;
using UIPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;



/// <summary>
/// Single clan entry on the searched clans list.
/// </summary>
public class GUIBuildClanPanel : ProListElement
{
    /// <summary>
    /// Clan position inside searched clans list.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI positionText = null;

    /// <summary>
    /// Clan's name.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI clanNameText = null;

    /// <summary>
    /// Number of memebers/Maximum number of members
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI memebersCountText = null;

    /// <summary>
    /// Clan's rank, shown as the clan's trophies.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI clanRankText = null;

    /// <summary>
    /// Clan's avatar.
    /// </summary>
    [SerializeField]
    private GUIClanAvatarController clanAvatar = null;

    /// <summary>
    /// Join clan button, which will instantly join user to a clan without sending request.
    /// </summary>
    [SerializeField]
    private InteractableElement joinButton = null;

    /// <summary>
    /// Request join clan button, which will send a join request to a clan.
    /// </summary>
    [SerializeField]
    private InteractableElement requestJoinButton = null;

    // DataModel
    private ClanData clanData = null;

    // Position on list
    private int position = 0;

    // Parent
    private GUIBuildClansSearchClanPanel parent = null;

    #region Event Callbacks

    /// <summary>
    /// Action to be performed when an information button is clicked.
    /// </summary>
    public void OnInfoButtonClick()
    {
        // The fetch is forced fresh by the last argument, so the info menu opens with current data
        // rather than the list snapshot; on failure only a generic floating text is shown.
        ClanManager.instance.GetClan(
        clanData.clanId, 
        (ClanData data) => 
        {
        	parent.ParentWindow.clanMenuController.GoToMenu(
            ClanMenuType.ClanInfo, new GUIBuildClanMenuClanInfoMenuDataModel(
                parent.ParentWindow.clanMenuController, data));
        },
        ()=>
        {
        	FloatingText.instance.ShowRequestFail();
        }, 
        true);
    }

    /// <summary>
    /// Action to be performed when a join button is clicked.
    /// </summary>
    public void OnJoinButtonClick()
    {
        ClanManager.instance.AcceptInvitationToClan(clanData.clanId,
            () => 
            {
                OnJoinClanSucces();                
            }, 
            ()=>
            {
                OnAnyRequestFail("JOIN");
            });
    }

    /// <summary>
    /// Action to be performed when a request join button is clicked.
    /// </summary>
    public void OnRequestJoinButtonClick()
    {
        ClanManager.instance.SendInviteRequestToClan(clanData.clanId,
            () => 
            {
                OnRequestJoinClanSucces();                
            }, 
            ()=>
            {
                OnAnyRequestFail("REQUEST_JOIN");
            });
    }

    #endregion

    #region GUI Dispatch

    /// <summary>
    /// Initializes clan panel by given clan and other data.
    /// </summary>
    /// <param name="clanData">Clan data.</param>
    /// <param name="position">Position of panel on the list (starts from 1 - one = first).</param>
    /// <param name="parent">Parent window.</param>
    public void Init(ClanData clanData, int position, GUIBuildClansSearchClanPanel parent)
    {
        // Stored only; the widgets are not touched until UpdateView, which Show calls.
        this.clanData = clanData;
        this.position = position;
        this.parent = parent;

        // Registers inactive-click keys on every Init; the panels are reused across searches, so
        // the key dictionary may already hold these entries.
        SetupKeyGenerators();
    }

    /// <summary>
    /// Updates list elements values.
    /// </summary>
    public override void UpdateView()
    {
        base.UpdateView();
        
        // Position is one-based and already offset by the page, e.g. third clan on page 1 with a
        // page capacity of 50 shows 53.
        positionText.text = position.ToString();

        clanNameText.text = clanData.name;

        clanAvatar.SetAvatarValues(ClanData.AvatarStringToAvatarSettings(clanData.avatar));

        string memebersText = LocalizationService.Instance.Get("CLAN_INFO_MEMBERS");
        string memebersCount = clanData.clanSize + "/" + clanData.clanMaxSize;

        string memebersCountString = string.Format(memebersText, memebersCount);
        // Spaces become line breaks so the localized label and the "12/50" count stack on separate
        // lines; leading and trailing spaces are trimmed first so no empty line appears.
        memebersCountText.text = memebersCountString.Trim().Replace(' ', '\n');

        clanRankText.text = clanData.clanTrophies.ToString();

        // Hide elements, when this clan is user's current clan or if user is already in clan.
        requestJoinButton.gameObject.SetActive(!(PersistentSingleton<ClanManager>.instance.IsLocalUserClanInitialized && clanData.clanId == PersistentSingleton<ClanManager>.instance.LocalUserClan.clanId)
            && clanData.recrutationType == ClanRecrutationType.Applicants);
        // The two buttons are mutually exclusive by recruitment type: Everyone shows join,
        // Applicants shows request; any other type shows neither, and both are hidden for the
        // user's own clan.
        joinButton.gameObject.SetActive(!(PersistentSingleton<ClanManager>.instance.IsLocalUserClanInitialized && clanData.clanId == PersistentSingleton<ClanManager>.instance.LocalUserClan.clanId)
            && clanData.recrutationType == ClanRecrutationType.Everyone);

        // Cannot join when someone is already in any one of clans or clan is full or user's trophies are less than required.
        joinButton.Interactable = !PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan 
            && !clanData.IsClanFull 
            && User.LocalUser.Trophies >= clanData.requiredMemberTrophies;

        // Cannot send request when someone is already in any one of clans or clan is full or user's trophies are less than required
        // or user have requested for this clan, but gamesparks did not send back any information about the new clan.
        requestJoinButton.Interactable = !PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan
            && !User.LocalUser.ClanMemberRequests.ContainsKey(clanData.clanId)
            && User.LocalUser.Trophies >= clanData.requiredMemberTrophies
            && !clanData.IsClanFull;
    }

    /// <summary>
    /// Shows list elements and its children.
    /// </summary>
    public void Show()
    {
        UpdateView();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides list elements and its children.
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Actions to be performed when a clan panel gameobject is about to be destroyed.
    /// </summary>
    public override void Dispose()
    {
        // Only the data reference is dropped; the widgets keep their text until Recycle clears it.
        clanData = null;
    }

    /// <summary>
    /// Actions to be performed when recycle is called on a clan panel gameobject.
    /// </summary>
    public override void Recycle()
    {
        base.Recycle();

        // Clears text so a recycled panel never shows the previous clan before UpdateView runs;
        // the avatar is not reset here and keeps its last values.
        positionText.text = string.Empty;

        clanNameText.text = string.Empty;

        memebersCountText.text = string.Empty;

        clanRankText.text = string.Empty;
    }



    #endregion

    #region Response Callbacks/Modal Callbacks

    private void OnGetClanSuccess(ClanData clanData)
    {
        parent.ParentWindow.clanMenuController.GoToMenu(
            ClanMenuType.ClanInfo, new GUIBuildClanMenuClanInfoMenuDataModel(
            parent.ParentWindow.clanMenuController, clanData));
    }

    private void OnJoinClanSucces()
    {
        FloatingText.instance.Show(LocalizationService.Instance.Get("CLAN_JOIN_SUCCESS"), Color.green);

        // Update view
        parent.ParentWindow.clanMenuController.HideAll(true);
        // All menus are hidden first so the clan info menu opens as the only visible menu, using
        // the user's new current clan rather than the searched entry.
        parent.ParentWindow.clanMenuController.GoToMenu(
            ClanMenuType.ClanInfo, new GUIBuildClanMenuClanInfoMenuDataModel(
                parent.ParentWindow.clanMenuController, User.LocalUser.CurrentClan));

    }

    private void OnRequestJoinClanSucces()
    {
        FloatingText.instance.Show(LocalizationService.Instance.Get("CLAN_REQUEST_JOIN_SUCCESS"), Color.green);
        
        // Update view (this panel and button)
        UpdateView();
    }

    public void OnAnyRequestFail(string key)
    {
        // The key is built from the action, e.g. "JOIN" gives CLAN_JOIN_FAIL and "REQUEST_JOIN"
        // gives CLAN_REQUEST_JOIN_FAIL.
        FloatingText.instance.Show(
            LocalizationService.Instance.Get(string.Format("CLAN_{0}_FAIL", key)),
            Color.red);
    }

    #endregion

    #region Inactive Click

    public override void SetupKeyGenerators()
    {
        base.SetupKeyGenerators();

        InactiveClickKeyGenerators.Add("FT_GUIBuildClanPanel_JoinButton", OnJoinInactiveClick);
        InactiveClickKeyGenerators.Add("FT_GUIBuildClanPanel_RequestJoinButton", OnRequestJoinInactiveClick);
    }

    #region Button Inactive Click Keys Generators

    /// <summary>
    /// Checks run in the same order as the Interactable conditions in UpdateView, so the first
    /// unmet rule picks the message; the generic key covers any state not matched here.
    /// </summary>
    private string OnJoinInactiveClick()
    {
        if (PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan)
        {
            return "FT_JOIN_CLAN_ALREADY_IN_CLAN";
        }

        if (clanData.IsClanFull)
        {
            return "FT_JOIN_CLAN_CLAN_FULL";
        }

        if (User.LocalUser.Trophies < clanData.requiredMemberTrophies)
        {
            return "FT_JOIN_CLAN_NOT_ENOUGH_TROPHIES";
        }

        return "FT_GENERIC_INACTIVE_CLICK";
    }

    private string OnRequestJoinInactiveClick()
    {
        if (PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan)
        {
            return "FT_JOIN_CLAN_ALREADY_IN_CLAN";
        }

        if (clanData.IsClanFull)
        {
            return "FT_JOIN_CLAN_CLAN_FULL";
        }
        
        if (User.LocalUser.Trophies < clanData.requiredMemberTrophies)
        {
            return "FT_JOIN_CLAN_NOT_ENOUGH_TROPHIES";
        }

        // Checked last, so a full clan or a trophy shortfall is reported before an already sent
        // request.
        if (User.LocalUser.ClanMemberRequests.ContainsKey(clanData.clanId))
        {
            return "FT_JOIN_CLAN_REQUEST_ALREADY_SENT";
        }

        return "FT_GENERIC_INACTIVE_CLICK";
    }

    #endregion

    #endregion
}
