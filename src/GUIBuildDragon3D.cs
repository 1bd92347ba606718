/*
 * Drives the canvas overlays drawn around the player's dragon in the build view: a need cloud, a
 * feed-timer clock cloud, heart and gem reward animations, and an outline VFX pulse. Once
 * SetTargetForCloud has attached the followers to the dragon model, Update recomputes CloudState
 * every frame, and the CloudState setter shows or hides the cloud and retargets it. Feeding,
 * training and happiness all run the same chain: a delay, the hearts animation, then animation
 * events calling OnHearthsAnimationEnd and OnGemsAnimationEnd, which hands the pending server
 * response to PlayerHUD. The event handlers registered in Awake and Start are removed in
 * OnDestroy.
 */
using System.Collections;

using Core;
using Core.Enums;
using Core.InitData;

using UnityEngine;

using Foundation;
using Foundation.Databinding;
using Core.InGameModels;

public class GUIBuildDragon3D : ObservableBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake overwrites it.
    /// </summary>
    public static GUIBuildDragon3D instance;

    // Cloud stuff
    public enum CloudStateType{
        Hide,
        Finger,
        Sheep,
        Training,
        Happiness
    }
    public GameObject cloud;
    public Sprite sheepCloudSprite;
    public Sprite trainingCloudSprite;
    public Sprite happinessCloudSprite;
    public Sprite fingerCloudSprite;

    public GameObject hearths;
    public GameObject gems;
    public GameObject clockCloud;
    public Animator clockAnimator;
    public RectTransform root;
    public GameObject vfxParent;
    public GameObject expChangeVFXGO;
    public GameObject levelUpVFXGO;
    public ParticleSystem expChangeVFX;
    public ParticleSystem levelUpVFX;
    public Color outlineExpChangeColor;
    public AnimationCurve outlineAnimCurve;
    public float outlineAnimDuration;

    /// <summary>
    /// Compared against currentTimeAfterMovingAwaySheep, which counts up from 0 after the sheep
    /// leaves the dragon.
    /// </summary>
    public float timeDelayAfterMovingAwaySheep = 0.5f; // delays the cloud apppearing after moving the sheep

    /// <summary>
    /// Indexed by dragon.stage - 1, so stage 1 (egg) uses the first entry and stage 4 the last;
    /// stages must stay within 1 to 4.
    /// </summary>
    private readonly Vector3[] cloudFollowerOfssets = {
        new Vector3(0.56f, -1.3f, 0f),   // stage 1
        new Vector3(0.52f, 1.86f, 0f),   // stage 2
        new Vector3(0.79f, 1.76f, 0f),   // stage 3
        new Vector3(0.56f, 2.18f, 0f)    // stage 4
    };
    /// <summary>
    /// This array and the following offset arrays are indexed by cloud kind: 0 for the egg's Finger
    /// state, and 1 for Sheep, Training and Happiness.
    /// </summary>
    private readonly Vector3[] hearthsFollowerOfssets = {
        new Vector3(0.5f, -1f, 0f),      // others
        new Vector3(0.9f, 2f, 0f),       // stage 2-4
    };
    private readonly Vector3[] gemsFollowerOfssets = {
        new Vector3(0.2f, -1.8f, 0f),    // others
        new Vector3(0.9f, 2f, 0f),       // stage 2-4
    };
    private readonly Vector3[] clockFollowerOfssets = {
        new Vector3(0.69f, -0.22f, 0f),	 // others
        new Vector3(0.53f, 3.35f, 0f)    // stage 2-4
    };

    private readonly Vector3[] vfxFollowerOfssets = {
        new Vector3(0f, 0.5f, 0f),		 // others
        new Vector3(0.2f, 1.5f, 0f)    // stage 2-4
    };

    private bool isCloudVisible = false;
    /// <summary>
    /// Stays false until SetTargetForCloud has run once; until then, Update skips the cloud state
    /// logic.
    /// </summary>
    private bool isCloudInit = false;
    private Animator cloudAnimator;
    private FollowTransformOnCanvas cloudFollower;

    private Animator hearthsAnimator;
    private FollowTransformOnCanvas hearthsFollower;

    private Animator gemsAnimator;
    private FollowTransformOnCanvas gemsFollower;

    private FollowTransformOnCanvas clockCloudFollower;
    private RectTransform lastGemTrans;

    private RectTransform rectTransform;

    private FollowTransformOnCanvas vfxFollower;

    /// <summary>
    /// When true, changing CloudState shows the cloud without running SetTargetForCloud, so the
    /// sprite and follow targets stay as they were.
    /// </summary>
    public bool BlockCloudStateTargetUpdate { get; set; }

    /// <summary>
    /// Sheep proximity seen on the previous check; it is compared each frame to detect the sheep
    /// leaving.
    /// </summary>
    bool oldIsSheepCloseToDragon = false;
    float currentTimeAfterMovingAwaySheep = 0f;

    private bool isClockCloudVisible = false;

    /// <summary>
    /// The timed clock coroutine that is running, kept so a new call can stop it.
    /// </summary>
    private IEnumerator ShowClockCloudForTimeCoroutineCache;

    private CloudStateType cloudState;
    public CloudStateType CloudState
    {
        get { return cloudState; }
        set
        {
            // Repeats are ignored because Update assigns the state every frame; without this, the
            // cloud animation and the retarget coroutine would restart each frame.
            if (cloudState == value)
            {
                return;
            }
            cloudState = value;
            if(cloudState == CloudStateType.Hide)
            {
                HideCloud();
            }
            else
            {
                if (!BlockCloudStateTargetUpdate)
                {
                    // Runs at once if the dragon view and GUIBuild exist, otherwise some frames
                    // later; either way it reads CloudState at that moment to pick the sprite.
                    StartCoroutine(SetTargetForCloud(User.LocalUser.GetCurrentDragon()));
                }
                ShowCloud();
            }
        }
    }

    /// <summary>
    /// Makes the hearth transitions visible with fade animation.
    /// </summary>
    public void ShowHearths()
    {
        hearths.SetActive(true);
        hearthsAnimator.Play("Show");
    }

    public void ForceSetTargetClound()
    {
        StartCoroutine(SetTargetForCloud(User.LocalUser.GetCurrentDragon()));
    }

    /// <summary>
    /// Hides the hearth transitions visible with fade animation.
    /// Constantly this animation ends with "OnHearthsAnimationEnd".
    /// </summary>
    public void HideHearths()
    {
        // The hearths object is deactivated in OnHearthsAnimationEnd, not here.
        hearthsAnimator.Play("Hide");
    }

    public void ShowClockCloudForTime(float timeInSec)
    {
        // Stopping the previous run makes a new call restart the timer, so an older timer cannot
        // hide the clock early.
        if (ShowClockCloudForTimeCoroutineCache != null)
        {
            StopCoroutine(ShowClockCloudForTimeCoroutineCache);
        }

        ShowClockCloudForTimeCoroutineCache = ShowClockCloudForTimeCoroutine(timeInSec);

        StartCoroutine(ShowClockCloudForTimeCoroutineCache);
    }

    public void ShowClockCloud()
    {
        clockCloud.SetActive(true);
        isClockCloudVisible = true;
        clockAnimator.Play("ShowClock");
    }

    public void HideClockCloud()
    {
        clockAnimator.Play("HideClock");
        isClockCloudVisible = false;
    }

    public void OnDragonFeed(float showHearthsDelay = 1.5f)
    {
        StartCoroutine(OnDragonFeedCoroutine(showHearthsDelay));
    }

    public void OnDragonTrain(float showHearthsDelay = 1.5f)
    {
        // Training and happiness reuse the feed sequence unchanged.
        StartCoroutine(OnDragonFeedCoroutine(showHearthsDelay));
    }

    public void OnDragonHappiness(float showHearthsDelay = 1.5f)
    {
        StartCoroutine(OnDragonFeedCoroutine(showHearthsDelay));
    }

    /// <summary>
    /// Called when the hearth transition ends and makes the gem transitions visible with animation.
    /// </summary>
    public void OnHearthsAnimationEnd()
    {
        // Swaps hearts for gems and snaps the gems follower to the dragon before the show
        // animation starts.
        hearths.SetActive(false);

        gems.SetActive(true);

        gemsFollower.UpdateNow();
        gemsAnimator.Play("Show");

		// Call sound method
		PersistentSingleton<GlobalAudioContainer>.instance.PlayDiamondGain();
    }

    /// <summary>
    /// Called when the gem transition ends.
    /// </summary>
    public void OnGemsAnimationEnd()
    {
        // Looks for a pending response for feeding, then training, then happiness, and takes the
        // first one found.
        RequestAndGlobalResponse rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.FeedDragon, true);
        if (rgr == null)
        {
            rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.TrainingDragon, true);
        }
        if (rgr == null)
        {
            rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.HappinessDragon, true);
        }
        if (rgr == null)
        {
            Debug.LogWarning("OnGemsAnimationEnd called but there is no RGR!");
        }

        if (rgr != null)
        {
            // The gem gain animates from the last gem graphic's position, on this object's
            // hierarchy.
            SingletonObservableBehaviour<PlayerHUD>.instance.HandleRGR(rgr,
                new System.Collections.Generic.List<PlayerHUD.GlobalResponseAnimDetails> {
                    new PlayerHUD.GlobalResponseAnimDetails(GlobalResponseType.UserGems, new HUDBarsAnimate.AnimDetails() { newAnimStartPos = lastGemTrans.position, hierarchyToAnimateOn = rectTransform }, false)
                }, false);
        }

        gems.SetActive(false);
    }

    /// <summary>
    /// Called when the hide animation of the cloud is done. (Cloud hide animation hap switched off while playing! 
    /// Do not switch off while playing)
    /// </summary>
    public void OnCloudHideAnimationEnd()
    {
        cloud.SetActive(false);
    }

    public void OnClockCloudHideAnimationEnd()
    {
        clockCloud.SetActive(false);
    }

    public void ShowLevelUpVFX()
    {
        // Reuses the level-up handler, which ignores its dragon argument, so null is accepted.
        OnDragonLevelChanged(null);
    }
    
    #region Monobehaviour methods.

    protected override void Awake()
    {
        // Assigned before base.Awake so the static reference already exists during it.
        instance = this;

        base.Awake();

        cloudAnimator = cloud.GetComponent<Animator>();
        cloudFollower = cloud.GetComponent<FollowTransformOnCanvas>();

        hearthsAnimator = hearths.GetComponent<Animator>();
        hearthsFollower = hearths.GetComponent<FollowTransformOnCanvas>();

        gemsAnimator = gems.GetComponent<Animator>();
        gemsFollower = gems.GetComponent<FollowTransformOnCanvas>();
        // The last RectTransform among the gems object and its children; OnGemsAnimationEnd uses
        // its position as the start of the HUD gem animation.
        lastGemTrans = gems.GetComponentsInChildren<RectTransform>().Last();
        clockCloudFollower = clockCloud.GetComponent<FollowTransformOnCanvas>();

        rectTransform = GetComponent<RectTransform>();

		vfxFollower = vfxParent.GetComponent<FollowTransformOnCanvas>();

        // Starts with hearts, cloud and clock hidden. The cloud counts as uninitialized until a
        // target is set, and the full sheep timer means the first sheep cloud needs no wait.
        HideHearths();
        cloudAnimator.Play("HideIdle");
        isCloudInit = false;
        oldIsSheepCloseToDragon = PersistentSingleton<DragonManager>.instance.IsSheepCloseToDragon;
        currentTimeAfterMovingAwaySheep = timeDelayAfterMovingAwaySheep;
        HideClockCloud();

        // If a dragon already exists, targets are set now; SignUpForLocalPlayer covers dragons
        // created later.
        if (User.LocalUser != null && User.LocalUser.GetCurrentDragon() != null)
        {
            OnDragonCreated(User.LocalUser.GetCurrentDragon(), false, false);
        }
        StartCoroutine(SignUpForLocalPlayer());
    }

    private void Start()
    {
        GlobalResponse.onUserDragonLevelUp += OnDragonLevelChanged;
    }

    protected override void OnDestroy()
    {
        // The bool casts check that a local player exists and is a PlayerDefender before
        // unsubscribing.
        if ((bool)Player.LocalPlayer)
        {
            var player = Player.LocalPlayer as Core.InGameModels.PlayerDefender;
            if ((bool)player)
            {
                player.onDragonCreated -= OnDragonCreated;
            }
        }

        GlobalResponse.onUserDragonLevelUp -= OnDragonLevelChanged;

        base.OnDestroy();
    }
    #endregion

    #region VFX Methods.

    private void OnDragonLevelChanged(UserDragon dragon)
    {
        // Eggs (stage 1 or lower) get no VFX; this checks the current dragon, not the argument.
        if (User.LocalUser.GetCurrentDragon().stage <= 1)
            return;

        vfxParent.SetActive(true);
        AnimateGuardianOutline();
        // Only one of the two effects is active at a time.
        expChangeVFXGO.SetActive(false);
        levelUpVFXGO.SetActive(true);

        levelUpVFX.Play();
    }

    private void OnDragonExpChanged()
    {
        if (User.LocalUser.GetCurrentDragon().stage <= 1)
            return;

        vfxParent.SetActive(true);
        AnimateGuardianOutline();
        levelUpVFXGO.SetActive(false);
        expChangeVFXGO.SetActive(true);

        expChangeVFX.Play();
    }

    private void AnimateGuardianOutline()
    {
        Material mat = DragonView.lastDragonView.MainRenderer.material;
        StartCoroutine(LerpOutlineColor(mat));
    }

    private IEnumerator LerpOutlineColor(Material mat)
    {
        // Pulses the outline from black at width 0.06 to outlineExpChangeColor at double width,
        // then back. For example, with a 0.5 s duration, 0.25 s in gives factor 0.5 and width
        // 0.09.
        Color baseColor = new Color(0f, 0f, 0f, 1f);
        float baseOutlineWidth = 0.06f;
        float targetWidth = baseOutlineWidth * 2;

        float time = 0f, factor = 0f;

        while (factor < 1f)
        {
            if (mat != null)
            {
                // A duration of zero or less sets factor to 1 at once, so each phase ends after
                // one frame.
                factor = (outlineAnimDuration <= 0) ? 1 : time / outlineAnimDuration;
                Color c = Color.Lerp(baseColor, outlineExpChangeColor, factor);

                mat.SetColor("_OutlineColor", c);
                mat.SetFloat("_OutlineWidth", Mathf.Lerp(baseOutlineWidth, targetWidth, factor));
            }

            // Time is added after sampling, so the first frame of each phase uses factor 0.
            time += Time.deltaTime;

            yield return null;
        }
        yield return null;
        time = 0f;
        factor = 0f;
        while (factor < 1f)
        {
            if (mat != null)
            {
                factor = (outlineAnimDuration <= 0) ? 1 : time / outlineAnimDuration;
                Color c = Color.Lerp(outlineExpChangeColor, baseColor, factor);

                mat.SetColor("_OutlineColor", c);
                mat.SetFloat("_OutlineWidth", Mathf.Lerp(targetWidth, baseOutlineWidth, factor));
            }

            time += Time.deltaTime;

            yield return null;
        }
        yield return null;

        // The VFX parent is hidden once the outline is back to its base values.
        vfxParent.SetActive(false);
    }

    #endregion
    
    #region PRIVATE METHODS

    private IEnumerator SignUpForLocalPlayer()
    {
        // Polls once per frame until the local player exists and is a PlayerDefender, then
        // subscribes; OnDestroy removes the subscription.
        while (Player.LocalPlayer == null)
        {
            yield return null;
        }
        var defender = Player.LocalPlayer as Core.InGameModels.PlayerDefender;
        while (defender == null)
        {
            yield return null;
            defender = Player.LocalPlayer as Core.InGameModels.PlayerDefender;
        }
        defender.onDragonCreated += OnDragonCreated;
    }

    private void OnDragonCreated(UserDragon newDragon, bool isAfterEvolve, bool useFake)
    {
        // Fake dragons do not move the overlays.
        if (!useFake)
        {
            StartCoroutine(SetTargetForCloud(newDragon));
        }
    }

    /// <summary>
    /// Sets the target for the cloud according to the current dragon's state.
    /// </summary>
    /// <param name="dragon">Dragon.</param>
    private IEnumerator SetTargetForCloud(UserDragon dragon)
    {
        // Waits for the dragon view and GUIBuild, since every follower targets their objects and
        // canvas.
        while (DragonView.lastDragonView == null || GUIBuild.instance == null)
        {
            yield return null;
        }
        // Example: a stage 3 dragon in the Training state gets cloud offset index 2 and index 1
        // for every other overlay.
        int nonCloudOffsetIx = -1;

        if (CloudState == CloudStateType.Finger)
        {
            CloudImage = fingerCloudSprite;
            nonCloudOffsetIx = 0;
        }
        else if (CloudState == CloudStateType.Sheep)
        {
            CloudImage = sheepCloudSprite;
            nonCloudOffsetIx = 1;
        }
        else if (CloudState == CloudStateType.Training)
        {
            CloudImage = trainingCloudSprite;
            nonCloudOffsetIx = 1;
        }
        else 
        {
            CloudImage = happinessCloudSprite;
            nonCloudOffsetIx = 1;
        }
         
        // Every overlay except the VFX follows the dragon's head; the VFX follows the spine.
        cloudFollower.SetTarget(DragonView.lastDragonView.RendSettings.head, cloudFollowerOfssets[dragon.stage - 1], GUIBuild.instance.backcanvas);
        hearthsFollower.SetTarget(DragonView.lastDragonView.RendSettings.head, hearthsFollowerOfssets[nonCloudOffsetIx], GUIBuild.instance.backcanvas);
        gemsFollower.SetTarget(DragonView.lastDragonView.RendSettings.head, gemsFollowerOfssets[nonCloudOffsetIx], GUIBuild.instance.backcanvas);
        clockCloudFollower.SetTarget(DragonView.lastDragonView.RendSettings.head, clockFollowerOfssets[nonCloudOffsetIx], GUIBuild.instance.backcanvas);
		vfxFollower.SetTarget(DragonView.lastDragonView.DragonSkin.spine, vfxFollowerOfssets[nonCloudOffsetIx], GUIBuild.instance.backcanvas);
        isCloudInit = true;
    }

    /// <summary>
    /// Show hide transition on cloud.
    /// </summary>
    private void ShowCloud()
    {
        cloud.SetActive(true);
        cloudAnimator.Play("Show");

        isCloudVisible = true;
    }

    /// <summary>
    /// Hide hide transition on cloud.
    /// </summary>
    private void HideCloud()
    {
        // The cloud object stays active until OnCloudHideAnimationEnd.
        cloudAnimator.Play("Hide");

        isCloudVisible = false;
    }

    private IEnumerator ShowClockCloudForTimeCoroutine(float timeInSec)
    {
        ShowClockCloud();
        yield return new WaitForSeconds(timeInSec);
        HideClockCloud();
    }
    
    #endregion

    private IEnumerator OnDragonFeedCoroutine(float showHearthsDelay = 1.5f)
    {
        yield return new WaitForSeconds(showHearthsDelay);

        ShowHearths();
        OnDragonExpChanged();
    }

    private void Update()
    {
       // Nothing updates until a local user exists and has finished the tutorial.
       if (User.LocalUser == null || !User.LocalUser.TutorialFinished) { return; }

        if (isCloudInit)
            UpdateCloudState(User.LocalUser.GetCurrentDragon());

        if (isClockCloudVisible)
        {
            // While visible, the clock label refreshes every frame, and the clock hides once the
            // feed timer reaches zero.
            if (User.LocalUser.GetCurrentDragon().TimeLeftForFeed > 0)
            {
                ClockTimeLeft = TimeFormatter.GetPrettyTimeFormat(User.LocalUser.GetCurrentDragon().TimeLeftForFeed, 99);
            }
            else {
                HideClockCloud();
            }
        }
    }

    /// <summary>
    /// Updates the state of the cloud.
    /// </summary>
    /// <param name="dragon">Dragon.</param>
    private void UpdateCloudState(UserDragon dragon)
    {
        // The cloud hides while the camera is at least halfway along its look-at-base curve, or
        // while the dragon is stunned.
        if (CameraController.instance.LookAtBaseCurveProgress >= 0.5f || dragon.isStunned)
        {
            CloudState = CloudStateType.Hide;
        }
        else
        {
            if (dragon.stage == 1)
            {
                UpdateCloudStateForEgg(dragon);
            }
            else
            {
                UpdateCloudStateForGrownDragon(dragon);
            }
        }
    }

    private void UpdateCloudStateForGrownDragon(UserDragon dragon)
    {
        // The need thresholds come from the current dragon, while the timers come from the dragon
        // passed in.
        UserDragon usedDragon = User.LocalUser.GetCurrentDragon();
        DragonLevelInitData levelInit = usedDragon.GetCurrentLevelInitData();
        bool isLeftFlyingStatus = usedDragon.TrueFeedPoints < levelInit.maxFeedPoints;
        bool isTrainingStatus = usedDragon.TrueTrainingPoints < levelInit.maxTrainingPoints;
        bool isHappinessStatus = usedDragon.TrueHappinessPoints < levelInit.maxHappinessPoints;
        // Feeding takes priority: once the feed timer has run out, only the sheep cloud or no
        // cloud is possible, even if training or happiness are also due.
        if (dragon.TimeLeftForFeed <= 0)
        {
            // True if in the last update the state of the sheep position changed.
            if (PersistentSingleton<DragonManager>.instance.IsSheepCloseToDragon != oldIsSheepCloseToDragon)
            {
                // Is does not noed the reset that it has been moved into the area...
                if (!PersistentSingleton<DragonManager>.instance.IsSheepCloseToDragon)
                {
                    currentTimeAfterMovingAwaySheep = 0f;
                }
                // ...do not set the old state and keep checking the current state until the state change is consumed.
                oldIsSheepCloseToDragon = PersistentSingleton<DragonManager>.instance.IsSheepCloseToDragon;
            }

            // Until the alotted time has not passed count the time.
            if (currentTimeAfterMovingAwaySheep < timeDelayAfterMovingAwaySheep)
            {
                currentTimeAfterMovingAwaySheep += Time.deltaTime;
            }

            // Example: with a 0.5 s delay, the sheep cloud appears about half a second after the
            // sheep leaves, and only while feed points are below the level's maximum.
            if (currentTimeAfterMovingAwaySheep >= timeDelayAfterMovingAwaySheep
                && !PersistentSingleton<DragonManager>.instance.IsSheepCloseToDragon
                && isLeftFlyingStatus)
            {
                CloudState = CloudStateType.Sheep;
            }
            else
            {
                CloudState = CloudStateType.Hide;
            }
        }
        else if(dragon.TimeLeftForTraining <= 0 && isTrainingStatus)
        {
            CloudState = CloudStateType.Training;
        }
        else if (dragon.TimeLeftForHappiness <= 0 && isHappinessStatus)
        {
            CloudState = CloudStateType.Happiness;
        }
        else
        {
            CloudState = CloudStateType.Hide;
        }
    }

    /// <summary>
    /// Eggs show the Finger cloud whenever the feed timer has run out.
    /// </summary>
    private void UpdateCloudStateForEgg(UserDragon dragon)
    {
        if (dragon.TimeLeftForFeed <= 0)
        {
            CloudState = CloudStateType.Finger;
        }
        else
        {
            CloudState = CloudStateType.Hide;
        }
    }

    private Sprite cloudImage;
    public Sprite CloudImage
    { 
        get
        {
            return cloudImage;
        }

        set
        {
            // Notifies only when the sprite actually changes.
            if (value != cloudImage)
            {
                cloudImage = value;
                NotifyProperty("CloudImage", CloudImage);
            }
        }
    }
    private string clockTimeLeft;
    public string ClockTimeLeft
    {
        get
        {
            return clockTimeLeft;
        }
        set
        {
            // Always notifies, even when the text is unchanged.
            clockTimeLeft = value;
            NotifyProperty("ClockTimeLeft", ClockTimeLeft);
        }
    }
}
