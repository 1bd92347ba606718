/*
 * Shows a clan's info panel and its members sorted by trophies. Init stores the parent menu and
 * initializes the info panel. Prepare hands the clan data to that panel and rebuilds the member
 * rows. It then records whether this is the local user's clan and whether the local user leads it.
 * While enabled, the menu listens for global clan messages, and the handlers show floating text
 * and then redraw or rebuild. RefreshMenu either re-prepares with the same clan data or sends the
 * clan controller to the no-clan menu.
 */
using System.Collections.Generic;
using Core.Delegates;
using Core.Enums;
using Foundation;
using Foundation.Databinding;
using UIPro;
using UnityEngine;

using InitDataManager = Core.InitData.InitDataManager;


public class GUIBuildClanMenuClanInfoMenu : GUIBuildClanMenuViewModel
{
	public ProListHelper memebersListPLH;
	public GUIBuildClanMenuClanInfoMenuInfoPanel MenuClanInfoMenuPanel;

	private ProList<GUIBuildClanMemberPanel> membersPanelsList = null;
	private List<ClanMemberDataWithUserID> clanMemberDataWithUserIDList = null;
	private GUIBuildClanMenuClanInfoMenuDataModel dataModel;
	private GUIBuildClanMenu parent;

	private bool isLocalUserClan;
	private bool isLocalUserALeaderOfThatClan;

	public GUIBuildClanMenu Parent
    {
        get { return parent; }
    }

	public GUIBuildClanMenuClanInfoMenuDataModel DataModel
	{
		get { return dataModel; }
	}

	//======================================== EVENTS ========================================

	protected override void OnDisable()
	{
		base.OnDisable();
		// Handlers are removed on both disable and dispose so a hidden or discarded menu stops
		// reacting.
		ClearEvents();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Unsubscribing first keeps a repeated enable from adding each handler twice.
		ClearEvents();

		GlobalMessage.onClanRoleChange += OnClanRoleChange;
		GlobalMessage.onAddedClanMember += OnAddedClanMember;
		GlobalMessage.onRemovedClanMember += OnRemovedClanMember;
		GlobalMessage.onRemovedClan += OnRemovedClan;
	}

	//======================================== PUBLIC ========================================

	public override void Init(GUIViewModel parent)
	{
		base.Init(parent);
		this.parent = (GUIBuildClanMenu)parent;
		MenuClanInfoMenuPanel.Init(this);
	}

	public override void Prepare(GUIDataModel dataModel)
	{
		base.Prepare(dataModel);
		this.dataModel = (GUIBuildClanMenuClanInfoMenuDataModel)dataModel;

		MenuClanInfoMenuPanel.Prepare(new GUIBuildClanMenuClanInfoMenuInfoPanelDataModel(this.dataModel.ClanData));

		InitMembersList();

		isLocalUserClan = (this.dataModel.ClanData.clanId == User.LocalUser.Clan);
		// The && means the local member lookup by user id runs only when the viewed clan is the
		// local user's.
		isLocalUserALeaderOfThatClan = isLocalUserClan && PersistentSingleton<ClanManager>.instance.LocalUserClan.clanMembers[User.LocalUser.UserId].role == ClanRoleType.Leader;
	}

	private void UpdateMembersViews()
	{
		foreach (GUIBuildClanMemberPanel memberPanel in membersPanelsList)
		{
			memberPanel.UpdateView();
		}
	}

	public override void UpdateView()
	{
		base.UpdateView();

		UpdateMembersViews();
		MenuClanInfoMenuPanel.UpdateView();
	}

	public override void Dispose()
	{
		base.Dispose();
		ClearEvents();
	}


	//======================================== PRIVATE ========================================

	private void InitMembersList()
	{
		// Existing rows are recycled before the list is rebuilt.
		if (membersPanelsList != null)
		{
			membersPanelsList.RecycleAll();
		}

		if (clanMemberDataWithUserIDList != null)
		{
			clanMemberDataWithUserIDList.Clear();
		}

		clanMemberDataWithUserIDList = new List<ClanMemberDataWithUserID>();

		foreach (var member in dataModel.ClanData.clanMembers)
		{
			clanMemberDataWithUserIDList.Add(new ClanMemberDataWithUserID(member.Value, member.Key));
		}

		// Sort uses ClanMemberDataWithUserID.CompareTo, so members with the most trophies come
		// first.
		clanMemberDataWithUserIDList.Sort();

		if (membersPanelsList == null)
		{
			membersPanelsList = new ProList<GUIBuildClanMemberPanel>(memebersListPLH);
		}

		for (int i = 0; i < clanMemberDataWithUserIDList.Count; i++)
		{
			var newPanel = membersPanelsList.AddNew();
			newPanel.Init(this);
			// The sorted position i becomes the row's ListIndex, which is shown as rank i + 1.
			newPanel.Prepare(new GUIBuildClanMemberPanelDataModel(clanMemberDataWithUserIDList[i].ClanMemberData, clanMemberDataWithUserIDList[i].UserId, i));
			// Moving each row to the end keeps the on-screen order equal to the sorted order.
			newPanel.gameObject.transform.SetAsLastSibling();
		}
	}

	private void ClearEvents()
	{
		GlobalMessage.onClanRoleChange -= OnClanRoleChange;
		GlobalMessage.onAddedClanMember -= OnAddedClanMember;
		GlobalMessage.onRemovedClanMember -= OnRemovedClanMember;
		GlobalMessage.onRemovedClan -= OnRemovedClan;
	}

	//======================================== EVENTS ========================================

	private void OnClanRoleChange(string userID, ClanRoleType role)
	{
		// Role changes are shown only while this menu is visible and shows the local user's own
		// clan.
		if (!IsVisible || !isLocalUserClan)
			return;

		FloatingText.instance.Show(string.Format(LocalizationService.Instance.Get("CLAN_INFO_ROLE_CHANGED"), PersistentSingleton<ClanManager>.instance.LocalUserClan.clanMembers[userID].name, role));
		// Redraws the existing rows and info panel without rebuilding the list.
		UpdateView();
	}

	private void OnAddedClanMember(string memberUID, ClanMemberData memberData, string clanID)
	{
		if (!IsVisible || !isLocalUserClan)
			return;

		FloatingText.instance.Show(string.Format(LocalizationService.Instance.Get("CLAN_INFO_USER_JOINED"), memberData.name));
		RefreshMenu();
	}

	private void OnRemovedClanMember(string memberUID, ClanRemoveMemberReason removeReason)
	{
		// The local user being kicked is handled before the visibility check, so it is reported
		// even when the menu is hidden.
		if (memberUID == User.LocalUser.UserId && removeReason == ClanRemoveMemberReason.Kick)
		{
			FloatingText.instance.Show(LocalizationService.Instance.Get("CLAN_INFO_LOCAL_USER_KICKED"), Color.red);
			RefreshMenu();
			return;
		}

		if (!IsVisible || !isLocalUserClan)
			return;

		FloatingText.instance.Show(LocalizationService.Instance.Get("CLAN_INFO_OTHER_USER_KICKED"));
		RefreshMenu();
	}

	private void OnRemovedClan()
	{
		// Members who are not the leader see this message even when the menu is hidden or shows
		// another clan.
		if (!isLocalUserALeaderOfThatClan)
		{
			FloatingText.instance.Show(LocalizationService.Instance.Get("CLAN_INFO_CLAN_REMOVED_BY_LEADER"), Color.red);
		}

		if (!IsVisible || !isLocalUserClan)
			return;

		if (isLocalUserALeaderOfThatClan)
		{
			FloatingText.instance.Show(LocalizationService.Instance.Get("CLAN_INFO_CLAN_REMOVE_SUCCESS"), Color.green);
		}

		RefreshMenu();
	}

	private void RefreshMenu()
	{
		// if clan is empty, user was kicked or clan was removed- user is no longer a member of that clan
		// show join menu in that case
		if (PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan)
		{
			// Re-prepares with the same source menu and clan data object, which rebuilds the rows
			// and recomputes the local-clan flags.
			Prepare(new GUIBuildClanMenuClanInfoMenuDataModel(dataModel.SourceMenu, dataModel.ClanData));
			Show();
		}
		else
		{
			// Uses the parent set in Init, so Init must have run before any event reaches here.
			parent.clanMenuController.GoToMenu(ClanMenuType.NoClanChooseAction);
		}
	}
}
