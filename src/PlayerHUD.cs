/*
 * Keeps the player HUD's values (name, level, experience, trophies, gems, gold, shield time, crown
 * chest) as observable properties that report each change through NotifyProperty, and animates
 * changes that arrive as request-and-global-response (RGR) objects. Each new RGR from
 * RequestsAndGlobalResponsesManager is wrapped in an RGRAnimation and queued. Update works on one
 * at a time: it starts every unsuspended GlobalResponseAnimDetails through StartAnim and
 * IncreaseValue, and once all are Done it calls DoneIt and moves on. When both the queue and the
 * manager's list are empty, the HUD is reset from the local user's stored values. Init must run
 * before anything is queued; DeInit removes its subscriptions and stops its coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Core.InitData;
using Core.Enums;
using Foundation;
using Core;
using System.Text;


public class PlayerHUD : SingletonObservableBehaviour<PlayerHUD>, IInactiveButtonClickHandler
{
	#region DisplayHierarchy enum
	/// <summary>
	/// Picks which GUI slot the HUD's RectTransform is parented to; see ChangeDisplayHierarchy.
	/// </summary>
	public enum DisplayHierarchy {Common, Build, Gameplay, Chest};
	#endregion

	#region RGRAnimation subclass
	/// <summary>
	/// Pairs one RGR with one animation-detail entry per global response, so Update can track which
	/// parts of the RGR have finished animating.
	/// </summary>
	public class RGRAnimation 
	{
		#region Private static variables
		/// <summary>
		/// Separate from PlayerHUD's own builder, so PlayerHUD.ToString can call this ToString in
		/// the middle of its loop without clearing its own text.
		/// </summary>
		static StringBuilder sb = new StringBuilder();
		#endregion

		#region Public variables

		public RequestAndGlobalResponse rgr = null;
		public List<GlobalResponseAnimDetails> globalResponsesAnimDetails;
		/// <summary>
		/// In manual mode every detail starts suspended, and Update won't start any until PlayAnim
		/// or Finish releases it.
		/// </summary>
		public bool isManualMode = false;
		
		#endregion

		#region Con/Dest

		public RGRAnimation(RequestAndGlobalResponse newRgr, List<GlobalResponseAnimDetails> newGlobalResponsesAnimDetails = null, bool newIsManualMode = false)
		{
			this.rgr = newRgr;
			this.isManualMode = newIsManualMode;
			
			// Caller-supplied details are used as given; this lets a caller pass bar-specific
			// HUDBarsAnimate.AnimDetails.
			if (newGlobalResponsesAnimDetails != null)
			{
				this.globalResponsesAnimDetails = newGlobalResponsesAnimDetails;
				// A count mismatch is only logged. Update completes the RGR once every detail in
				// this list is Done, whatever the number of responses.
				if (globalResponsesAnimDetails.Count != rgr.globalResponses.Count)
				{
					Debug.LogWarning("globalResponsesAnimDetails.Count != rgr.globalResponses.Count");
				}
				// Manual mode overrides whatever suspension the caller set on each detail.
				if(isManualMode)
				{
					for (int i=0; i<globalResponsesAnimDetails.Count; i++)
					{
						globalResponsesAnimDetails[i].isAnimSuspended = isManualMode;
					}
				}
			}
			else
			{
				// Without supplied details, one entry is built per global response, in the same
				// order, with no bar details and suspended only in manual mode.
				globalResponsesAnimDetails = new List<GlobalResponseAnimDetails>();
				for (int i=0; i<this.rgr.globalResponses.Count; i++)
				{
					globalResponsesAnimDetails.Add(new GlobalResponseAnimDetails(rgr.globalResponses[i].globalResponseType, null, isManualMode));
				}
			}
		}

		#endregion
		
		#region Public methods
		
		/// <summary>
		/// Releases only the first detail whose type matches; Update starts it on its next pass. A
		/// second detail of the same type stays suspended.
		/// </summary>
		public void PlayAnim(GlobalResponseType globalResponseType)
		{
			bool hasBeenFound = false;
			for (int i=0; i<globalResponsesAnimDetails.Count; i++)
			{
				if (globalResponsesAnimDetails[i].globalResponseType == globalResponseType)
				{
					globalResponsesAnimDetails[i].isAnimSuspended = false;
					hasBeenFound = true;
					break;
				}
			}
			if (!hasBeenFound)
			{
				Debug.LogWarning("Could not find Anim Details for GlobalResponseType: " + globalResponseType);
			}
		}
		
		/// <summary>
		/// Releases every detail, so Update starts all those not yet started. Details already
		/// running or done keep their state.
		/// </summary>
		public void Finish()
		{
			for (int i=0; i<globalResponsesAnimDetails.Count; i++)
			{
				globalResponsesAnimDetails[i].isAnimSuspended = false;
			}
		}
		
		#endregion
		
		#region IToString implementation
		
		/// <summary>
		/// The builder is static, so every RGRAnimation shares it and the returned string must be
		/// taken before another instance's ToString runs.
		/// </summary>
		public override string ToString()
		{
			sb.Clear();
			sb.AppendLine("PlayerHUD.RGRAnimation -");
			sb.AppendLine("  isManualMode: " + isManualMode);
			sb.AppendLine("  RGR: " + rgr);
			sb.AppendLine("  globalResponsesAnimDetails list: ");
			
			for (int i=0; i<globalResponsesAnimDetails.Count; i++)
			{
				sb.AppendFormat("    >{0} - {1}\n", i, globalResponsesAnimDetails[i]);
			}
			
			return sb.ToString();
		}
		
		#endregion
	}
	#endregion

	#region GlobalResponseAnimDetails subclass
	/// <summary>
	/// Animation state for one global response of an RGR; the state only moves forward, NotStarted,
	/// then InProgress, then Done.
	/// </summary>
	public class GlobalResponseAnimDetails
	{
		public enum AnimState {NotStarted, InProgress, Done}
		
		public GlobalResponseType globalResponseType;
		public HUDBarsAnimate.AnimDetails hudBarAnimDetails;
		
		// Anims
		public bool isAnimSuspended;
		AnimState currentAnimState;

		/// <summary>
		/// currentAnimState is left at its default, NotStarted.
		/// </summary>
		public GlobalResponseAnimDetails(GlobalResponseType newGlobalResponseType, HUDBarsAnimate.AnimDetails newHudBarsAnimDetails = null, bool newIsAnimSuspended = false)
		{
			this.globalResponseType = newGlobalResponseType;
			this.hudBarAnimDetails = newHudBarsAnimDetails;
			this.isAnimSuspended = newIsAnimSuspended;
		}

		#region CurrentAnimState
		public AnimState CurrentAnimState
		{
			get
			{
				return currentAnimState;
			}
		}
		/// <summary>
		/// Accepts only NotStarted to InProgress and InProgress to Done, and returns true. Any
		/// other request is logged and returns false without changing the state, including a
		/// request to go back to NotStarted. For example, asking for Done while NotStarted fails.
		/// </summary>
		public bool SetAnimState(AnimState newAnimState)
		{
			switch (newAnimState)
			{
			case AnimState.NotStarted:
				// Error.
				break;
				
			case AnimState.InProgress:
				if (currentAnimState == AnimState.NotStarted)
				{
					currentAnimState = AnimState.InProgress;
					return true;
				}
				break;
				
			case AnimState.Done:
				if (currentAnimState == AnimState.InProgress)
				{
					currentAnimState = AnimState.Done;
					return true;
				}
				break;
			}
			
			Debug.LogWarning(string.Format("Can't change anim state from {0}, to {1} for:\n{2}", CurrentAnimState, newAnimState, this));
			return false;
		}
		#endregion
		
		#region IToString implementation

		public override string ToString()
		{
			return string.Format("PlayerHUD.GlobalResponseAnimDetails - GlobalResponseType: {0}, CurrentAnimState: {1}, isAnimSuspended: {2}, hudBarAnimDetails: {3}", 
			                     this.globalResponseType, this.CurrentAnimState, isAnimSuspended, hudBarAnimDetails);
		}
		
		#endregion

	}
	#endregion
	
	#region Static variables
	/// <summary>
	/// Shared by every PlayerHUD.ToString call.
	/// </summary>
	static StringBuilder sb = new StringBuilder();
	#endregion

	#region Public variables
	/// <summary>
	/// Per-resource bar animators; IncreaseValue sends experience, gold, gems and trophy changes to
	/// these, and FinishAllIconsAnimations covers all six.
	/// </summary>
	public HUDBarsAnimate expHUDBarAnimate;
	public HUDBarsAnimate trophiesHUDBarAnimate;
	public HUDBarsAnimate gemsHUDBarAnimate;
	public HUDBarsAnimate goldHUDBarAnimate;
	public HUDBarsAnimate shieldHUDBarAnimate;
	public HUDBarsAnimate crownChestHUDBarAnimate;
	#endregion

	#region Private variables
	bool isInit;
	RectTransform rectTransform;

	/// <summary>
	/// DateTime.MinValue stands for no shield, since every current time compares later than it.
	/// </summary>
	DateTime pvpShieldTillTime;
	/// <summary>
	/// Handle of the running shield coroutine; null means none is running, which keeps a second one
	/// from starting.
	/// </summary>
	IEnumerator refreshingShieldCoroutine;
	
	// RGR
	RequestsAndGlobalResponsesManager rgrManager;
	Queue<RGRAnimation> rgrAnims;
	/// <summary>
	/// Set whenever an RGR is queued; cleared only after the queue and the manager's list are both
	/// empty and the HUD has been reset from user values.
	/// </summary>
	bool isDirtyRGRAnims;
	/// <summary>
	/// The RGR being animated now; null means Update should take the next one from the queue.
	/// </summary>
	RGRAnimation currentRGRAnim;
	int currentRGRAnimsDone;
	DisplayHierarchy currentDisplayHierarchy;

	DateTime lastStarChestOpenDate;
	/// <summary>
	/// Handle of the crown chest countdown coroutine; null means none is running.
	/// </summary>
	IEnumerator updateNextChestTimeCoroutine;
	/// <summary>
	/// Crown chest cooldown in seconds, added to lastStarChestOpenDate to get the time the next
	/// chest is available.
	/// </summary>
	float starChestOpenInterval;

	/// <summary>
	/// Maps an inactive button's key to a function that returns the text or key to use when that
	/// button is clicked while inactive.
	/// </summary>
	Dictionary<string, Func<string>> inactiveClickKeyGenerators;
	#endregion

	#region Con/Des
	/// <summary>
	/// The HUD starts hidden with buttons off. Setting AreButtonsEnabled to false also sets
	/// IsRankingEnabled to false.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();
		rectTransform = GetComponent<RectTransform>();
		Hide();
		
		// Buttons
		AreButtonsEnabled = false;
		BackendServices.instance.onStarChestOpened += OnStarChestOpened;
	}

	void OnStarChestOpened()
	{
		// Crowns are clamped to 0..10 before display, the same range UpdateCrownChest shows as
		// "n/10".
		UpdateCrownChest(Mathf.Clamp(User.LocalUser.StarsForChest, 0, 10));
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		
		
		// Removes the same handlers DeInit removes, so a HUD destroyed without DeInit leaves no
		// subscriptions on the user or GlobalResponse events.
		ClearEvents();
		inactiveClickKeyGenerators = null;

		BackendServices.instance.onStarChestOpened -= OnStarChestOpened;
	}
	#endregion
	
	#region Native MonoBehaviour functions
	// Only used as a fallback init - for debugging.
	void Start () 
	{
		// The key generators are set up even when there is no local user yet, so inactive-button
		// clicks can be resolved either way.
		SetupKeyGenerators();
		
		if (User.LocalUser != null)
			Init();
	}
	
	void Update ()
	{
		// Prerequisites.
		if (!isInit)
			return;

		// Without queued work Update returns at once, so an idle HUD does nothing per frame.
		if (!isDirtyRGRAnims) {
			return;
		}

		// If the current anim is done.
		if (currentRGRAnim == null) 
		{
			// Queue is empty.
			if (rgrAnims.Count == 0) 
			{
				// No more RGR in the queue so we finish!
				if (rgrManager.RGRListCount == 0) 
				{
					// Values may have moved during the animations; resetting from the user's
					// stored values makes the HUD match the final state.
					UpdateHUDWithUserValues();
					isDirtyRGRAnims = false;
				}
				// If the manager still has RGRs, the flag stays set and this check runs again next
				// frame.
				return;
			}
			currentRGRAnim = rgrAnims.Dequeue();
		}
		
		#region Anims
		// Recounted every frame, because details finish asynchronously through the IncreaseValue
		// callbacks.
		currentRGRAnimsDone = 0;
		for (int i=0; i<currentRGRAnim.globalResponsesAnimDetails.Count; i++)
		{
			switch (currentRGRAnim.globalResponsesAnimDetails[i].CurrentAnimState)
			{
			case PlayerHUD.GlobalResponseAnimDetails.AnimState.NotStarted:
				if (!currentRGRAnim.globalResponsesAnimDetails[i].isAnimSuspended)
				{
					// A suspended detail is skipped; it is not counted as done, so the RGR stays
					// current until PlayAnim or Finish releases it.
					StartAnim(currentRGRAnim.globalResponsesAnimDetails[i]);
				}
				break;
				
			case PlayerHUD.GlobalResponseAnimDetails.AnimState.InProgress:
				break;
				
			case PlayerHUD.GlobalResponseAnimDetails.AnimState.Done:
				currentRGRAnimsDone++;
				break;
			}
		}
		
		// Example: three details, two Done and one InProgress, give 2, so the RGR stays current;
		// on the frame the third becomes Done the count reaches 3 and the RGR is completed.
		if (currentRGRAnimsDone >= currentRGRAnim.globalResponsesAnimDetails.Count)
		{
			// DoneIt is called only once all details are Done; clearing currentRGRAnim lets the
			// next frame take the next queued RGR.
			currentRGRAnim.rgr.DoneIt();
			currentRGRAnim = null;
		}
		#endregion

	}
	#endregion
	
	#region Init
	public void Init()
	{
		// Repeated calls are ignored until DeInit clears isInit.
		if (isInit)
			return;

		// Read before UpdateHUDWithUserValues, since UpdateCrownChest in that call compares
		// against this interval.
		starChestOpenInterval = InitDataManager.instance.GameSettings.starChestOpenInterval; 

		rgrManager = RequestsAndGlobalResponsesManager.instance;
        UpdateHUDWithUserValues();
		
		// RGR Animations
		rgrAnims = new Queue<RGRAnimation>();
		// The queue is created before the onNewRGR subscription, so the first incoming RGR has a
		// place to go.
		currentRGRAnim = null;
		isDirtyRGRAnims = false;
        InitShieldTimeInfo();

        // Get rid of RGR that need to be ignored (such as PlayerHUD).
		rgrManager.ClearRGRList();
		
		// Events
		rgrManager.onNewRGR += OnNewRGR;
		// Each subscription here is removed in ClearEvents.
		User.LocalUser.onUsernameChanged += OnUsernameChanged;
		
		// Shield
		GlobalResponse.onUserPvpShieldChange += OnPlayerShieldChanged;
		// If multiplayer is not yet open, ranking is rechecked on each campaign score until it is.
		IsRankingEnabled = User.LocalUser.IsMultiplayerAvailable();

		if(!IsRankingEnabled)
			GlobalResponse.onCampaignScoreReceived += OnCampaignScoreReceived;

		isInit = true;
	}

	/// <summary>
	/// Ranking turns on as soon as a campaign score makes multiplayer available; the subscription
	/// stays until ClearEvents.
	/// </summary>
	void OnCampaignScoreReceived (CampaignScore obj)
	{
		IsRankingEnabled = User.LocalUser.IsMultiplayerAvailable();
	}

	/// <summary>
	/// Undoes Init so it can run again: unsubscribes, drops the queue and current RGR, and stops
	/// both countdown coroutines. HandleRGR must not be called until the next Init, since the queue
	/// is null.
	/// </summary>
	public void DeInit()
	{
		if (!isInit)
			return;
		
		ClearEvents();
		
		rgrManager = null;
		rgrAnims = null;
		currentRGRAnim = null;
		
		if (refreshingShieldCoroutine != null)
		{
			StopCoroutine(refreshingShieldCoroutine);
			refreshingShieldCoroutine = null;
		}

		if (updateNextChestTimeCoroutine != null)
		{
			StopCoroutine(updateNextChestTimeCoroutine);
			updateNextChestTimeCoroutine = null;
		}

		isInit = false;
	}
	#endregion
	
	#region Show/Hide
	public void Show()
	{
		// The rectTransform from Awake is required; Show and Hide only move and scale it and set
		// IsVisible.
		IsVisible = true;
		rectTransform.anchoredPosition = new Vector3(0,0, 0);
		rectTransform.localScale = new Vector3(1,1, 1);
	}

	public void Hide()
	{
		IsVisible = false;
		// Hidden by moving it 500 units up from its anchor rather than deactivating it.
		rectTransform.anchoredPosition = new Vector3(0,500,0);
		rectTransform.localScale = new Vector3(1,1,1);
	}
	#endregion
	
	#region DisplayHierarchy
	/// <summary>
	/// Reparents the HUD into the slot of the chosen GUI. If the target GUI or slot can't be
	/// reached, the error is logged and currentDisplayHierarchy keeps its old value, because that
	/// assignment comes after the switch.
	/// </summary>
	public void ChangeDisplayHierarchy(DisplayHierarchy newDisplayHierarchy)
	{
		try
		{
			switch (newDisplayHierarchy)
			{
			case DisplayHierarchy.Common:
				rectTransform.SetParent(PersistentSingleton<GUICommon>.instance.playerHUDSlotCommon);
				break;
				
			case DisplayHierarchy.Build:
				rectTransform.SetParent(Singleton<GUIBuild>.instance.playerHUDSlot);
				break;
				
			case DisplayHierarchy.Gameplay:
				rectTransform.SetParent(Singleton<GUIGameplay>.instance.playerHUDSlot);
				break;

			case DisplayHierarchy.Chest:
				rectTransform.SetParent(PersistentSingleton<GUICommon>.instance.playerHUDSlotChest);
				break;
			}

			currentDisplayHierarchy = newDisplayHierarchy;
		}
		catch(Exception exception)
		{
			Debug.LogError(string.Format("Oh no! Something bad happend when I was trying to change PlayerHUD display hierarchy. From: {0}, to {1}.\nPlease HELP!", 
			                             currentDisplayHierarchy, newDisplayHierarchy));
			Debug.LogError(exception);
		}
	}
	#endregion
	
	
    #region Animations
    /// <summary>
    /// Ends the icon animation on all six bars.
    /// </summary>
    public void FinishAllIconsAnimations()
    {
        expHUDBarAnimate.FinishIconAnimation();
        trophiesHUDBarAnimate.FinishIconAnimation();
        gemsHUDBarAnimate.FinishIconAnimation();
        goldHUDBarAnimate.FinishIconAnimation();
        shieldHUDBarAnimate.FinishIconAnimation();
        crownChestHUDBarAnimate.FinishIconAnimation();
    }
    #endregion
    
    #region Handle RGR
    /// <summary>
    /// Queues an RGR for animation and marks the queue dirty. The RGRAnimation is returned only in
    /// manual mode, where the caller needs it to release details with PlayAnim or Finish; otherwise
    /// null is returned.
    /// </summary>
    public RGRAnimation HandleRGR(RequestAndGlobalResponse rgr, List<GlobalResponseAnimDetails> globalResponsesAnimDetails = null, bool isManualMode = false)
    {
        RGRAnimation rgrAnimation = new RGRAnimation(rgr, globalResponsesAnimDetails, isManualMode);
        rgrAnims.Enqueue(rgrAnimation);
        isDirtyRGRAnims = true;
        // The RGR is also passed to the manager once the animation has been queued.
        rgrManager.HandleRGR(rgrAnimation.rgr);

        return isManualMode ? rgrAnimation : null;
    }

	/// <summary>
	/// Returns at once when the manager instance is missing.
	/// </summary>
	public void HandleEveryRGROfRequestType(Core.Enums.RequestType requestType)
	{
		if(!RequestsAndGlobalResponsesManager.instance)
		{
			return;
		}

		RequestAndGlobalResponse rgrCollectFriendRequests = RequestsAndGlobalResponsesManager.instance.GetFirstRGROfRequestType(requestType);
		// Stops only when GetFirstRGROfRequestType returns null, so every pass must leave the
		// handled RGR no longer first of its type.
		while(rgrCollectFriendRequests != null)
		{
			HandleRGR(rgrCollectFriendRequests);
			rgrCollectFriendRequests = RequestsAndGlobalResponsesManager.instance.GetFirstRGROfRequestType(requestType);
		}
	}
	#endregion


    #region Event catchers
    void OnUsernameChanged(string username)
    {
        PlayerName = username;
    }

    /// <summary>
    /// RGRs of the listed request types are not queued here; only a direct HandleRGR call queues
    /// them. Every other type is queued with default details and without manual mode.
    /// </summary>
    void OnNewRGR(RequestAndGlobalResponse rgr)
    {
        switch (rgr.Request)
        {
            case RequestType.InviteRewardCollect:
            case RequestType.UseFreeTickets:
            case RequestType.UsePaidTickets:
            case RequestType.DonateCardsClan:
            case RequestType.RedeemTier:
            case RequestType.FeedDragon:
            case RequestType.OpenChest:
            case RequestType.OpenStarChest:
            case RequestType.EndBattle:
		    case RequestType.BuyShopItemChest:
            case RequestType.FakeForceOpenChest:
            case RequestType.FakeTicketChest:
            case RequestType.FakePlayerExpOnly:
		    case RequestType.TrainingDragon:
		    case RequestType.HappinessDragon:
                break;

            default:
                HandleRGR(rgr);
                break;
        }
    }
    #endregion

    #region StartAnim
    /// <summary>
    /// The RGR must contain a global response of this detail's type, since its valueDiff is read
    /// from the first match.
    /// </summary>
    void StartAnim(GlobalResponseAnimDetails grAnimDetails)
    {
        grAnimDetails.SetAnimState(GlobalResponseAnimDetails.AnimState.InProgress);
		float valueDiff = currentRGRAnim.rgr.globalResponses.Find(grv => grv.globalResponseType == grAnimDetails.globalResponseType).valueDiff;
		// Changes whose size is at most 0.01 skip the bar animation and are marked Done at once.
		// For example, a valueDiff of 0.005 is Done in the same frame, while 5 starts a bar
		// animation.
		if(Math.Abs(valueDiff) > 0.01f)
		{
			IncreaseValue(grAnimDetails.globalResponseType, valueDiff, grAnimDetails.hudBarAnimDetails, () =>
			              {
				// The bar calls this when its animation ends; Update counts the detail as Done
				// from the next frame.
				grAnimDetails.SetAnimState(GlobalResponseAnimDetails.AnimState.Done);
			              });
		}
		else
		{
			grAnimDetails.SetAnimState(GlobalResponseAnimDetails.AnimState.Done);
		}

    }
    #endregion

    #region IncreaseValue
    /// <summary>
    /// Only experience, gold, gems and trophies have bars here. Any other type is logged, and its
    /// callback is called at once.
    /// </summary>
    void IncreaseValue(GlobalResponseType globalResponseType, float newDiff, HUDBarsAnimate.AnimDetails animDetails = null, Action onAnimDone = null)
    {
        switch (globalResponseType)
        {
		case GlobalResponseType.UserExp:
				expHUDBarAnimate.StartAnim(newDiff, animDetails, onAnimDone);
                break;

		case GlobalResponseType.UserGold:
				goldHUDBarAnimate.StartAnim(newDiff, animDetails, onAnimDone);
                break;

		case GlobalResponseType.UserGems:
				gemsHUDBarAnimate.StartAnim(newDiff, animDetails, onAnimDone);
                break;

		case GlobalResponseType.OnUserTrophiesChange:
				trophiesHUDBarAnimate.StartAnim(newDiff, animDetails, onAnimDone);
                break;

        default:
            Debug.LogError("ArgumentOutOfRangeException, globalResponseType: " + globalResponseType);
            if (onAnimDone != null)
                onAnimDone();
            break;
        }
    }
    #endregion

    #region UpdateLevel
    /// <summary>
    /// Raises Level by at most one per call, and only while a next level exists. Example: Level 3
    /// with experience at or above PlayerLevels[3].expRequired becomes 4.
    /// </summary>
    void UpdateLevel()
    {
        if (Level < InitDataManager.instance.PlayerLevels.Count
            && experience >= InitDataManager.instance.PlayerLevels[Level].expRequired)
        {
            ++Level;
        }
    }
    #endregion
	

    #region Update HUD
    public void UpdateHUDWithUserValues()
    {
        // An unset user name shows as an empty string.
        PlayerName = User.LocalUser.IsUserNameSet ? User.LocalUser.Name : string.Empty;

        Level = User.LocalUser.Level;
        // Level is set before UpdateExp, because the normalized bar is computed from the current
        // level's thresholds.
        UpdateExp(User.LocalUser.Experience);

        UpdateTrophies(User.LocalUser.Trophies);
        UpdateGems(User.LocalUser.Gems);
        UpdateGold(User.LocalUser.Gold);
        // The last chest open date is loaded before UpdateCrownChest; UpdateCrownChest also
        // reloads it.
        GetCrownChestTime();
        UpdateCrownChest(Mathf.Clamp(User.LocalUser.StarsForChest, 0, 10));
    }

    /// <summary>
    /// Fills the bar between the previous level's and the current level's expRequired. Example:
    /// previous 100, current 300, experience 200 give (200 - 100) / (300 - 100) = 0.5. At level 0
    /// the lower bound is 0; past the last level the upper bound is 1.
    /// </summary>
    public void UpdateExp(float newVal)
    {
        experience = newVal;

        // Let's avoid dividing by zero!
        int prevLevelExp = Level > 0 ? InitDataManager.instance.PlayerLevels[Level - 1].expRequired : 0;
        int currentLevelExp = Level < InitDataManager.instance.PlayerLevels.Count ? InitDataManager.instance.PlayerLevels[Level].expRequired : 1;
        if ((currentLevelExp - prevLevelExp) == 0)
        {
            ExperienceNormalized = 0;
        }
        else
        {
            // Clamp01 keeps the bar within 0..1 when experience lies outside the two thresholds.
            ExperienceNormalized = Mathf.Clamp01((experience - prevLevelExp) / (currentLevelExp - prevLevelExp));
        }

        ExperienceDisplayed = GameMath.ExperienceDisplayed(experience);

        UpdateLevel();
    }

    public void UpdateTrophies(float newVal)
    {
        // data[0] and data[1] are the current and the next arena, and their minimum trophies give
        // the bar's range.
        ArenaInitData[] data = User.LocalUser.GetCurrentAndNextArenas();
        UpdateTrophies(newVal, data[0].minTrophies, data[1].minTrophies);
    }

    /// <summary>
    /// Example: min 400, max 800, trophies 600 give 0.5. A zero-width range gives 0 rather than
    /// dividing by zero.
    /// </summary>
    public void UpdateTrophies(float newVal, int min, int max)
    {
        trophies = newVal;

        if ((max - min) == 0)
        {
            TrophiesNormalized = 0;
        }
        else
        {
            TrophiesNormalized = Mathf.Clamp01((trophies - min) / (max - min));
        }

        TrophiesDisplayed = GameMath.TrophiesDisplayed(trophies);
    }

    public void UpdateGems(float newVal)
    {
        gems = newVal;
        GemsDisplayed = GameMath.GemsDisplayed(gems);
    }

    public void UpdateGold(float newVal)
    {
        gold = newVal;
        GoldDisplayed = GameMath.GoldDisplayed(gold);
    }
    #endregion

    #region Events from view
    /// <summary>
    /// Opens the shop's resources tab: switches the tab if the shop is visible, otherwise goes to
    /// the shop menu aimed at that tab. Does nothing outside the build GUI.
    /// </summary>
    public void OnAddDiamondsClick()
    {
        if (Singleton<GUIBuild>.instance)
        {
            if (Singleton<GUIBuild>.instance.Shop.IsVisible)
            {
                Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(ShopCategoryType.Resources);
            }
            else
            {
                Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, // show shop menu
                    new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory) // with resources tab visible
                    {targetCategory = ShopCategoryType.Resources}, true);
            }
        }
    }

    /// <summary>
    /// Same flow as OnAddDiamondsClick, also targeting the resources tab.
    /// </summary>
    public void OnAddGoldClick()
    {
        if (Singleton<GUIBuild>.instance)
        {
            if (Singleton<GUIBuild>.instance.Shop.IsVisible)
            {
                Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(ShopCategoryType.Resources);
            }
            else
            {
                Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, // show shop menu
                    new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory) // with resources tab visible
                    {targetCategory = ShopCategoryType.Resources}, true);
            }
        }
    }

    /// <summary>
    /// Same flow, targeting the "Other" shop tab.
    /// </summary>
    public void OnAddShieldClick()
    {
        if (Singleton<GUIBuild>.instance)
        {
            if (Singleton<GUIBuild>.instance.Shop.IsVisible)
            {
                Singleton<GUIBuild>.instance.Shop.ShowCategoryTab(ShopCategoryType.Other);
            }
            else
            {
                Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ShopMenu, // show shop menu
                    new GUIBuildShopMenu.ShopWindowModeParameters(GUIBuildShopMenu.WindowMode.TargetCategory) // with other tab visible
                    {targetCategory = ShopCategoryType.Other}, true);
            }
        }
    }

    /// <summary>
    /// Three outcomes: during the chest cooldown, a floating text shows the time left; while
    /// multiplayer is locked, the unlock message is shown; otherwise the exit type is set to PvP,
    /// the player chooser opens, and the chests view is closed.
    /// </summary>
    public void OnAddCrownsClick()
    {
        if (Singleton<GUIBuild>.instance)
        {
            if (lastStarChestOpenDate.AddSeconds(starChestOpenInterval) > TimeManager.CurrentUTCTime)
            {
                FloatingText.instance.Show (string.Format (LocalizationService.Instance.Get ("BATTLE_NEXT_CHEST_TIME"), GetNextChestTimeString()));
            }
            else if (!User.LocalUser.IsMultiplayerAvailable())
            {
                FloatingText.instance.Show(string.Format(LocalizationService.Instance.Get("OTHER_MULTIPLAYER_LOCKED"), InitDataManager.instance.GameSettings.campaignIdFinishedForPVP + 1));
            }
            else
            {
                GUIBuild.ExitScene.exitType = GUIBuild.ExitScene.ExitType.PvP;
                Singleton<GUIBuild>.instance.ChoosePlayer.PreShow (delegate {
                    Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ChoosePlayer, null, false);
                });
                Singleton<GUIBuild>.instance.MainMenu.OnCloseChestsButtonClick();
            }
        }
    }

    /// <summary>
    /// Leaves any open submenu before showing the base window.
    /// </summary>
    public void OnPlayerInfoClick()
    {
        if (Singleton<GUIBuild>.instance)
        {
            if (!Singleton<GUIBuild>.instance.MainMenuController.IsInMainMenu)
            {
                Singleton<GUIBuild>.instance.MainMenuController.HideAll(true);
            }
            Singleton<GUIBuild>.instance.ShowBaseWindow();
        }
    }

    public void OnRankingInfoClick()
    {
        if (Singleton<GUIBuild>.instance)
        {
            Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(
				GUIBuildViewModelType.RankingMenu,
                new GUIBuildRankingMenu.RankingWindowModeParameters(RankingMenuTabType.Players), false);
        }
    }
    #endregion

    #region ToString implementation

    /// <summary>
    /// An empty queue also prints "null", the same as a missing queue.
    /// </summary>
    public override string ToString()
    {
        sb.Clear();

        sb.AppendLine("PlayerHUD -");
        sb.AppendLine("  currentRGRAnim: " + (currentRGRAnim != null ? currentRGRAnim.ToString() : "null"));
        if (rgrAnims != null && rgrAnims.Count != 0)
        {
            sb.AppendLine("  rgrAnims queue: (count: " + rgrAnims.Count + ")");
            RGRAnimation[] tempArr = rgrAnims.ToArray();
            for (int i = 0; i < tempArr.Length; i++)
            {
                sb.AppendLine("    >" + tempArr[i]);
            }
        }
        else
        {
            sb.AppendLine("  rgrAnims queue: null");
        }

        return sb.ToString();
    }
    #endregion

    #region Shield
    /// <summary>
    /// Reads the shield end time and starts the refresh coroutine unless one is running. A user
    /// with no protection time gets MinValue.
    /// </summary>
    void InitShieldTimeInfo()
    {
        this.pvpShieldTillTime = User.LocalUser.GetProtectedTillTime() ?? DateTime.MinValue;
        if (this.refreshingShieldCoroutine == null)
        {
            refreshingShieldCoroutine = RefreshingShieldTime();
            StartCoroutine(refreshingShieldCoroutine);
        }

    }

    void OnPlayerShieldChanged(DateTime? time)
    {
        // The new time is shown at once, then kept current by the coroutine, which is started only
        // if the previous one has already ended.
        this.pvpShieldTillTime = time ?? DateTime.MinValue;
        UpdateShieldTime();
        if (this.refreshingShieldCoroutine == null)
        {
            refreshingShieldCoroutine = RefreshingShieldTime();
            StartCoroutine(refreshingShieldCoroutine);
        }
    }

    /// <summary>
    /// Above 0 seconds left the bar is full. Under 60 seconds shows "&lt; 1min", under an hour the
    /// default pretty format, otherwise a two-interval format. Example: 5400 seconds takes the
    /// two-interval branch.
    /// </summary>
    void UpdateShieldTime()
    {
        if (this.pvpShieldTillTime > TimeManager.CurrentUTCTime)
        {
            double timeDouble = (float)(this.pvpShieldTillTime - TimeManager.CurrentUTCTime).TotalSeconds;

            this.ShieldNormalized = 1.0f;
            int totalSeconds = (int)timeDouble;

            if (totalSeconds < 60)//60 seconds
            {
                this.Shield = "< 1min";
            }
            else if (totalSeconds < 60 * 60) //one hour = 60 * 60 seconds
            {                
                this.Shield = TimeFormatter.GetPrettyTimeFormat(totalSeconds);
            }
            else
            {
                this.Shield = TimeFormatter.GetPrettyTimeFormat(totalSeconds, intervalCount: 2);
            }
        }
        else //user shield is not enabled
        {
            this.ShieldNormalized = 0.0f;
            this.Shield = LocalizationService.Instance.Get("OTHER_NO_SHIELD");
        }
    }

    /// <summary>
    /// Refreshes the shield text once a minute while the shield lasts, then clears its handle so a
    /// later shield change can start a new one, and shows the no-shield state once more.
    /// </summary>
    IEnumerator RefreshingShieldTime()
    {
        float lastUpdateTime = 0.0f;

        while (this.pvpShieldTillTime > TimeManager.CurrentUTCTime)
        {
            UpdateShieldTime();

            lastUpdateTime = Time.deltaTime;

            yield return new WaitForSeconds(60.0f);
        }

        refreshingShieldCoroutine = null;
        UpdateShieldTime();
    }
    #endregion

    #region Crown chest
    IEnumerator RefreshingCrownChestTime()
    {
        while (this.pvpShieldTillTime > TimeManager.CurrentUTCTime)
        {
            UpdateShieldTime();

            yield return new WaitForSeconds(60.0f);
        }
        GetCrownChestTime();
    }

    /// <summary>
    /// Loads the user's last star chest open time as a UTC DateTime; the crown chest methods
    /// compare it with TimeManager.CurrentUTCTime.
    /// </summary>
    private void GetCrownChestTime()
    {
        this.lastStarChestOpenDate = User.LocalUser.LastStarChestOpenDate.ParseToUTCTime().Value;
    }

    /// <summary>
    /// Once a second, shows the time left until the next chest. When the cooldown ends it clears
    /// its handle and redraws the crown count through UpdateCrownChest.
    /// </summary>
    IEnumerator UpdateNextChestTime()
    {
        WaitForSeconds wait = new WaitForSeconds(1);

        while (lastStarChestOpenDate.AddSeconds(starChestOpenInterval) > TimeManager.CurrentUTCTime)
        {
            CrownChestText = GetNextChestTimeString();
            yield return wait;
        }

        updateNextChestTimeCoroutine = null;
        UpdateCrownChest(Mathf.Clamp(User.LocalUser.StarsForChest, 0, 10));
    }

    /// <summary>
    /// Uses the same thresholds as the shield text, under 60 seconds then under an hour, and
    /// returns an empty string once the cooldown is over.
    /// </summary>
    private string GetNextChestTimeString()
    {
        if (lastStarChestOpenDate.AddSeconds(starChestOpenInterval) > TimeManager.CurrentUTCTime)
        {
            int diffTime = (int)(lastStarChestOpenDate.AddSeconds(starChestOpenInterval) - TimeManager.CurrentUTCTime).TotalSeconds;
            if (diffTime < 60)
            {
                return "< 1min";
            }
            else if (diffTime < 60 * 60) //60 * 60
            {
                return TimeFormatter.GetPrettyTimeFormat(diffTime);
            }
            else
            {
                return TimeFormatter.GetPrettyTimeFormat(diffTime, intervalCount: 2);
            }
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// During the cooldown the progress is 0 and the countdown coroutine supplies the text.
    /// Otherwise the count is shown out of 10: crowns 7 give "7/10" and progress 0.7. Callers clamp
    /// crowns to 0..10.
    /// </summary>
    public void UpdateCrownChest(int crowns)
    {
        //update last star chest open date
        GetCrownChestTime();

        if (lastStarChestOpenDate.AddSeconds(starChestOpenInterval) >= TimeManager.CurrentUTCTime)
        {
            CrownChestProgress = 0;
            if (updateNextChestTimeCoroutine == null)
            {
                StartCoroutine(updateNextChestTimeCoroutine = UpdateNextChestTime());
            }
        }
        else
        {
            crownChest = crowns;
            CrownChestText = string.Format("{0}/{1}", crownChest, 10);
            CrownChestProgress = crownChest / 10f;
        }
    }

    #endregion

    #region Events
    /// <summary>
    /// Works whether or not Init ran, since it checks rgrManager and the user first; both OnDestroy
    /// and DeInit rely on this.
    /// </summary>
    void ClearEvents()
    {
        if (rgrManager)
            rgrManager.onNewRGR -= OnNewRGR;

        if(User.LocalUser != null)
            User.LocalUser.onUsernameChanged -= OnUsernameChanged;

        // Shield
        GlobalResponse.onUserPvpShieldChange -= OnPlayerShieldChanged;
		GlobalResponse.onCampaignScoreReceived -= OnCampaignScoreReceived;
    }
    #endregion
    
    #region Inactive Button logic

    public Dictionary<string, Func<string>> InactiveClickKeyGenerators
    {
        get { return inactiveClickKeyGenerators; }
    }

    /// <summary>
    /// Resolution is left to GUIViewModel.ResolveInactiveButtonClick, with the given generators.
    /// </summary>
    public string GetInactiveClickKey(string buttonKey, Dictionary<string, Func<string>> generatorsDictionary)
    {
        return GUIViewModel.ResolveInactiveButtonClick(buttonKey, generatorsDictionary);
    }

    /// <summary>
    /// Replaces any earlier dictionary, so calling it twice leaves only the entries added here.
    /// </summary>
    public void SetupKeyGenerators()
    {
        inactiveClickKeyGenerators = new Dictionary<string, Func<string>>();

        // Ranking
        inactiveClickKeyGenerators.Add("FT_PlayerHUD_RankingButton", HandleRankingInactiveClick);
    }

    // Ranking
    private string HandleRankingInactiveClick()
    {        
        if (!User.LocalUser.IsMultiplayerAvailable())
        {
            return string.Format(LocalizationService.Instance.Get("BATTLE_MULTIPLAYER_UNLOCK_CONDITION"), InitDataManager.instance.GameSettings.campaignIdFinishedForPVP + 1);
        }
        else
        {
            return "FT_PlayerHUD_BigContainerButton";
        }
    }

    #endregion

    #region Properties        
    public bool IsVisible { get; private set; }

    /// <summary>
    /// Notifies on every set, even when the name is unchanged.
    /// </summary>
    public string PlayerName
    {
        get { return playerName; }
        set
        {
            this.playerName = value;
            NotifyProperty("PlayerName", this.PlayerName);
        }
    }

    /// <summary>
    /// Notifies only on change, as do the displayed-value, crown chest progress and crown chest
    /// text setters below.
    /// </summary>
    public int Level
    {
        get { return level; }
        set
        {
            if (value != Level)
            {
                level = value;
                NotifyProperty("Level", this.Level);
            }
        }
    }

    public int ExperienceDisplayed
    {
        get { return experienceDisplayed; }
        set
        {
            if (value != ExperienceDisplayed)
            {
                experienceDisplayed = value;
                NotifyProperty("ExperienceDisplayed", this.ExperienceDisplayed);
            }
        }
    }
    /// <summary>
    /// The normalized, shield and enable setters notify on every set, so a view can refresh even
    /// when the value repeats.
    /// </summary>
    public float ExperienceNormalized
    {
        set
        {
            experienceNormalized = value;
            NotifyProperty("ExperienceNormalized", this.ExperienceNormalized);
        }
        get
        {
            return experienceNormalized;
        }
    }

    public int TrophiesDisplayed
    {
        get { return trophiesDisplayed; }
        set
        {
            int newDisplayedTrophies = value;
            if (newDisplayedTrophies != TrophiesDisplayed)
            {
                trophiesDisplayed = newDisplayedTrophies;
                NotifyProperty("TrophiesDisplayed", this.TrophiesDisplayed);
            }
        }
    }
    public float TrophiesNormalized
    {
        set
        {
            trophiesNormalized = value;
            NotifyProperty("TrophiesNormalized", this.TrophiesNormalized);
        }
        get
        {
            return trophiesNormalized;
        }
    }

    public int GemsDisplayed
    {
        get { return gemsDisplayed; }
        set
        {
            if (value != GemsDisplayed)
            {
                gemsDisplayed = value;
                NotifyProperty("GemsDisplayed", this.GemsDisplayed);
            }
        }
    }

    public int GoldDisplayed
    {
        get { return goldDisplayed; }
        set
        {
            if (value != GoldDisplayed)
            {
                goldDisplayed = value;
                NotifyProperty("GoldDisplayed", this.GoldDisplayed);
            }
        }
    }

    public string Shield
    {
        get { return shield; }
        set
        {
            this.shield = value;
            NotifyProperty("Shield", this.Shield);
        }
    }
    public float ShieldNormalized
    {
        get { return shieldNormalized; }
        set
        {
            shieldNormalized = value;
            NotifyProperty("ShieldNormalized", this.ShieldNormalized);
        }
    }
    
    public float CrownChestProgress
    {
        get { return crownChestProgress; }
        set
        {
            if (value != crownChestProgress)
            {
                crownChestProgress = value;
                NotifyProperty("CrownChestProgress", this.CrownChestProgress);
            }
        }
    }

    public string CrownChestText
    {
        get { return crownChestText; }
        set
        {
            if (value != crownChestText)
            {
                crownChestText = value;
                NotifyProperty("CrownChestText", this.CrownChestText);
            }
        }
    }

    /// <summary>
    /// Also recomputes IsRankingEnabled: ranking is on only while buttons are enabled, a local user
    /// exists and multiplayer is available for that user.
    /// </summary>
    public bool AreButtonsEnabled
    {
        get { return areButtonsEnabled; }
        set
        {
            areButtonsEnabled = value;
            NotifyProperty("AreButtonsEnabled", AreButtonsEnabled);
            IsRankingEnabled = value && User.LocalUser != null && User.LocalUser.IsMultiplayerAvailable();
        }
    }

    public bool IsRankingEnabled
    {
        get { return isRankingEnabled; }
        set
        {
            isRankingEnabled = value;
            NotifyProperty("IsRankingEnabled", IsRankingEnabled);
        }
    }

    /// <summary>
    /// Raw values set by the Update methods; the Displayed properties hold the GameMath-formatted
    /// integers derived from them.
    /// </summary>
    float experience;
    float trophies;
    float gems;
    float gold;
    float crownChest;
    string playerName;
    int level;
    int experienceDisplayed;
    float experienceNormalized;
    int trophiesDisplayed;
    float trophiesNormalized;
    int gemsDisplayed;
    int goldDisplayed;
    string shield;
    float shieldNormalized;
    float crownChestProgress;
    string crownChestText;
    bool areButtonsEnabled;
    bool isRankingEnabled;

    #endregion

    /// <summary>
    /// Read-only access to the raw values, which can differ from the rounded displayed ones.
    /// </summary>
    public float Experience { get { return experience; } }
    public float Trophies { get { return trophies; } }

    public float Gems { get { return gems; } }
    public float  Gold { get { return gold; } }
    public float  CrownChest { get { return crownChest; } }
}
