/*
 * Runs the clan window, a tabbed container whose sub-menus are hosted by clanMenuController. Its
 * title, tab visibility and back button are exposed as properties passed to NotifyProperty. Show
 * keeps the loading throbber up until ClanManager has checked the local user's clan data, then
 * opens the menu named in the window parameters and subscribes to member-added messages. Hide
 * unsubscribes. Each menu change recomputes the title, the tabs and the highlighted tab from the
 * new menu type and its data model. The clan actions (leave, delete, kick, role changes) are
 * wrapped in confirmation popups that call ClanManager only on accept.
 */
using UnityEngine;
using UIPro;
using System;
using Core.Enums;
using Foundation;

public class GUIBuildClanMenu : GUIBuildViewModel
{
    /// <summary>
    /// Window parameters naming the sub-menu that Show opens first, with an optional data model for
    /// it. Hide also reads menuType to decide whether to return to chat.
    /// </summary>
    public class ClanWindowModeParameters : WindowModeParameters
    {
        public ClanMenuType menuType;
        public GUIBuildDataModel dataModel;

        public ClanWindowModeParameters(ClanMenuType menuType, GUIBuildDataModel dataModel = null)
        {
            this.menuType = menuType;
            this.dataModel = dataModel;
        }
    }

    public GUIBuildClanLocationSelector clanLocationSelector;

    public GUIBuildClanMenuEditAvatarPanel editAvatarPanel;


    public ProMenuController clanMenuController;

    public StatesGroupProButton tabsGroup;

    /// <summary>
    /// True while a ClanManager request runs. The throbber's WaitFor lambdas poll it, so every
    /// success and failure path must clear it, or the throbber stays up.
    /// </summary>
    bool isRequestPending;

    bool isBackButtonVisible;

    bool areTabsVisible;

    string titleText;

    #region View Data model
    public GUIBuildClanLocationSelector ClanLocationSelector
    {
        get
        {
            return clanLocationSelector;
        }
    }

    public bool IsBackButtonVisible
    {
        get
        {
            return isBackButtonVisible;
        }
        set
        {            
            isBackButtonVisible = value;
            NotifyProperty("IsBackButtonVisible", IsBackButtonVisible);
        }
    }

    public bool AreTabsVisible
    {
        get
        {
            return areTabsVisible;
        }
        set
        {
            areTabsVisible = value;
            NotifyProperty("AreTabsVisible", AreTabsVisible);
        }
    }

    public string TitleText
    {
        get
        {
            return titleText;
        }
        set
        {
            titleText = value;
            NotifyProperty("TitleText", TitleText);
        }
    }
    #endregion

    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);

        // Each hosted sub-menu gets this window as its parent. Sub-menus such as the no-clan menu
        // cast that parent back to GUIBuildClanMenu.
        foreach (var viewModel in clanMenuController.MenuViewModels)
        {
            viewModel.Value.Init(this);
        }

        // Builds the selector's elements now, because its Show searches them.
        clanLocationSelector.Init();
    }

    public void OnMyProfileClick()
    {
        // Tab indices are 0 for My Profile, 1 for My Clan and 2 for Clans, the same indices
        // OnMenuChanged selects.
        tabsGroup.SelectButton(0);

        clanMenuController.HideAll(true);

        ClanMemberData memberData = null;
        // memberData stays null until the local clan is initialized. Otherwise it is looked up in
        // clanMembers by the local user's id.
        if (ClanManager.instance.IsLocalUserClanInitialized)
            memberData = ClanManager.instance.LocalUserClan.clanMembers[User.LocalUser.UserId];

        clanMenuController.GoToMenu(ClanMenuType.PlayerProfile, new GUIBuildClanMenuPlayerProfileMenuDataModel(clanMenuController, User.LocalUser, memberData));        
    }

    public void OnMyClanClick()
    {
        tabsGroup.SelectButton(1);

        clanMenuController.HideAll(true);

        // Users without a clan get the choose-action menu instead of clan info.
        if (ClanManager.instance.IsLocalUserInAnyClan)
        {
            clanMenuController.GoToMenu(ClanMenuType.ClanInfo, new GUIBuildClanMenuClanInfoMenuDataModel(clanMenuController, ClanManager.instance.LocalUserClan));
        }
        else
        {
            clanMenuController.GoToMenu(ClanMenuType.NoClanChooseAction);
        }
    }

    public override void Show()
    {
        base.Show();

        // Set before WaitFor so the throbber stays until OnLocalUserClanInitializationSucces or
        // OnLocalUserClanInitializationFail clears the flag.
        isRequestPending = true;

        LoadingThrobber.instance.WaitFor(() => !isRequestPending);

        ClanManager.instance.CheckLocalUserClanInitialization(() =>
        {
            // A null windowModeParameters stays null through the cast and leaves the current menu
            // as it is. Any object of another type would throw here.
            ClanWindowModeParameters parameters = (ClanWindowModeParameters)windowModeParameters;

            if (parameters != null)
            {
                clanMenuController.GoToMenu(parameters.menuType, parameters.dataModel);
            }

            // Subscribed only after initialization succeeds. Removing a handler that was never
            // added is a no-op, so Hide's -= is harmless after a failure.
            GlobalMessage.onAddedClanMember += OnAddedClanMember;

            AnalyticsManager.SendScreen(AnalyticsScreen.Clan, AnalyticsSource.Clan);

            OnLocalUserClanInitializationSucces();
        },
        OnLocalUserClanInitializationFail);
    }

    public override void Hide()
    {
        base.Hide();

        GlobalMessage.onAddedClanMember -= OnAddedClanMember;

        // Closing a window that was opened on a player profile hands control back to the in-game
        // chat when the chat flagged that a profile was to be shown.
        ClanWindowModeParameters parameters = (ClanWindowModeParameters)windowModeParameters;

        if ((parameters != null) && (parameters.menuType == ClanMenuType.PlayerProfile))
        {
            if (Singleton<GUIBuild>.instance.inGameChat.IsPlayerProfileToBeShown)
            {
                InGameChatManager.instance.ShowChatAfterPlayerProfileIsShown();
            }
        }
    }

    public override void HideAll()
    {
        HideAllBoth();
    }

    public void OnClansClick()
    {
        tabsGroup.SelectButton(2);

        clanMenuController.HideAll(true);
        clanMenuController.GoToMenu(ClanMenuType.ClanSearch);
    }

    #region Requests
    /// <summary>
    /// Runs after the refresh started by OnAddedClanMember, when the local user has just been added
    /// to a clan. It switches to that clan's info and shows the join-accepted message.
    /// </summary>
    void OnLocalUserClanDataRefresh()
    {
        isRequestPending = false;

        clanMenuController.HideAll(true);
        clanMenuController.GoToMenu(ClanMenuType.ClanInfo, new GUIBuildClanMenuClanInfoMenuDataModel(clanMenuController, ClanManager.instance.LocalUserClan));
        FloatingText.instance.Show(LocalizationService.Instance.Get("CLAN_JOIN_REQUEST_ACCEPTED"), Color.green);
    }

    void OnLocalUserClanInitializationSucces()
    {
        isRequestPending = false;
    }

    void OnLocalUserClanInitializationFail()
    {
        isRequestPending = false;
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        clanMenuController.onMenuChanged += OnMenuChanged;
    }

    protected override void OnDestroy()
    {
        clanMenuController.onMenuChanged -= OnMenuChanged;

        base.OnDestroy();
    }

    void Start()
    {
        Init(null);
    }

    void OnMenuChanged(int previousType, int currentType, GUIDataModel currentTypeDataModel)
    {
        // The back button shows when the sub-menu is not at its main menu or the parent controller
        // is past its first window. It is hidden only when both are at their start.
        IsBackButtonVisible = !clanMenuController.IsInMainMenu || !this.ParentController.IsAtFirstWindow;

        // Sets the title, tab visibility and highlighted tab for each menu type. Views of another
        // player or another clan hide the tabs.
        switch ((ClanMenuType)currentType)
        {
            case ClanMenuType.None:
                break;
            case ClanMenuType.PlayerProfile:
                // Assumes PlayerProfile always comes with a player-profile data model. A null
                // model would throw at PlayerID.
                GUIBuildClanMenuPlayerProfileMenuDataModel playerData = (GUIBuildClanMenuPlayerProfileMenuDataModel)currentTypeDataModel;
                if (playerData.PlayerID == User.LocalUser.UserId)
                {
                    TitleText = LocalizationService.Instance.Get("CLAN_MENU_MY_PROFILE_TITLE");
                    AreTabsVisible = true;
                    tabsGroup.SelectButton(0);
                }
                else
                {
                    TitleText = LocalizationService.Instance.Get("CLAN_MENU_OTHER_PLAYER_PROFILE");
                    AreTabsVisible = false;
                }
                break;
            case ClanMenuType.CreateEditClan:
                // Both branches show the tabs on tab 1 and differ only in the title.
                if (ClanManager.instance.IsLocalUserInAnyClan)
                {
                    TitleText = LocalizationService.Instance.Get("CLAN_MENU_EDIT_CLAN_TITLE");
                    AreTabsVisible = true;
                    tabsGroup.SelectButton(1);
                }
                else
                {
                    TitleText = LocalizationService.Instance.Get("CLAN_MENU_CREATE_CLAN_TITLE");
                    AreTabsVisible = true;
                    tabsGroup.SelectButton(1);
                }
                break;
            case ClanMenuType.ClanSearch:
                TitleText = LocalizationService.Instance.Get("CLAN_MENU_SEARCH_CLAN_TITLE");
                AreTabsVisible = true;
                tabsGroup.SelectButton(2);
                break;
            case ClanMenuType.ClanInvites:
                TitleText = LocalizationService.Instance.Get("CLAN_MENU_CLAN_INVITATIONS_TITLE");
                AreTabsVisible = true;
                tabsGroup.SelectButton(1);
                break;
            case ClanMenuType.ClanInfo:
                GUIBuildClanMenuClanInfoMenuDataModel infoData = (GUIBuildClanMenuClanInfoMenuDataModel)currentTypeDataModel;
                // The && stops before LocalUserClan is read if initialization is not done. For
                // example, a clan opened from search with a different clanId gets the other-clan
                // title and no tabs.
                if (ClanManager.instance.IsLocalUserClanInitialized && infoData.ClanData.clanId == ClanManager.instance.LocalUserClan.clanId)
                {
                    TitleText = LocalizationService.Instance.Get("CLAN_MENU_MY_CLAN_TITLE");
                    AreTabsVisible = true;
                    tabsGroup.SelectButton(1);
                }
                else
                {
                    TitleText = LocalizationService.Instance.Get("CLAN_MENU_OTHER_CLAN_TITLE");
                    AreTabsVisible = false;
                }
                break;
            case ClanMenuType.NoClanChooseAction:
                TitleText = LocalizationService.Instance.Get("CLAN_MENU_NO_CLAN_TITLE");
                AreTabsVisible = true;
                tabsGroup.SelectButton(1);
                break;
            case ClanMenuType.ClanJoinRequests:
                TitleText = LocalizationService.Instance.Get("CLAN_MENU_JOIN_REQUESTS_TITLE");
                AreTabsVisible = true;
                tabsGroup.SelectButton(1);
                break;
            default:
                // Reached for a ClanMenuType value with no case above. The title and tabs keep
                // their previous state.
                Debug.LogError("Undefined case in OnMenuChanged in GUIBuildClanMenu!");
                break;
        }
    }

    void OnAddedClanMember(string memberUid, ClanMemberData memberData, string clanId)
    {
        // Reacts only when the added member is the local user. It then refreshes the clan data
        // behind the throbber, and OnLocalUserClanDataRefresh navigates on success.
        if (memberUid == User.LocalUser.UserId)
        {
            isRequestPending = true;

            LoadingThrobber.instance.WaitFor(() => !isRequestPending);

            ClanManager.instance.CheckLocalUserClanInitialization(OnLocalUserClanDataRefresh, OnLocalUserClanInitializationFail, false);
        }
    }

    public override void GoBack()
    {
        Controller.GoBack();
    }

    public void LeaveClan(Action successCallback, Action failCallback = null)
    {
        // Leaving is done through KickUserFromClan with the user's own id, run from the popup's
        // accept action. The title and text are set on the returned message before it is shown.
        PopupMessage message = PopupWindow.instance.ShowPopup(PopupCase.LeaveClan, null, () =>
        {
            ClanManager.instance.KickUserFromClan(User.LocalUser.UserId, successCallback, failCallback);
        }, null, true);

        message.Title = LocalizationService.Instance.Get("CLAN_POPUP_LEAVE_TITLE");
        message.textContent = LocalizationService.Instance.Get("CLAN_POPUP_LEAVE_DESCRIPTION");

        PopupWindow.Show(message);
    }

    public void DeleteClan(Action successCallback, Action failCallback = null)
    {
        // Deleting, kicking and role changes build the popup from the case template in
        // popupCaseDict and call ClanManager only in onAccept. Declining calls nothing here.
        PopupWindow.Show(new PopupMessage(PopupWindow.instance.popupCaseDict[PopupCase.DeleteClan])
        {
            Title = LocalizationService.Instance.Get("CLAN_POPUP_DELETE_TITLE"),
            textContent = LocalizationService.Instance.Get("CLAN_POPUP_DELETE_DESCRIPTION"),
            onAccept = () =>
            {
                ClanManager.instance.RemoveLocalUserClan(successCallback, failCallback);
            }
        });
    }

    public void KickUser(string userName, string userID, Action successCallback = null, Action failCallback = null)
    {
        PopupWindow.Show(new PopupMessage(PopupWindow.instance.popupCaseDict[PopupCase.KickClanMember])
        {
            textContent = string.Format(LocalizationService.Instance.Get("CLAN_POPUP_KICK_MEMBERE_DESCRIPTION"), userName),
            Title = LocalizationService.Instance.Get("CLAN_POPUP_KICK_MEMBER_TITLE"),
            onAccept = () =>
            {
                ClanManager.instance.KickUserFromClan(userID, successCallback, failCallback);
            }
        });
    }

    public void PromotePlayer(string userName, string userID, ClanRoleType newClanRole, Action successCallback, Action failCallback = null)
    {
        // The role text uses the key CLAN_ROLE_ plus the upper-cased enum name. For example, a
        // role named Elder gives CLAN_ROLE_ELDER.
        PopupWindow.Show(new PopupMessage(PopupWindow.instance.popupCaseDict[PopupCase.PromoteClanMember])
        {
            Title = LocalizationService.Instance.Get("CLAN_POPUP_PROMOTE_MEMBER_TITLE"),
            textContent = string.Format(LocalizationService.Instance.Get("CLAN_POPUP_PROMOTE_MEMBER_DESCRIPTION"), userName, LocalizationService.Instance.Get("CLAN_ROLE_" + newClanRole.ToString().ToUpper())),
            onAccept = () =>
            {
                ClanManager.instance.ChangeClanRoleOfClanMember(userID, newClanRole, successCallback, failCallback);
            }
        });
    }

    public void DemotePlayer(string userName, string userID, ClanRoleType newClanRole, Action successCallback, Action failCallback = null)
    {
        PopupWindow.Show(new PopupMessage(PopupWindow.instance.popupCaseDict[PopupCase.DemoteClanMember])
        {
            Title = LocalizationService.Instance.Get("CLAN_POPUP_DEMOTE_MEMBER_TITLE"),
            textContent = string.Format(LocalizationService.Instance.Get("CLAN_POPUP_DEMOTE_MEMBER_DESCRIPTION"), userName, LocalizationService.Instance.Get("CLAN_ROLE_" + newClanRole.ToString().ToUpper())),
            onAccept = () =>
            {
                ClanManager.instance.ChangeClanRoleOfClanMember(userID, newClanRole, successCallback, failCallback);
            }
        });       
    }

    public void AbandonLeadership(string userName, string userID, ClanRoleType newClanRole, Action successCallback, Action failCallback = null)
    {
        // Reuses the DemoteClanMember popup case with its own title and text. The text formats
        // only userName, and newClanRole is the role given to userID on accept.
        PopupWindow.Show(new PopupMessage(PopupWindow.instance.popupCaseDict[PopupCase.DemoteClanMember])
        {
            Title = LocalizationService.Instance.Get("CLAN_POPUP_ABANDON_LEADERSHIP_TITLE"),
            textContent = string.Format(LocalizationService.Instance.Get("CLAN_POPUP_ABANDON_LEADERSHIP_DESCRIPTION"), userName),
            onAccept = () =>
            {
                ClanManager.instance.ChangeClanRoleOfClanMember(userID, newClanRole, successCallback, failCallback);
            }
        });
    }
}
