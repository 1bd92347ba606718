/*
 * Invite reward popup whose label states the required player level. The label is formatted from a
 * localized string with the value 10, on Awake and again on each Show.
 */
using UnityEngine;
using Foundation;


public class GUIBuildInviteRewardWindow : GUIBasePopupWindow
{
	private string requiredPlayerLevelLabel;

	protected override void Awake()
	{
		base.Awake();
		RequiredPlayerLevelLabel = string.Format(LocalizationService.Instance.Get("FRIENDS_REWARD_INFO"), 10);
	}

	public string RequiredPlayerLevelLabel
	{
		get
		{
			return requiredPlayerLevelLabel;
		}
		set
		{
			requiredPlayerLevelLabel = value;
			NotifyProperty("RequiredPlayerLevelLabel", RequiredPlayerLevelLabel);
		}
	}

	public override void Show()
	{
		RequiredPlayerLevelLabel = string.Format(LocalizationService.Instance.Get("FRIENDS_REWARD_INFO"), 10);
		base.Show();
	}

	public void OnCloseButtonClick()
	{
		Hide();
	}

	/// <summary>
	/// When the friends menu is already open only its tab switches to playing friends; otherwise
	/// navigation opens that menu.
	/// </summary>
	public void OnGoToFriendsButtonClick()
	{
		Hide();
		if (Singleton<GUIBuild>.instance.FriendsMenu.IsVisible)
		{
			Singleton<GUIBuild>.instance.FriendsMenu.ShowCategoryTab(Core.Enums.FriendsCategoryType.PlayingFriends);
		}
		else
		{
			Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.FriendsMenu, null, false);
		}
	}
}
