/*
 * Drives the gameplay scene's on-screen interface as a singleton. Awake resolves the canvas. Start
 * subscribes to game, camera, pointer and portal events and registers an Esc handler, and
 * OnDestroy removes those subscriptions and hides the shared player HUD. Stray taps are counted so
 * that a second one shows a timed hint, and portal or camera events hide the tap-to-skip prompt.
 * The end of a game picks the boss or player spotlight from the destruction progress, and
 * ExitScene leaves the scene according to a static exit type set beforehand.
 */
using System.Collections;

using Core;
using UnityEngine;
using Core.InGameModels;
using Core.Models;
using DranoVia.Framework.MenuUI;

public class GUIGameplay : Singleton<GUIGameplay>
{
  public class ExitScene
  {
    /// <summary>
    /// ExitType must be set before Exit is called, because the None default makes Exit refuse to
    /// leave.
    /// </summary>
    public enum ExitType
    {
      /// <summary>
      /// This type will be ignored while exiting the GUIGameplay scene.
      /// </summary>
      None,
      /// <summary>
      /// It exits the GUIGameplay scene and goes back to MainMenu scene.
      /// </summary>
      Build
    }

    public static ExitType exitType = ExitType.None;

    public static void Exit()
    {
      // Time scale is restored before the type check, so even a refused exit with None resumes
      // normal time.
      Time.timeScale = 1f;

      switch (exitType)
      {
        case ExitType.None:
          Debug.LogError("ExitType is None. It's not possible to leave this scene.");
          // Returning here skips HidePlayerHUD, so the HUD stays as it was.
          return;

        case ExitType.Build:
          ZenleRix.GameStateManager.GoToState (GameStateType.MainMenu);
          break;
      }

      HidePlayerHUD();
    }

    /// <summary>
    /// Resets the shared PlayerHUD in this order: it finishes icon animations, returns to the
    /// common hierarchy, hides the HUD and re-enables its buttons. OnDestroy also calls it.
    /// </summary>
    public static void HidePlayerHUD()
    {
      PlayerHUD.instance.FinishAllIconsAnimations();
      PlayerHUD.instance.ChangeDisplayHierarchy(PlayerHUD.DisplayHierarchy.Common);
      PlayerHUD.instance.Hide();
      PlayerHUD.instance.AreButtonsEnabled = true;
    }
  }
  
  public Canvas canvas;
  public GUIGameplayHUD HUD;
  public RectTransform playerHUDSlot;
  public GUIGameplayVictory victoryPanel;
  public GameObject fogOfWar;
  public TapTextContext tapToSkipText;
  public TapTextContext selectSkillText;
  public GUIGameplayGameEnd bossSpotlight;

  [Header("Foreground HUD elements")]
  public GameObject surrenderButton;
  public GameObject switchViewButton;
  public GameObject timer;
  public GameObject overallDamage;
  public GameObject mana;
  public GameObject heroSkill;
  public GameObject deck;
  public GameObject bgBarLeft;
  public GameObject bgBarMid;
  public GameObject bgBarRight;
  [System.NonSerialized]
  [HideInInspector]
  public RectTransform canvasRT;

  /// <summary>
  /// Holds the running hint coroutine, and null means no hint is showing, which OnMainPointerUp
  /// requires before counting taps.
  /// </summary>
  private IEnumerator selectSkillTextCoroutine;  
  /// <summary>
  /// Counts stray taps as 0 or 1, and is reset to 0 only when a hint coroutine runs to its end.
  /// </summary>
  private int selectSkillCounter = 0;

  AssetList assetList;
  public AssetList AssetList
  {
    get
    {
      // Cached on first access, but if no AssetList component exists the lookup repeats on every
      // access.
      if (assetList == null)
      {
        assetList = GetComponent<AssetList>();
      }
      return assetList;
    }
  }

  public static void Destroy()
  {
    if (instance != null)
    {
      GameObject.Destroy(instance.gameObject);
    }
  }

  public void HandleEsc() 
  {
    if (GameplayManager.instance == null)
    {
      return;
    }
    // An active skill capture takes priority, so Esc cancels it instead of opening retreat, and
    // Esc does nothing before the game starts or after it finishes.
    if (SkillInputController.IsCapturing) 
    {
      HUD.CancelSkillCaptureButtonOnClick();
    }
    else if (GameplayManager.instance.IsGameStarted && !GameplayManager.instance.IsGameFinished)
    {
      HUD.OnRetreatClicked();
    }
  }

  public void ShowErrorText(string text)
  {
    // Stopping an earlier hint restarts the 3 second timer for the new text, and a stopped
    // coroutine does not reset selectSkillCounter.
    if (selectSkillTextCoroutine != null)
    {
      StopCoroutine(selectSkillTextCoroutine);
      selectSkillTextCoroutine = null;
    }

    // StartCoroutine cannot run on an inactive object, so no text is shown then.
    if (gameObject.activeInHierarchy)
    {
      StartCoroutine(selectSkillTextCoroutine = ShowErrorText_Coroutine(text));
    }
  }

  private IEnumerator ShowErrorText_Coroutine(string text)
  {
    if (selectSkillText == null) yield break;

    // Hiding before showing sends a false then true visibility notification, so a text already on
    // screen is shown again.
    selectSkillText.HideTapText();
    selectSkillText.ShowTapText(text);
    yield return new WaitForSeconds(3f);
    selectSkillText.HideTapText();

    selectSkillTextCoroutine = null;
    // Clearing the counter here means that after a hint, two more stray taps are needed before the
    // next one.
    selectSkillCounter = 0;
  }

  public void ShowVictoryScreen(float destructionProgress)
  {
    victoryPanel.Show ();
  }
  
  protected override void Awake()
  {
    base.Awake();

    if (!canvas)
    {
      Debug.LogWarning(string.Format("'{0}' canvas not set. Searching for canvas... . Try to set canvas manually, to avoid searching process.", gameObject.name));
      canvas = GetComponentInChildren<Canvas>();
    }
    // canvasRT depends on a canvas being set or found on this object or a child.
    canvasRT = canvas.GetComponent<RectTransform>();       
  }
 
  protected override void OnDestroy()
  {
    base.OnDestroy();

    if (GameplayManager.instance != null)
    {
      GameplayManager.instance.onFinishGame -= OnFinishGame;
    }

    if (CameraController.instance != null)
    {
      CameraController.instance.onMapFlightFinished -= OnMapFlightFinished;
    }

    if (PointerController.instance != null)
    {
      PointerController.instance.eventMainPointerUp -= OnMainPointerUp;
    }

    if (PortalController.instance != null)
    {
      PortalController.instance.onPortalStateChange -= OnPortalStateChange;
    }

    ExitScene.HidePlayerHUD();

    // SceneCleaner must be a component on this same object.
    GetComponent<SceneCleaner>().CleanGameObjects();    
  }

	void Start()
  {  
    // The four event subscriptions made here are removed in OnDestroy.
    GameplayManager.instance.onFinishGame += OnFinishGame;
    tapToSkipText.ShowTapText ("TAP TO SKIP");
    CameraController.instance.onMapFlightFinished += OnMapFlightFinished;
    PointerController.instance.eventMainPointerUp += OnMainPointerUp;
    PortalController.instance.onPortalStateChange += OnPortalStateChange;
    // The argument is true only in normal play mode.
    victoryPanel.ManagerEvent(GameplayManager.instance.PlayMode == Core.Enums.PlayMode.Normal);
    InputManager.instance.RegisterEscAction(HandleEsc);

 
    PlayerHUD.instance.ChangeDisplayHierarchy(PlayerHUD.DisplayHierarchy.Gameplay);
    PlayerHUD.instance.Hide();
    // In the first campaign stage the timer is hidden by culling its canvas renderers, which stops
    // drawing them while the objects stay active.
    if (GameplayManager.instance.GameSetup.enemyMode == Core.Enums.EnemyMode.Campaign)
    {
      //if it's the first battle of a player 
      Core.InitData.CampaignInitData campaignEnemy = Core.InitData.InitDataManager.instance.FindCampaign(Player.EnemyPlayer.PlayerName);
      if (campaignEnemy != null && campaignEnemy.stage == 0)
      {
        CanvasRenderer[] timerRenderers = timer.GetComponentsInChildren<CanvasRenderer>();
        for (int i = 0; i < timerRenderers.Length; i++)
        {
          timerRenderers[i].cull = true;
        }                
      }
    }
  }
  
  private void OnPortalStateChange (PortalState oldState, PortalState newState)
  {
    // Hides the prompt only when a portal finishes becoming visible or hidden, not on intermediate
    // states.
    if ((oldState == PortalState.BecomingVisible && newState == PortalState.Visible) ||
      (oldState == PortalState.BecomingInvisible && newState == PortalState.Hidden))
    {
      tapToSkipText.HideTapText ();
    }
  }

  private void OnMainPointerUp(int pointerId, Vector2 screenPos)
  {    
    // A tap counts only if it began off the GUI, no skill capture or tap-to-skip prompt is active,
    // the first cards are drawn, no hint is showing and the game is in progress.
    if (!PointerController.instance.currentPointers[pointerId].isOverGUIOnPhaseBegin
      && !SkillInputController.IsCapturing
      && !tapToSkipText.IsTapTextVisible
      && HUD.HUDSkills.IsFirstCardsDrawn
      && selectSkillTextCoroutine == null
      && GameplayManager.instance != null 
      && GameplayManager.instance.IsGameStarted 
      && !GameplayManager.instance.IsGameFinished)
    {
      // The first qualifying tap raises the counter from 0 to 1. The second calls ShowErrorText
      // with the counter still 1, and further taps are ignored until the hint coroutine resets the
      // counter 3 seconds later.
      if (selectSkillCounter == 1)
      {
        ShowErrorText("SELECT CARD TO USE!");
      }
      else
      {
        selectSkillCounter++;
      }
    }
  }
  
  private void OnMapFlightFinished ()
  {
    tapToSkipText.HideTapText ();
  }
  private void OnFinishGame (float destructionProgress)
  {
    GameplayManager.instance.FinishAudio();
    // This is an exact comparison, so only a progress of exactly 1 targets the boss. For example,
    // 0.99 targets the player and first stops this object's running coroutines, including any
    // hint.
    if (destructionProgress == 1)
    {
      bossSpotlight.Init(GUIGameplayGameEnd.TargetType.Boss, destructionProgress);
      bossSpotlight.Show();
    }
    else
    {
      StopAllCoroutines();
      bossSpotlight.Init(GUIGameplayGameEnd.TargetType.Player, destructionProgress);
      bossSpotlight.Show();
    }
  }
}
