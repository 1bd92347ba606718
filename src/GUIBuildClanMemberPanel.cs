/*
 * One row in the clan member list. Init stores the owning clan info menu, Prepare stores the row's
 * data model, and UpdateView writes the labels and the background brightness. UpdateView and
 * clicks read the data model, so Prepare must come first. Clicking another member's row opens a
 * clan context menu. Clicking the local user's row does nothing.
 */
using Core.Delegates;
using Foundation;
using UIPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Core.Enums;


public class GUIBuildClanMemberPanel : ProListElement
{
	private GUIBuildClanMenuClanInfoMenu parent;
	private GUIBuildClanMemberPanelDataModel dataModel;

	public ProImage bgImage;
	public TextMeshProUGUI userNameLabel;
	public TextMeshProUGUI userLevelLabel;
	public TextMeshProUGUI userRoleLabel;
	public TextMeshProUGUI rankLabel;
	public TextMeshProUGUI trophiesLabel;
	public TextMeshProUGUI cardsDontatedLabel;
	public TextMeshProUGUI cardsReceivedLabel;

	//======================================== PRIVATE ========================================

	private void Awake()
	{
		// Clone material 
		bgImage.material = new Material(bgImage.material);
	}

	//======================================== PUBLIC ========================================

	public override void UpdateView()
	{
		base.UpdateView();

		userNameLabel.text = dataModel.ClanMemberData.name;
		userLevelLabel.text = dataModel.ClanMemberData.level.ToString();
		// The role enum name is upper-cased to form the localization key; for example, Leader
		// becomes CLAN_ROLE_LEADER.
		userRoleLabel.text = LocalizationService.Instance.Get("CLAN_ROLE_" + dataModel.ClanMemberData.role.ToString().ToUpper());

		// ListIndex is zero-based, so index 0 is shown as rank "1".
		rankLabel.text = (dataModel.ListIndex + 1).ToString();
		trophiesLabel.text = dataModel.ClanMemberData.trophies.ToString();
		// The localized texts are format strings that receive the counts of cards given and
		// received.
		cardsDontatedLabel.text = string.Format(LocalizationService.Instance.Get("CLAN_MEMBER_PANEL_CARDS_DONATED"), dataModel.ClanMemberData.givenCards);
		cardsReceivedLabel.text = string.Format(LocalizationService.Instance.Get("CLAN_MEMBER_PANEL_CARDS_RECEIVED"), dataModel.ClanMemberData.receivedCards);

		// Panels of other users are darkened
		this.bgImage.material.SetFloat("_Brightness", (dataModel.UserId == User.LocalUser.UserId ? 1.0f : 0.27f));
	}

	public override void Init(GUIViewModel parent)
	{
		base.Init(parent);
		// The cast throws if the parent is not a GUIBuildClanMenuClanInfoMenu.
		this.parent = (GUIBuildClanMenuClanInfoMenu)parent;
	}

	public override void Prepare(GUIDataModel dataModel)
	{
		base.Prepare(dataModel);
		this.dataModel = (GUIBuildClanMemberPanelDataModel)dataModel;
	}

	//======================================== EVENTS (PRIVATE) ========================================

	public void OnPanelClick(PointerEventData pointerEventData)
	{
		// show context menu if not local user panel
		if (dataModel.UserId == User.LocalUser.UserId)
			return;

		// The clan preset receives the member's name, the user id, and whether the clan being
		// viewed is the local user's clan.
		GUIContextPanel.Instance.Prepare(GUIContextPanelDataModel.Create(GUIContextPanelPresetsSet<GUIContextPanelPresetClan>.GetPreset(GUIContextPanelPresetType.Clan).Set(dataModel.ClanMemberData.name, dataModel.UserId, parent.DataModel.ClanData.clanId == User.LocalUser.Clan), pointerEventData));
		GUIContextPanel.Instance.Show();
	}
}
