using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using Core;
using Foundation;
using TMPro;
using UIPro;
using UnityEngine;

/// <summary>
/// One battle of the battle log: who the opponent was, whether the player attacked or defended,
/// the crowns the attacker won and how long ago it ended. A defence can be avenged (the attacker
/// is attacked back) and any battle with a stored replay can be watched.
/// </summary>
public class GUIBuildBattleLogPanel : ProListElement
{
	public TextMeshProUGUI opponentNameLabel;
	public TextMeshProUGUI timeAgoLabel;
	public GameObject attackIndicator;
	public GameObject defenceIndicator;

	/// <summary>
	/// One per crown, switched on for the crowns won.
	/// </summary>
	public GameObject[] crowns = new GameObject[0];

	public ProButton revengeButton;
	public ProButton replayButton;

	private DBReplayData replayData;
	private bool isWaitingForReplay;

	/// <summary>
	/// True when the player was the defender of the battle.
	/// </summary>
	public bool IsDefence
	{
		get { return replayData != null && User.LocalUser != null && replayData.defenderId == User.LocalUser.UserId; }
	}

	public void Initialize(DBReplayData replayData)
	{
		this.replayData = replayData;
	}

	public override void UpdateView()
	{
		base.UpdateView();

		if (replayData == null)
		{
			return;
		}

		if (opponentNameLabel != null)
		{
			opponentNameLabel.text = IsDefence ? replayData.attackerName : replayData.defenderName;
		}
		if (attackIndicator != null)
		{
			attackIndicator.SetActive(!IsDefence);
		}
		if (defenceIndicator != null)
		{
			defenceIndicator.SetActive(IsDefence);
		}

		int crownsWon = GameplayManager.CalcStarsForDestructionProgress(replayData.winProgress);
		for (int i = 0; i < crowns.Length; i++)
		{
			if (crowns[i] != null)
			{
				crowns[i].SetActive(i < crownsWon);
			}
		}

		if (revengeButton != null)
		{
			revengeButton.interactable = IsDefence;
		}
		if (replayButton != null)
		{
			replayButton.interactable = !string.IsNullOrEmpty(replayData.replayFileName);
		}

		UpdateTime();
	}

	/// <summary>
	/// Shows how long ago the battle ended.
	/// </summary>
	public void UpdateTime()
	{
		if (replayData == null || timeAgoLabel == null)
		{
			return;
		}

		System.DateTime? endDate = replayData.GetEndDate();
		double secondsAgo = endDate.HasValue ? (TimeManager.CurrentUTCTime - endDate.Value).TotalSeconds : 0;
		timeAgoLabel.text = TimeFormatter.GetPrettyTimeFormat((float)(secondsAgo > 0 ? secondsAgo : 0), 2);
	}

	public override void Dispose()
	{
		base.Dispose();
		replayData = null;
	}

	/// <summary>
	/// Attacks back the player who attacked this base.
	/// </summary>
	public void OnRevengeClick()
	{
		if (!IsDefence)
		{
			return;
		}

		GUIBuild.ExitScene.exitType = GUIBuild.ExitScene.ExitType.PvP;
		GUIBuild.ExitScene.mmData = new MatchmakingData
		{
			UserId = replayData.attackerId,
			Name = replayData.attackerName,
			IsRevenge = true
		};
		GUIBuild.ExitScene.Exit();
	}

	/// <summary>
	/// Downloads the stored replay and plays it back.
	/// </summary>
	public void OnReplayClick()
	{
		if (replayData == null || string.IsNullOrEmpty(replayData.replayFileName) || isWaitingForReplay)
		{
			return;
		}

		isWaitingForReplay = true;
		LoadingThrobber.instance.WaitFor(() => !isWaitingForReplay, null, true);

		PersistentSingleton<FileDownloader>.instance.DownloadFile(WWWFileCategory.Replay, null, replayData.replayFileName, (url, www) =>
		{
			isWaitingForReplay = false;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("Unable to download replay " + url + ": " + www.error);
				FloatingText.instance.ShowRequestFail();
				return;
			}

			ReplayData replay = ReplayDataManager.Deserialize(www.bytes);
			DestroyableSingleton<BuildManager>.instance.Disable();
			DestroyableSingleton<GameplayManager>.instance.FinishGame();
			GameManager.instance.SetupPlayback(replay);
			ZenleRix.GameStateManager.GoToState(GameStateType.LoadingGameplay);
		});
	}
}
