/*
 * Runs the end-of-battle sequence. Init picks the entity to focus on, either the enemy boss or the
 * local hero, and sets the localized title and colours from that choice and from the destruction
 * progress. Show does nothing until Init has succeeded with a target other than None. It stops the
 * camera controller's own updates, records the start and end camera positions, and may tint the
 * fog of war. Update then moves the camera and fades the blackout and spotlight over 1.5 seconds,
 * shows the title, and starts HandleGameEnd. HandleGameEnd waits 2 seconds and then sends the
 * player to the main menu, a victory screen, a chest reward or the build scene.
 */
using UnityEngine;
using Core.InGameModels;

public class GUIGameplayGameEnd : GUIViewModel
{
	/// <summary>
	/// None makes Init, Show and Update all do nothing. Boss and Player choose which entity the
	/// camera focuses on.
	/// </summary>
	public enum TargetType
	{
		None,
		Boss,
		Player
	}

	/// <summary>
	/// Update turns the countdown into a fraction t = 1 - blackoutTimer / blackoutAnimTime, which
	/// goes from 0 to 1.
	/// </summary>
	private const float blackoutAnimTime = 1.5f;

	private const string targetLayer = "SelectiveShow";

	public Camera cameraPrefab;

	public GameObject titleTextGO;

	public GameObject blackoutGO;

	public Color blackoutColorBoss;

	public Color blackoutColorPlayer;

	public Color spotlightColorBoss;

	public Color spotlightColorPlayer;

	public Color defaultTextColor;

	public Color onLostTextColor;

	public Color onLostFogOfWarColor;

	public ParticleSystem[] fireworks;

	private string titleText;

	private Color blackoutColor;

	private Color spotlightColor;

	private Color textColor;

	private TargetType targetType;

	private Core.InGameModels.Entity targetEntity;

	/// <summary>
	/// Set only when Init has set up a target other than None. It is cleared when the target type
	/// changes, so a repeated Init with the same type keeps the first setup, including its
	/// destruction progress.
	/// </summary>
	private bool isInit;

	/// <summary>
	/// True from Show until Update finishes the animation and starts HandleGameEnd.
	/// </summary>
	private bool doUpdate;

	private float blackoutTimer;

	private Vector3 originPos;

	private Vector3 targetPos;

	private float originCameraLocalZPosition;

	private float targetCameraLocalZPosition;

	/// <summary>
	/// Two thresholds use this value. Below 0.5 means a loss (loss title, lost text colour, fog
	/// tint). Below 1 adds the camera z move and the blackout.
	/// </summary>
	private float destructionProgress;

	/// <summary>
	/// The full blackout colour that Update fades the alpha up to.
	/// </summary>
	private Color originBlackoutColor;

	private static System.Action cal;

	/// <summary>
	/// Each setter stores the value and then calls NotifyProperty with the property's own name and
	/// new value.
	/// </summary>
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

	public Color BlackoutColor
	{
		get
		{
			return blackoutColor;
		}
		set
		{
			blackoutColor = value;
			NotifyProperty("BlackoutColor", BlackoutColor);
		}
	}

	public Color SpotlightColor
	{
		get
		{
			return spotlightColor;
		}
		set
		{
			spotlightColor = value;
			NotifyProperty("SpotlightColor", SpotlightColor);
		}
	}

	public Color TextColor
	{
		get
		{
			return textColor;
		}
		set
		{
			textColor = value;
			NotifyProperty("TextColor", TextColor);
		}
	}

	/// <summary>
	/// Calling Init again with a different target type forces a full reinitialisation.
	/// </summary>
	public void Init(TargetType newTargetType, float destrProgress)
	{
		if (newTargetType != targetType)
		{
			targetType = newTargetType;
			isInit = false;
		}
		if (!isInit)
		{
			if (targetType == TargetType.None)
			{
				return;
			}
			switch (targetType)
			{
			case TargetType.Boss:
			{
				// Uses the first enemy entity with IsBoss set. If there is none, targetEntity
				// keeps whatever it held before.
				foreach (Core.InGameModels.Entity entity in Player.EnemyPlayer.Entities)
				{
					if (entity.IsBoss)
					{
						targetEntity = entity;
						break;
					}
				}
				TitleText = Foundation.LocalizationService.Instance.Get("HUD_BOSS_DEFEATED");
				BlackoutColor = blackoutColorBoss;
				SpotlightColor = spotlightColorBoss;
				break;
			}
			case TargetType.Player:
				targetEntity = Player.LocalPlayer.Hero;
				// With destrProgress 0.7 this picks HUD_BATTLE_ENDED, or its TIMES_UP variant when
				// the gameplay manager reports the time has ended. With 0.3 it picks the
				// HUD_BATTLE_LOOSE keys instead.
				if (destrProgress >= 0.5f)
				{
					TitleText = Foundation.LocalizationService.Instance.Get((!DestroyableSingleton<Core.GameplayManager>.instance.HasTimeEnded) ? "HUD_BATTLE_ENDED" : "HUD_BATTLE_ENDED_TIMES_UP");
				}
				else
				{
					TitleText = Foundation.LocalizationService.Instance.Get((!DestroyableSingleton<Core.GameplayManager>.instance.HasTimeEnded) ? "HUD_BATTLE_LOOSE" : "HUD_BATTLE_LOOSE_TIMES_UP");
				}
				BlackoutColor = blackoutColorPlayer;
				SpotlightColor = spotlightColorPlayer;
				break;
			}
			destructionProgress = destrProgress;
			// Uses the same 0.5 threshold: defaultTextColor at or above it, onLostTextColor below
			// it.
			TextColor = ((!(destructionProgress >= 0.5f)) ? onLostTextColor : defaultTextColor);
			// Saved after the property is set, so Update always fades toward this full colour even
			// though it rewrites BlackoutColor every frame.
			originBlackoutColor = BlackoutColor;
			isInit = true;
		}
	}

	public override void Show()
	{
		if (isInit && targetType != TargetType.None)
		{
			base.Show();
			// Checks that the skill input controller instance exists before cancelling any capture
			// in progress.
			if ((bool)DestroyableSingleton<SkillInputController>.instance)
			{
				DestroyableSingleton<SkillInputController>.instance.CancelCapture();
			}
			// Blocks the camera controller's own update, so the positions that Update writes each
			// frame are the ones that stay.
			DestroyableSingleton<CameraController>.instance.IsBlockedUpdate = true;
			originPos = DestroyableSingleton<CameraController>.instance.ContainerPosition;
			// The end position comes from the controller's endgame position for the target entity
			// and is then shifted by a fixed x offset.
			targetPos = DestroyableSingleton<CameraController>.instance.GetEndgameForcedPosition(targetEntity.Position);
			targetPos += new Vector3(-1.214f, 0f, 0f);
			originCameraLocalZPosition = DestroyableSingleton<CameraController>.instance.Trans.localPosition.z;
			// Below full destruction, the camera's local z moves 10 units over the animation and
			// the blackout is shown. At 1 or more, z stays where it is and the blackout is hidden.
			if (destructionProgress < 1f)
			{
				targetCameraLocalZPosition = DestroyableSingleton<CameraController>.instance.Trans.localPosition.z + 10f;
				blackoutGO.SetActive(true);
			}
			else
			{
				targetCameraLocalZPosition = DestroyableSingleton<CameraController>.instance.Trans.localPosition.z;
				blackoutGO.SetActive(false);
			}
			Singleton<GUIGameplay>.instance.HUD.HideHUD();
			// Restarts the countdown that Update reads on the following frames.
			blackoutTimer = blackoutAnimTime;
			doUpdate = true;
			if (destructionProgress < 0.5f)
			{
				// This loop runs within a single call, so the fog tint reaches onLostFogOfWarColor
				// before Show returns rather than animating across frames. Each step adds the
				// frame's unscaled delta, and progress is clamped to exactly 1 so the last pass applies
				// the full colour.
				float progress = 0f;
				UIPro.ProImage[] fogImages = Singleton<GUIGameplay>.instance.fogOfWar.GetComponentsInChildren<UIPro.ProImage>();
				Color[] startColors = new Color[fogImages.Length];
				for (int i = 0; i < fogImages.Length; i++)
				{
					startColors[i] = fogImages[i].color;
				}
				while (progress <= 1f)
				{
					for (int j = 0; j < fogImages.Length; j++)
					{
						fogImages[j].color = Vector4.Lerp(startColors[j], onLostFogOfWarColor, progress);
					}
					if (Mathf.Abs(progress - 1f) < 0.001f)
					{
						break;
					}
					progress += Time.unscaledDeltaTime;
					if (progress > 1f)
					{
						progress = 1f;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each frame uses t = 1 - blackoutTimer / 1.5. For example, blackoutTimer 0.75 gives t 0.5:
	/// the container is halfway between originPos and targetPos, and the camera z is halfway
	/// between its start and target.
	/// </summary>
	private void Update()
	{
		if (isInit && targetType != TargetType.None && doUpdate)
		{
			DestroyableSingleton<CameraController>.instance.ContainerPosition = Vector3.Lerp(originPos, targetPos, 1f - blackoutTimer / blackoutAnimTime);
			DestroyableSingleton<CameraController>.instance.Trans.localPosition = new Vector3(DestroyableSingleton<CameraController>.instance.Trans.localPosition.x, DestroyableSingleton<CameraController>.instance.Trans.localPosition.y, originCameraLocalZPosition + (targetCameraLocalZPosition - originCameraLocalZPosition) * (1f - blackoutTimer / blackoutAnimTime));
			// The RGB comes from the current colour, and the alpha goes from 0 to
			// originBlackoutColor's alpha as t rises.
			BlackoutColor = Vector4.Lerp(new Vector4(BlackoutColor.r, BlackoutColor.g, BlackoutColor.b, 0f), new Vector4(originBlackoutColor.r, originBlackoutColor.g, originBlackoutColor.b, originBlackoutColor.a), 1f - blackoutTimer / blackoutAnimTime);
			// The spotlight's alpha equals t; its RGB stays unchanged.
			SpotlightColor = Vector4.Lerp(new Vector4(SpotlightColor.r, SpotlightColor.g, SpotlightColor.b, 0f), new Vector4(SpotlightColor.r, SpotlightColor.g, SpotlightColor.b, 1f), 1f - blackoutTimer / blackoutAnimTime);
			// This branch is reached on the frame after the timer hits 0, so the previous frame
			// has already applied t = 1. Clearing doUpdate makes sure HandleGameEnd starts only
			// once.
			if (blackoutTimer <= 0f)
			{
				titleTextGO.SetActive(true);
				base.Animator.Play("TextShow");
				StartCoroutine(HandleGameEnd());
				doUpdate = false;
			}
			else
			{
				// Clamped at 0 so t never goes above 1.
				blackoutTimer -= Time.deltaTime;
				if (blackoutTimer <= 0f)
				{
					blackoutTimer = 0f;
				}
			}
		}
	}

	/// <summary>
	/// Plays each firework in array order, 0.25 seconds apart, with an explosion sound for each
	/// one.
	/// </summary>
	private System.Collections.IEnumerator FireworksCoroutine()
	{
		foreach (ParticleSystem particleSystem in fireworks)
		{
			particleSystem.Play();
			PersistentSingleton<GlobalAudioContainer>.instance.PlayFireworksExplosion();
			yield return new WaitForSeconds(0.25f);
			particleSystem.startLifetime = particleSystem.startLifetime;
		}
	}

	/// <summary>
	/// Both Boss and Player targets wait 2 seconds before the title and this view are hidden.
	/// </summary>
	private System.Collections.IEnumerator HandleGameEnd()
	{
		if (targetType == TargetType.Boss)
		{
			yield return new WaitForSeconds(2f);
		}
		else if (targetType == TargetType.Player)
		{
			yield return new WaitForSeconds(2f);
		}
		titleTextGO.SetActive(false);
		base.gameObject.SetActive(false);
		// Playback mode takes priority over the target type and always returns to the main menu.
		if (PersistentSingleton<Core.GameManager>.instance.GameSetup.isInPlaybackMode)
		{
			ZenleRix.GameStateManager.GoToState(GameStateType.MainMenu);
		}
		else if (targetType == TargetType.Boss)
		{
			Singleton<GUIGameplay>.instance.ShowVictoryScreen(destructionProgress);
		}
		else if (targetType == TargetType.Player)
		{
			if (DestroyableSingleton<Core.GameplayManager>.instance.GameSetup.enemyMode == Core.Enums.EnemyMode.AI)
			{
				// In AI mode, only a result of at least 0.5 goes down the chest reward path;
				// anything lower exits to build.
				if (destructionProgress >= 0.5f)
				{
					float tstart = Time.time;
					WaitForSeconds w = new WaitForSeconds(0.1f);
					// Checks every 0.1 seconds, for up to about 5 seconds, for the campaign
					// parameters. If they are still unset, Set(0) is called so the chest group
					// always has parameters to initialize from.
					while (!Singleton<GUIGameplay>.instance.victoryPanel.VictoryCampaignParameters.IsSet)
					{
						yield return w;
						if (tstart + 5f < Time.time)
						{
							break;
						}
					}
					if (!Singleton<GUIGameplay>.instance.victoryPanel.VictoryCampaignParameters.IsSet)
					{
						Singleton<GUIGameplay>.instance.victoryPanel.VictoryCampaignParameters.Set(0);
					}
					Singleton<GUIGameplay>.instance.victoryPanel.ManagerEvent(false);
					DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.Initialize(Singleton<GUIGameplay>.instance.victoryPanel.VictoryCampaignParameters, false, -1);
					// The chest screen opens only when the initialized chest has at least one
					// card; otherwise the game exits straight to build.
					if (DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.CurrentParameters != null && DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.CurrentParameters.TotalCardAmount > 0)
					{
						Singleton<GUIGameplay>.instance.fogOfWar.SetActive(false);
						GUIGameplay.ExitScene.exitType = GUIGameplay.ExitScene.ExitType.Build;
						DestroyableSingleton<ChestAndHeroHall>.instance.backgroundEnvironment.SetActive(true);
						// ExitScene.Exit is passed in after exitType has already been set to
						// Build.
						DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.Show(GUIGameplay.ExitScene.Exit);
						DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.chest.TryAttachNumber();
						SingletonObservableBehaviour<PlayerHUD>.instance.ChangeDisplayHierarchy(PlayerHUD.DisplayHierarchy.Chest);
						SingletonObservableBehaviour<PlayerHUD>.instance.Show();
						SingletonObservableBehaviour<PlayerHUD>.instance.AreButtonsEnabled = false;
					}
					else
					{
						ExitToBuild();
					}
				}
				else
				{
					ExitToBuild();
				}
			}
			else if (DestroyableSingleton<Core.GameplayManager>.instance.GameSetup.enemyMode == Core.Enums.EnemyMode.PvP)
			{
				Singleton<GUIGameplay>.instance.ShowVictoryScreen(destructionProgress);
			}
			else
			{
				ExitToBuild();
			}
		}
		else
		{
			// Reached only for a None target, which Show never lets reach this coroutine.
			Singleton<GUIGameplay>.instance.victoryPanel.ManagerEvent(false);
		}
	}

	/// <summary>
	/// Notifies the victory panel only when both GUIGameplay and its panel exist, then exits with
	/// the Build exit type.
	/// </summary>
	private void ExitToBuild()
	{
		if ((bool)Singleton<GUIGameplay>.instance && (bool)Singleton<GUIGameplay>.instance.victoryPanel)
		{
			Singleton<GUIGameplay>.instance.victoryPanel.ManagerEvent(false);
		}
		GUIGameplay.ExitScene.exitType = GUIGameplay.ExitScene.ExitType.Build;
		GUIGameplay.ExitScene.Exit();
	}
}
