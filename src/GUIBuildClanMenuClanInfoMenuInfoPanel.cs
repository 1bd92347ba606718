/*
 * Shows one clan's details and the action buttons that fit the local user's relation to that clan.
 * Prepare must run before UpdateView, because UpdateView, the click handlers and the key
 * generators all read the cast data model. UpdateView formats the labels, sets the avatar and then
 * recomputes the visibility and enabled flags of the buttons. Leave, delete, join and request-join
 * go through the parent menu or ClanManager with success and failure callbacks. The key generators
 * give the reason to show when a disabled join button is tapped.
 */
using System;
using TMPro;

public class GUIBuildClanMenuClanInfoMenuInfoPanel : GUIViewModel
{
	#region Public fields

    /// <summary>
    /// Must be assigned, since UpdateView passes the clan's avatar settings to it on every refresh.
    /// </summary>
    public GUIClanAvatarController clanAvatar;    

	#endregion Public fields


	#region Public properties

    /// <summary>
    /// Each setter stores the value and then notifies with the property's name as a string, even
    /// when the value has not changed. The string has to match the binding name, so renaming the
    /// property alone breaks the binding.
    /// </summary>
    public string ClanName
    {
        get { return  clanName; }
        set 
        { 
            clanName = value; 
            NotifyProperty("ClanName", ClanName); 
        }
    }

    public string ClanCodeText
    {
        get { return clanCodeText; }
        set 
        { 
            clanCodeText = value; 
            NotifyProperty("ClanCodeText", ClanCodeText); 
        }
    }

    public string ClanTrophiesText
    {
        get { return clanTrophiesText; }
        set 
        { 
            clanTrophiesText = value; 
            NotifyProperty("ClanTrophiesText", ClanTrophiesText); 
        }
    }

    public string ClanMembersText
    {
        get { return clanMembersText; }
        set 
        { 
            clanMembersText = value; 
            NotifyProperty("ClanMembersText", ClanMembersText); 
        }
    }

    public string ClanTypeText
    {
        get { return clanTypeText; }
        set 
        { 
            clanTypeText = value; 
            NotifyProperty("ClanTypeText", ClanTypeText); 
        }
    }

    public string ClanMinTrophiesText
    {
        get { return clanMinTrophiesText; }
        set 
        { 
            clanMinTrophiesText = value; 
            NotifyProperty("ClanMinTrophiesText", ClanMinTrophiesText); 
        }
    }

    public string ClanDescription
    {
        get { return clanDescription; }
        set 
        { 
            clanDescription = value; 
            NotifyProperty("ClanDescription", ClanDescription); 
        }
    }

    /// <summary>
    /// The visibility and enabled flags below are recomputed together in UpdateButtonsVisibilities;
    /// the click handlers do not set them one by one.
    /// </summary>
    public bool IsEditClanButtonVisible 
    {
        get { return isEditClanButtonVisible; }
        set 
        { 
            isEditClanButtonVisible = value; NotifyProperty("IsEditClanButtonVisible", IsEditClanButtonVisible); 
        }
    }

    public bool IsLeaveClanButtonVisible
    {
        get { return isLeaveClanButtonVisible; }
        set 
        { 
            isLeaveClanButtonVisible = value; NotifyProperty("IsLeaveClanButtonVisible", IsLeaveClanButtonVisible); 
        }
    }

    public bool IsDeleteClanButtonVisible 
    {
        get { return isDeleteClanButtonVisible; }
        set 
        { 
            isDeleteClanButtonVisible = value; NotifyProperty("IsDeleteClanButtonVisible", IsDeleteClanButtonVisible); 
        }
    }

    public bool IsJoinClanButtonVisible 
    {
        get { return isJoinClanButtonVisible; }
        set 
        { 
            isJoinClanButtonVisible = value; NotifyProperty("IsJoinClanButtonVisible", IsJoinClanButtonVisible); 
        }
    }

    public bool IsJoinClanButtoEnabled
    {
        get { return isJoinClanButtoEnabled; }
        set 
        { 
            isJoinClanButtoEnabled = value; NotifyProperty("IsJoinClanButtoEnabled", IsJoinClanButtoEnabled); 
        }
    }

    public bool IsRequestJoinClanButtonVisible
    {
        get { return isRequestJoinClanButtonVisible; }
        set 
        { 
            isRequestJoinClanButtonVisible = value; NotifyProperty("IsRequestJoinClanButtonVisible", IsRequestJoinClanButtonVisible); 
        }
    }

    public bool IsRequestJoinClanButtonEnabled
    {
        get { return isRequestJoinClanButtonEnabled; }
        set 
        { 
            isRequestJoinClanButtonEnabled = value; NotifyProperty("IsRequestJoinClanButtonEnabled", IsRequestJoinClanButtonEnabled); 
        }
    }

    public bool IsJoinRequestsButtonVisible 
    {
        get { return isJoinRequestsButtonVisible; }
        set 
        { 
            isJoinRequestsButtonVisible = value; NotifyProperty("IsJoinRequestsButtonVisible", IsJoinRequestsButtonVisible); 
        }
    }

    #endregion Public properties


	#region Protected - Members

    /// <summary>
    /// Null until Prepare runs; UpdateView, the click handlers and the key generators dereference
    /// it, so calling them earlier throws.
    /// </summary>
    private GUIBuildClanMenuClanInfoMenuInfoPanelDataModel dataModel = null;
    
    /// <summary>
    /// Set by either Init overload; the click handlers reach the clan menu controller through its
    /// Parent.
    /// </summary>
    private GUIBuildClanMenuClanInfoMenu parent;
    
    private string clanName;
    private string clanCodeText;
    private string clanTrophiesText;
    private string clanMembersText;
    private string clanTypeText;
    private string clanMinTrophiesText;
    private string clanDescription;

    private bool isEditClanButtonVisible;
    private bool isLeaveClanButtonVisible;
    private bool isDeleteClanButtonVisible;
    private bool isJoinClanButtonVisible;
    private bool isJoinClanButtoEnabled;
    private bool isRequestJoinClanButtonVisible;
    private bool isRequestJoinClanButtonEnabled;
    private bool isJoinRequestsButtonVisible;
    

	#endregion Protected - Members


	#region Protected - Methods

    /// <summary>
    /// The owner-side buttons (edit, leave, delete, join requests) need both that the shown clan is
    /// the local user's and that ClanManager grants the matching action. Join and request-join are
    /// shown only for other clans and are chosen by recruitment type: Everyone shows Join and
    /// Applicants shows Request. Their enabled flags are computed even while hidden.
    /// </summary>
    private void UpdateButtonsVisibilities()
    {
        IsEditClanButtonVisible = dataModel.IsLocalUsersClan && PersistentSingleton<ClanManager>.instance.IsLocalUserInClanAndCanPerformClanAction(Core.Enums.ClanActionType.EditClanDetails, false);
        IsLeaveClanButtonVisible = dataModel.IsLocalUsersClan && PersistentSingleton<ClanManager>.instance.IsLocalUserInClanAndCanPerformClanAction(Core.Enums.ClanActionType.LeaveClan, false);
        IsDeleteClanButtonVisible = dataModel.IsLocalUsersClan && PersistentSingleton<ClanManager>.instance.IsLocalUserInClanAndCanPerformClanAction(Core.Enums.ClanActionType.RemoveClan, false);
        IsJoinRequestsButtonVisible = dataModel.IsLocalUsersClan && PersistentSingleton<ClanManager>.instance.IsLocalUserInClanAndCanPerformClanAction(Core.Enums.ClanActionType.AcceptInviteRequests, false);

        IsJoinClanButtonVisible = !dataModel.IsLocalUsersClan && dataModel.ClanData.recrutationType == Core.Enums.ClanRecrutationType.Everyone;
        IsRequestJoinClanButtonVisible = !dataModel.IsLocalUsersClan && dataModel.ClanData.recrutationType == Core.Enums.ClanRecrutationType.Applicants;
        
        // Join is enabled only when the user is in no clan, the clan has room and the user's
        // trophies reach the minimum. For example, 500 trophies against a 600 minimum disables it,
        // while exactly 600 passes because the test is >=.
        IsJoinClanButtoEnabled = !PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan && !dataModel.ClanData.IsClanFull && User.LocalUser.Trophies >= dataModel.ClanData.requiredMemberTrophies;
        // Request-join adds one more condition: the user's ClanMemberRequests must not already
        // hold a request to this clan id.
        IsRequestJoinClanButtonEnabled = !PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan && !User.LocalUser.ClanMemberRequests.ContainsKey(dataModel.ClanData.clanId) && User.LocalUser.Trophies >= dataModel.ClanData.requiredMemberTrophies && !dataModel.ClanData.IsClanFull;
    }

	#endregion Protected - Methods


	#region GUIViewModel implementation - Public methods

    /// <summary>
    /// Each label uses a localized format string with a placeholder, filled with the value wrapped
    /// by TextFormat in the default font material. The buttons are updated last, so they reflect
    /// the same data model as the labels.
    /// </summary>
    public override void UpdateView()
    {
        base.UpdateView();
        ClanName = dataModel.ClanData.name;  
        ClanCodeText = string.Format(Foundation.LocalizationService.Instance.Get("CLAN_INFO_CLAN_CODE"), TextFormat.GetTextmeshStringWithCustomFontMaterial(dataModel.ClanData.clanId, Core.Enums.FontMaterialType.Default));  
        ClanTrophiesText = string.Format(Foundation.LocalizationService.Instance.Get("CLAN_INFO_TROPHIES"), TextFormat.GetTextmeshStringWithCustomFontMaterial(dataModel.ClanData.clanTrophies.ToString(), Core.Enums.FontMaterialType.Default));
        ClanMembersText = string.Format(Foundation.LocalizationService.Instance.Get("CLAN_INFO_MEMBERS"), TextFormat.GetTextmeshStringWithCustomFontMaterial(dataModel.ClanData.clanMembers.Count.ToString(), Core.Enums.FontMaterialType.Default));
        // The recruitment type name is upper-cased into a second lookup key, so Everyone becomes
        // CLAN_RECRUTATION_TYPE_EVERYONE. A new enum value needs a matching localization entry.
        ClanTypeText = string.Format(Foundation.LocalizationService.Instance.Get("CLAN_INFO_TYPE"), TextFormat.GetTextmeshStringWithCustomFontMaterial(Foundation.LocalizationService.Instance.Get("CLAN_RECRUTATION_TYPE_" + dataModel.ClanData.recrutationType.ToString().ToUpper()), Core.Enums.FontMaterialType.Default));
        ClanMinTrophiesText = string.Format(Foundation.LocalizationService.Instance.Get("CLAN_INFO_MIN_TROPHIES"), TextFormat.GetTextmeshStringWithCustomFontMaterial(dataModel.ClanData.requiredMemberTrophies.ToString(), Core.Enums.FontMaterialType.Default));
        ClanDescription = dataModel.ClanData.description;

        clanAvatar.SetAvatarValues(dataModel.ClanData.ClanAvatarSettings);

        UpdateButtonsVisibilities();
    }
    /// <summary>
    /// Overload taking the concrete menu type; it stores the parent without a cast, while the
    /// override further down casts from GUIViewModel.
    /// </summary>
    public void Init(GUIBuildClanMenuClanInfoMenu parent)
    {
        base.Init(parent);
        this.parent = parent;
    }

    /// <summary>
    /// The cast throws InvalidCastException if a different data model type is passed.
    /// </summary>
    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);
        this.dataModel = (GUIBuildClanMenuClanInfoMenuInfoPanelDataModel)dataModel;
    }

    #endregion GUIViewModel implementation - Public methods


	#region Public methods

    public void OnEditClanClick()
    {
        parent.Parent.clanMenuController.GoToMenu(Core.Enums.ClanMenuType.CreateEditClan);
    }

    public void OnLeaveClanClick()
    {
        // The failure callback forwards a short action key that OnAnyRequestFail turns into a
        // localization key.
        parent.Parent.LeaveClan(OnLeaveClanSucces, () => OnAnyRequestFail("LEAVE"));
    }

    public void OnRemoveClanClick()
    {
        parent.Parent.DeleteClan(OnDeleteClanSucces, () => OnAnyRequestFail("DELETE"));
    }

    public void OnJoinClanClick()
    {
        PersistentSingleton<ClanManager>.instance.AcceptInvitationToClan(dataModel.ClanData.clanId, OnJoinClanSucces, () => OnAnyRequestFail("JOIN"));
    }

    public void OnRequestJoinClanClick()
    {
        PersistentSingleton<ClanManager>.instance.SendInviteRequestToClan(dataModel.ClanData.clanId, OnRequestJoinClanSucces, () => OnAnyRequestFail("REQUEST_JOIN"));
    }

    public void OnJoinRequestsClick()
    {
        parent.Parent.clanMenuController.GoToMenu(Core.Enums.ClanMenuType.ClanJoinRequests);
    }

    /// <summary>
    /// Builds the key as CLAN_{key}_FAIL, so "LEAVE" yields CLAN_LEAVE_FAIL, and shows the text in
    /// red.
    /// </summary>
    public void OnAnyRequestFail(string key) 
    {
        FloatingText.instance.Show(Foundation.LocalizationService.Instance.Get(string.Format("CLAN_{0}_FAIL", key)), UnityEngine.Color.red);
    }

	#endregion Public methods

    /// <summary>
    /// Casts the parent to GUIBuildClanMenuClanInfoMenu and throws if another view model type is
    /// given. The parent must be set before any click handler runs, since they navigate through it.
    /// </summary>
    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);
        this.parent = (GUIBuildClanMenuClanInfoMenu)parent;
    }

    /// <summary>
    /// Hides every clan menu before moving to the no-clan screen with no data model.
    /// </summary>
    void OnLeaveClanSucces()
    {
        FloatingText.instance.Show(Foundation.LocalizationService.Instance.Get("CLAN_LEAVE_SUCCESS"), UnityEngine.Color.green);
        parent.Parent.clanMenuController.HideAll(true);
        parent.Parent.clanMenuController.GoToMenu(Core.Enums.ClanMenuType.NoClanChooseAction, null);
    }

    /// <summary>
    /// Same navigation as leaving, but with no floating message.
    /// </summary>
    void OnDeleteClanSucces()
    {
        parent.Parent.clanMenuController.HideAll(true);
        parent.Parent.clanMenuController.GoToMenu(Core.Enums.ClanMenuType.NoClanChooseAction, null);
    }

    /// <summary>
    /// Rebuilds the clan info menu from User.LocalUser.CurrentClan instead of the data model shown
    /// here, so the new screen shows the joined clan as the user now holds it.
    /// </summary>
    void OnJoinClanSucces()
    {
        FloatingText.instance.Show(Foundation.LocalizationService.Instance.Get("CLAN_JOIN_SUCCESS"), UnityEngine.Color.green);
        parent.Parent.clanMenuController.HideAll(true);
        parent.Parent.clanMenuController.GoToMenu(Core.Enums.ClanMenuType.ClanInfo, new GUIBuildClanMenuClanInfoMenuDataModel(parent.Parent.clanMenuController, User.LocalUser.CurrentClan));
    }

    void OnRequestJoinClanSucces()
    {
        FloatingText.instance.Show(Foundation.LocalizationService.Instance.Get("CLAN_REQUEST_JOIN_SUCCESS"), UnityEngine.Color.green);
        // Refreshes the whole view, so the request button's enabled flag is recomputed from the
        // user's current request list.
        UpdateView();
    }

    /// <summary>
    /// Maps the join and request-join button ids to functions that return the localization key
    /// explaining why that button is inactive.
    /// </summary>
    public override void SetupKeyGenerators()
    {
        keyGenerators = new System.Collections.Generic.Dictionary<string, Func<string>>()
        {
            { "FT_GUIBuildClanMenuClanInfoMenuInfoPanel_JoinClanButton", OnJoinInactiveClick },
            { "FT_GUIBuildClanMenuClanInfoMenuInfoPanel_RequestJoinClanButton", OnRequestJoinInactiveClick }
        };
    }

    /// <summary>
    /// Reasons are checked in the same order as the enabled test, and only the first that applies
    /// is returned. A user who is in a clan and also lacks trophies gets
    /// FT_JOIN_CLAN_ALREADY_IN_CLAN. If no reason applies, the inherited generic key is returned.
    /// </summary>
    string OnJoinInactiveClick()
    {
        if (PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan)
            return "FT_JOIN_CLAN_ALREADY_IN_CLAN";
        else if (dataModel.ClanData.IsClanFull)
            return "FT_JOIN_CLAN_CLAN_FULL";
        else if (User.LocalUser.Trophies < dataModel.ClanData.requiredMemberTrophies)
            return "FT_JOIN_CLAN_NOT_ENOUGH_TROPHIES";
        else
            return genericInactiveClickKey;
    }

    /// <summary>
    /// Adds the pending-request check last, so it is reported only when the user is otherwise
    /// eligible.
    /// </summary>
    string OnRequestJoinInactiveClick()
    {
        if (PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan)
            return "FT_JOIN_CLAN_ALREADY_IN_CLAN";
        else if (dataModel.ClanData.IsClanFull)
            return "FT_JOIN_CLAN_CLAN_FULL";
        else if (User.LocalUser.Trophies < dataModel.ClanData.requiredMemberTrophies)
            return "FT_JOIN_CLAN_NOT_ENOUGH_TROPHIES";
        else if (User.LocalUser.ClanMemberRequests.ContainsKey(dataModel.ClanData.clanId))
            return "FT_JOIN_CLAN_REQUEST_ALREADY_SENT";
        else
            return genericInactiveClickKey;
    }
}
