/// <summary>
/// The battle menu that the main menu's War button opens: the campaign's panel (stars, the rewards of the next
/// mission, Play campaign) and the multiplayer panel (arenas, Multiplayer, the battle log), filled from the user
/// each time the menu is shown.
/// </summary>
public class GUIBuildBattleMenu : GUIBuildViewModel
{
	public GUIBuildBattleMenuCampaignInfo campaignInfo;
	public GUIBuildBattleMenuMultiplayerInfo multiplayerInfo;

	public override void Show()
	{
		campaignInfo.Prepare();
		multiplayerInfo.Prepare();
		multiplayerInfo.Show();
		base.Show();
	}

	public override void UpdateView()
	{
		base.UpdateView();
		campaignInfo.UpdateView();
		multiplayerInfo.UpdateView();
	}

	public override void Hide()
	{
		// Stops the multiplayer panel's chest countdown; the next Show starts it again.
		multiplayerInfo.Hide();
		base.Hide();
	}
}
