/*
 * Shows one player row of the trophy ranking and opens a ranking context panel when the player is
 * clicked. Prepare stores the leaderboard entry. UpdateView fills the labels, clan avatar,
 * rank-change arrow, medal icon and background from that entry. On its first run UpdateView saves
 * the row's original sprites, so later calls can put them back whenever the entry shown needs no
 * medal or highlight.
 */
using UnityEngine;
using TMPro;
using UIPro;

public class GUIBuildRankingPanel : ProListElement
{
	public TextMeshProUGUI userNameLabel;
	public TextMeshProUGUI userLevelLabel;
	public TextMeshProUGUI clanName;
	public TextMeshProUGUI rankPositionLabel;
	public TextMeshProUGUI rankPointsLabel;
	public ProImage rankChangeImage;
	public TextMeshProUGUI attacksWonLabel;
	public TextMeshProUGUI defensesWonLabel;
	public GUIClanAvatarController clanAvatar;
	public ProImage levelIconImage;
	public ProImage bgLeftImage;
	public ProImage bgMidImage;
	public ProImage bgRightImage;

	LeaderboardData lData;

	Sprite defaultLevelIcon;
	Sprite defaultBgLeft;
	Sprite defaultBgMid;
	Sprite defaultBgRight;
	bool defaultsStored;

	public void Prepare (LeaderboardData leaderboardData)
	{
		this.lData = leaderboardData;
	}

	public override void UpdateView ()
	{
		base.UpdateView ();

		// This must run before any sprite is replaced below. Otherwise a loaded medal or bright
		// background would be saved as the default.
		if (!defaultsStored) {
			defaultLevelIcon = levelIconImage.sprite;
			defaultBgLeft = bgLeftImage.sprite;
			defaultBgMid = bgMidImage.sprite;
			defaultBgRight = bgRightImage.sprite;
			defaultsStored = true;
		}

		// When the clan field fails IsNotNullOrEmpty, the row hides the avatar and clears the clan
		// name.
		bool isInClan = lData.clan.IsNotNullOrEmpty ();

		clanName.text = isInClan ? lData.clanName.ToString () : string.Empty;
		clanAvatar.gameObject.SetActive (isInClan);

		if (isInClan) {
			clanAvatar.SetAvatarValues (ClanData.AvatarStringToAvatarSettings (lData.clanAvatar));
		}

		userNameLabel.text = lData.userName;
		userLevelLabel.text = lData.userLevel.ToString ();
		rankPositionLabel.text = lData.rank.ToString ();
		rankPointsLabel.text = lData.points.ToString ();
		attacksWonLabel.text = lData.winsAttacks.ToString ();
		// Defenses won is derived as total wins minus attack wins, e.g. 40 wins with 25 attack
		// wins shows 15.
		defensesWonLabel.text = (lData.wins - lData.winsAttacks).ToString ();

		// A negative change shows the up arrow, zero shows no change, and any positive value shows
		// the down arrow. For example, -2 loads RankingUp and 3 loads RankingDown.
		if (lData.rankChange <= -1) {
			rankChangeImage.sprite = AssetPool.Load<Sprite> ("RankingUp", AssetType.RankingSprites);
		} else if (lData.rankChange == 0) {
			rankChangeImage.sprite = AssetPool.Load<Sprite> ("RankingNone", AssetType.RankingSprites);
		} else {
			rankChangeImage.sprite = AssetPool.Load<Sprite> ("RankingDown", AssetType.RankingSprites);
		}

		// Only ranks 1 to 3 set the medal icon. Other ranks get the row's original icon back.
		if (lData.rank == 1) {
			levelIconImage.sprite = AssetPool.Load<Sprite> ("IconRankingLevelGold", AssetType.RankingSprites);
		} else if (lData.rank == 2) {
			levelIconImage.sprite = AssetPool.Load<Sprite> ("IconRankingLevelSilver", AssetType.RankingSprites);
		} else if (lData.rank == 3) {
			levelIconImage.sprite = AssetPool.Load<Sprite> ("IconRankingLevelBronze", AssetType.RankingSprites);
		} else {
			levelIconImage.sprite = defaultLevelIcon;
		}

		// Only the local player's row gets the bright background. Other rows get the original background back.
		if (lData.userId == User.LocalUser.UserId) {

			bgLeftImage.sprite = AssetPool.Load<Sprite> ("BGRankingPlayerBrightLeft", AssetType.RankingSprites);
			bgMidImage.sprite = AssetPool.Load<Sprite> ("BGRankingPlayerBrightCenter", AssetType.RankingSprites);
			bgRightImage.sprite = AssetPool.Load<Sprite> ("BGRankingPlayerBrightRight", AssetType.RankingSprites);
		} else {
			bgLeftImage.sprite = defaultBgLeft;
			bgMidImage.sprite = defaultBgMid;
			bgRightImage.sprite = defaultBgRight;
		}
	}

	public void OnPlayerClick (UnityEngine.EventSystems.PointerEventData pointerEventData)
	{
		// Builds the ranking preset for this row's user id, anchors it to the click's pointer
		// data, and only then shows the panel.
		GUIContextPanel.Instance.Prepare (GUIContextPanelDataModel.Create (GUIContextPanelPresetsSet<GUIContextPanelPresetRanking>.GetPreset (GUIContextPanelPresetType.Ranking).Set (lData.userId), pointerEventData));
		GUIContextPanel.Instance.Show ();
	}
}
