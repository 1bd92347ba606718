/*
 * Manages the player's social state: Facebook login through the Facebook SDK, linking that login
 * to the backend, and three lists. These are friends who play (from the backend, enriched with
 * Facebook profile data), invitable Facebook friends, and invite records split into pending and
 * reward-achieved. Login runs FBLogIn → FBAuthorizationCallback → BackendServices.FacebookConnect
 * → GSFacebookConnectSuccessCallback, which calls FBReloadFriendsData. Facebook friend ids then go
 * to GSGetNewFriendsByFacebookID, and the backend's friend reply fills playingFriendsData and
 * raises the load events. Sent app requests stay in facebookInvitesIds and PlayerPrefs until the
 * backend accepts them, with RetryInviteDelayed resending them.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;

using Facebook.Unity;
using GameSparks.Core;

using Core.Enums;


//Delegates and Structs

public delegate void FacebookCallbackEvent(bool success, string data);

//end Delegates and Structs

public class FriendsManager : PersistentSingleton<FriendsManager>
{
	/// <summary>
	/// Appended to a friend's Facebook id in GSAddFacebookData to form the Graph path for that
	/// friend's profile fields.
	/// </summary>
	private const string PROFILE_DATA_QUERY = "?fields=first_name,middle_name,last_name,picture,gender,location";
	private const string INVITABLE_FRIENDS_LIST_QUERY = "/invitable_friends?fields=id,first_name,middle_name,last_name,picture";
	private const string PROFILE_PICTURE_QUERY_100 = "/picture?width=100&height=100";
	private const string FRIENDS_LIST_QUERY = "/friends?fields=id";
	/// <summary>
	/// Invites whose reward text contains this are left out of achievedRewardsList.
	/// </summary>
	private const string LEVEL_REWARD_STRING = "levelReward";
	/// <summary>
	/// Seconds RetryInviteDelayed waits before each resend of the pending invite ids.
	/// </summary>
	private const float INVITE_RETRY_DELAY = 60f;
	/// <summary>
	/// Seconds AutoReloadFriendsList waits before asking the backend for the friends list again.
	/// </summary>
	private const float FRIENDS_LIST_REFRESH_DELAY = 0.5f;

	/// <summary>
	/// PlayerPrefs key holding unsent invite ids joined by PREFS_SEPARATOR, e.g. {"111","222"} is
	/// stored as "111:222".
	/// </summary>
	private const string FAILED_INVITES_KEY = "FailedInvites";
	private const string PREFS_SEPARATOR = ":";
	
	//events and delegates
	public event Action onFriendListRefresh;
	public event Action onFriendListLoaded;
	public event FacebookCallbackEvent onAuthenticationComplete;
	/// <summary>
	/// Raised once per profile: with (profile, false, hasClaimed) for friends who play and
	/// (profile, true, false) for invitable Facebook friends.
	/// </summary>
	public event FriendDataLoaded onFriendDataLoaded;
	public event FacebookCallbackEvent onDebugCallback;
	//end events and delegates

	[SerializeField]
	private bool loadUserDataOnLogin;

	/// <summary>
	/// When set, invitable friends whose Facebook id matches the recommendedFB of an achieved
	/// reward are skipped.
	/// </summary>
	[Header("Debug Options")]
	[Space(5)]
	[SerializeField]
	private bool filterInvitables;

	//Properties
	public bool FBLoggedIn { get { return fbLoggedIn; } }

	/// <summary>
	/// These return the live lists; GSGetFriendsList, FBLogOut and FBReloadFriendsData replace them
	/// with new lists, so a reference taken earlier does not see later loads.
	/// </summary>
	public List<User> GameSparksFriends { get { return gameSparksFriendsData; } }
	public UserProfileData UserData { get { return localUserData; } }
	public List<UserProfileData> PlayingFriends { get { return playingFriendsData; } }
	public List<UserProfileData> InvitableFriends { get { return invitableFriendsData; } }
	
	/// <summary>
	/// Set once GSGetInvites gets a reply, even an empty one.
	/// </summary>
	public bool HasReceivedFriendsInvites { get { return hasReceivedFriendsInvites; } }
	/// <summary>
	/// Set after the first backend friends reply; GSGetFriendsList does not clear it.
	/// </summary>
	public bool IsFriendsListDownloaded { get { return isFriendsListDownloaded; } }

	/// <summary>
	/// Both counts read 0 instead of failing if a list is null.
	/// </summary>
	public int AchievedRewardsCount { get { return achievedRewardsList != null ? achievedRewardsList.Count : 0; } }
	public int PendingInvitesCount { get { return pendingInvitesList != null ? pendingInvitesList.Count : 0; } }
	//end Properties

	[SerializeField]
	private List<string> accountPerms = new List<string>();

	//Private Members
	private UserProfileData localUserData;

	private List<UserProfileData> playingFriendsData;
	private List<UserProfileData> invitableFriendsData;
	private List<User> gameSparksFriendsData;
	
	/// <summary>
	/// Invites still in the Invitation_Sent state, replaced on each GSGetInvites reply.
	/// </summary>
	private List<InviteData> pendingInvitesList;
	/// <summary>
	/// Invites whose reward is achieved but not collected, excluding level rewards; a successful
	/// claim removes its entry.
	/// </summary>
	private List<InviteData> achievedRewardsList;
	
	/// <summary>
	/// Only one claim is tracked at a time; the throbber waits until a claim callback clears
	/// claimingReward.
	/// </summary>
	private bool claimingReward;
	private string claimingRewardID;
	/// <summary>
	/// Facebook ids from app requests the backend has not yet accepted, mirrored in PlayerPrefs;
	/// null after a successful send.
	/// </summary>
	private HashSet<string> facebookInvitesIds;
	/// <summary>
	/// Backend invite failures since the last StopReinviting; it decides between an immediate
	/// resend and the timed loop.
	/// </summary>
	private int retryAttemts;

	private bool hasReceivedFriendsInvites;
	private bool isFriendsListDownloaded;

	private Coroutine inviteRetryCoroutine;
	private Coroutine refreshFriendsCoroutine;

	/// <summary>
	/// Set on a successful connect so the next backend friends reply schedules one delayed reload;
	/// AutoReloadFriendsList clears it.
	/// </summary>
	private bool autoReloadFriendsList;
	
	private Action onClaimSuccesCallback;

	/// <summary>
	/// Caller's login callback; it is called once with the outcome and then dropped, and
	/// loginInProgress releases the throbber.
	/// </summary>
	private Action<bool> onLoginCallback;
	private bool loginInProgress;
	private bool fbLoggedIn;
	//end Private Members

	protected override void Awake()
	{
		// The singleton base runs first, before lists are created or the SDK is touched.
		base.Awake();

		// Lists are created here so backend and Facebook callbacks can append without null checks.
		playingFriendsData = new List<UserProfileData>();
		invitableFriendsData = new List<UserProfileData>();
		gameSparksFriendsData = new List<User>();

		pendingInvitesList = new List<InviteData>();
		achievedRewardsList = new List<InviteData>();
		claimingRewardID = string.Empty;

		// FB.Init runs only if the SDK is not already initialized; otherwise the app activation is
		// reported directly.
		if (!FB.IsInitialized)
		{
			FB.Init(OnInitComplete, OnHideUnity, null);
		}
		else 
		{
			FB.ActivateApp();
		}
	}

	private void Start()
	{
		// Friends pushed by the backend message handler are appended to the current lists by
		// GSOnFriendAdded.
		GlobalMessage.onFriendAdded += GSOnFriendAdded;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The event is reached through the type name, so the handler must be removed or the event
		// keeps a reference to this destroyed object.
		GlobalMessage.onFriendAdded -= GSOnFriendAdded;
	}

	//GameSparks Section
	//Public API

	public void GSGetFriendsList()
	{
		// A pending delayed reload is stopped so it cannot start a second request while this one
		// is in flight.
		if (refreshFriendsCoroutine != null)
		{
			StopCoroutine(refreshFriendsCoroutine);
			refreshFriendsCoroutine = null;
		}

		// Fresh lists are filled by GSGetFriendsSuccesCallback when the reply arrives.
		gameSparksFriendsData = new List<User>();
		playingFriendsData = new List<UserProfileData>();

		BackendServices.instance.GetFriendsRequest(GSGetFriendsSuccesCallback, GSGetFriendsFailCallback);
	}

	public void GSGetInvites()
	{
		BackendServices.instance.GetInvites(GSGetInvitesSuccessCallback);
	}

	public void GSClaimInviteReward(string inviteId, Action onSuccesCallback)
	{
		// A second call before the first reply overwrites the stored id and callback.
		this.onClaimSuccesCallback = onSuccesCallback;
		this.claimingReward = true;
		this.claimingRewardID = inviteId;
		// The throbber stays until GSCollectRewardSuccessCallback or GSCollectRewardFailCallback
		// clears claimingReward.
		LoadingThrobber.instance.WaitFor(() => !claimingReward);

		BackendServices.instance.InviteRewardCollect(inviteId, string.Empty, GSCollectRewardSuccessCallback, GSCollectRewardFailCallback);
	}

	public void GSCheckFailedInvites()
	{
		// Reading the cache also deletes it from PlayerPrefs, so the ids live only in memory until
		// a new request is cached.
		HashSet<string> failedInvites = GetFailedInvitesCache();

		// Nothing is scheduled when no cache exists, even if ids are held in memory.
		if (failedInvites != null)
		{
			if (facebookInvitesIds != null)
			{
				foreach (string faceId in facebookInvitesIds)
				{
					failedInvites.Add(faceId);
				}
			}

			this.facebookInvitesIds = failedInvites;
			if (this.facebookInvitesIds != null && facebookInvitesIds.Count > 0)
			{
				// The loop waits INVITE_RETRY_DELAY before its first send.
				inviteRetryCoroutine = StartCoroutine(RetryInviteDelayed());
			}
		}
	}
	//end Public API

	//Private Methods
	private void GSAddFriendsByFacebookID(string[] facebookIds)
	{
		BackendServices.instance.AddFacebookFriends(facebookIds, GSGetFriendsSuccesCallback, GSGetFriendsFailCallback);
	}

	/// <summary>
	/// Only ids without a matching FacebookId among the backend friends are sent, e.g.
	/// ["1","2","3"] with "2" known sends ["1","3"].
	/// </summary>
	private void GSGetNewFriendsByFacebookID(IEnumerable<string> facebookIds)
	{
		List<string> newIds = new List<string>();
		string[] IdArray = new string[0];

		foreach (string id in facebookIds)
		{
			User user = gameSparksFriendsData.FirstOrDefault(f => f.FacebookId == id);

			if (user == null)
			{
				newIds.Add(id);
			}
		}

		// When every id is known, the empty array is still sent to the backend.
		if (newIds.Count > 0)
		{
			IdArray = newIds.ToArray();
		}
		// Facebook details are fetched for the friends already in the list before the backend adds
		// new ones.
		GSAddFacebookDataToPlayingFriends();
		// The backend reply goes to GSGetFriendsSuccesCallback, which appends the returned users
		// rather than replacing the lists.
		GSAddFriendsByFacebookID(IdArray);
	}

	private void GSAddFacebookDataToPlayingFriends()
	{
		// Nothing is fetched while no backend friends are loaded.
		if (gameSparksFriendsData == null || gameSparksFriendsData.Count <= 0)
		{
			return;
		}

		foreach (UserProfileData profile in playingFriendsData)
		{
			GSAddFacebookData(profile);
		}
	}

	private void GSAddFacebookData(UserProfileData userData)
	{
		// Profiles without a linked Facebook id keep their backend-only data.
		if (string.IsNullOrEmpty(userData.FacebookId))
		{
			return;
		}
		// The Graph reply arrives later, so the profile object already in playingFriendsData is
		// updated in place and listeners are told through TriggerDataRefresh.
		FB.API(userData.FacebookId + PROFILE_DATA_QUERY, HttpMethod.GET, result =>
		{
			string message;
			bool success = FBValidateResult(result, out message);
			if (!success)
			{
				Debug.LogError(string.Format("[Facebook] - Add Facebook data: {0}", message));
				return;
			}
			IDictionary<string, object> dataDict = result.ResultDictionary;

			string facebookId = string.Empty;
			string firstName = string.Empty;
			string middleName = string.Empty;
			string lastName = string.Empty;
			string gender = string.Empty;
			FBReadPersonalData(dataDict, ref facebookId, ref firstName, ref middleName, ref lastName, ref gender);

			userData.ValidateFacebook();
			userData.SetFacebookData(firstName, middleName, lastName, gender);

			string location = string.Empty;
			if (FBReadLocationData(dataDict, ref location))
			{
				userData.SetLocation(location);
			}

			string photoURL = string.Empty;
			if (FBReadPictureURL(dataDict, ref photoURL))
			{
				// The picture arrives in its own coroutine, which triggers a second refresh when
				// done.
				StartCoroutine(LoadPictureFromWeb(userData, photoURL));
			}

			userData.TriggerDataRefresh();
		});
	}

	/// <summary>
	/// Handles one friend pushed by the backend; it repeats the per-friend work of
	/// GSGetFriendsSuccesCallback but raises no list-loaded event and schedules no reload.
	/// </summary>
	private void GSOnFriendAdded(Pair<InviteData, User> data)
	{
		Debug.Log("[GameSparks] - Get Friends Succes.");

		// Only the User half of the pair is used here.
		User user = data.val2;

		if (gameSparksFriendsData != null)
		{
			gameSparksFriendsData.Add(user);
		}

		UserProfileData profileData = new UserProfileData(user.UserId, user.Name, user.Level.ToString(), user.Trophies.ToString(), SocialMediaPlatoform.GameSparks);
		profileData.SetFacebookId(user.FacebookId);
		if (FB.IsLoggedIn)
		{	
			GSAddFacebookData(profileData);
		}
		playingFriendsData.Add(profileData);

		bool hasClaimed = false;
		if (this.achievedRewardsList != null && achievedRewardsList.Count > 0)
		{
			// hasClaimed is true when an achieved, uncollected reward names this friend's backend
			// ID as recommended.
			InviteData invite = achievedRewardsList.FirstOrDefault(inv => inv.recommended == profileData.ID);
			if (invite != null)
			{
				hasClaimed = true;
			}
		}

		// The event is raised through the singleton instance rather than this.
		if (FriendsManager.instance != null && FriendsManager.instance.onFriendDataLoaded != null)
		{
			FriendsManager.instance.onFriendDataLoaded(profileData, false, hasClaimed);
		}
	}

	/// <summary>
	/// Serves both GetFriendsRequest and AddFacebookFriends replies, which is why it appends
	/// instead of clearing.
	/// </summary>
	private void GSGetFriendsSuccesCallback(User[] friends)
	{
		Debug.Log("[GameSparks] - Get Friends Succes.");

		if (gameSparksFriendsData != null)
		{
			gameSparksFriendsData.AddRange(friends);
		}
		foreach (User user in friends)
		{
			UserProfileData profileData = new UserProfileData(user.UserId, user.Name, user.Level.ToString(), user.Trophies.ToString(), SocialMediaPlatoform.GameSparks);
			profileData.SetFacebookId(user.FacebookId);
			if (FB.IsLoggedIn)
			{	
				GSAddFacebookData(profileData);
			}
			playingFriendsData.Add(profileData);

			bool hasClaimed = false;
			if (this.achievedRewardsList != null && achievedRewardsList.Count > 0)
			{
				InviteData invite = achievedRewardsList.FirstOrDefault(inv => inv.recommended == profileData.ID);
				if (invite != null)
				{
					hasClaimed = true;
				}
			}

			if (FriendsManager.instance != null && FriendsManager.instance.onFriendDataLoaded != null)
			{
				FriendsManager.instance.onFriendDataLoaded(profileData, false, hasClaimed);
			}
		}

		if (this.onFriendListLoaded != null)
		{
			onFriendListLoaded();
		}

		// Scheduled only after a connect, since AutoReloadFriendsList clears the flag before
		// reloading.
		if (autoReloadFriendsList)
		{
			refreshFriendsCoroutine = StartCoroutine(AutoReloadFriendsList());
		}
		// Set after the events, so handlers of the first onFriendListLoaded still see
		// IsFriendsListDownloaded as false.
		isFriendsListDownloaded = true;
	}

	private void GSGetFriendsFailCallback()
	{
		// The lists stay as GSGetFriendsList emptied them.
		Debug.LogError("[GameSparks] - Get Friends Fail.");
	}

	private void GSFacebookConnectSuccessCallback()
	{
		string data = "[GameSparks] - Facebook Connect Success.";
		if (loadUserDataOnLogin)
		{
			// Same fields as PROFILE_DATA_QUERY, requested for the logged-in user; the reply
			// builds localUserData.
			FB.API("me?fields=first_name,middle_name,last_name,picture,gender,location", HttpMethod.GET, FBGetUserProfileDataCallback);
		}

		// Set before the reload so the chain FBGetFriendsListCallback → AddFacebookFriends →
		// GSGetFriendsSuccesCallback schedules a reload 0.5 seconds after the reply.
		autoReloadFriendsList = true;
		FBReloadFriendsData();
		if (onAuthenticationComplete != null)
		{
			onAuthenticationComplete(true, data);
		}

		// loginInProgress changes only when FBLogIn got a callback; without one it keeps its earlier
		// value.
		this.fbLoggedIn = true;
		if (this.onLoginCallback != null)
		{
			this.onLoginCallback(this.fbLoggedIn);
			this.onLoginCallback = null;
			this.loginInProgress = false;
		}

		AnalyticsManager.RegisterAnalyticsEventInstance("FacebookLogin");
		// The connect has stored the user's Facebook id by now.
		AnalyticsManager.SendCurrentAction(User.LocalUser.FacebookId);
	}

	/// <summary>
	/// Also called when the Facebook login itself fails, so both cases report the same message.
	/// </summary>
	private void GSFacebookConnectFailCallback()
	{
		string data = "This account is being used by another player.";

		// Logging out keeps the SDK session in line with an account the backend refused to link.
		if (FB.IsLoggedIn)
		{
			FBLogOut();
		}

		if (onAuthenticationComplete != null)
		{
			onAuthenticationComplete(false, data);
		}

		// fbLoggedIn is cleared here only for a waiting caller; otherwise FBLogOut above clears it
		// if a session existed.
		if (this.onLoginCallback != null)
		{
			this.fbLoggedIn = false;
			this.onLoginCallback(this.fbLoggedIn);
			this.onLoginCallback = null;
			this.loginInProgress = false;
		}
	}

	private void GSInviteFacebookFriendsSuccessCallback(string[] invitesArray)
	{
		Debug.Log("[GameSparks] - Invite Facebook Friends Success.");
		// Stops the timed loop and resets retryAttemts so a later failure starts with an immediate
		// resend again.
		StopReinviting();

		// Clears the in-memory ids and the PlayerPrefs copy, since the backend now has them.
		if (facebookInvitesIds != null)
		{
			facebookInvitesIds.Clear();
			facebookInvitesIds = null;
			if (PlayerPrefsManager.HasKey(FAILED_INVITES_KEY))
			{
				PlayerPrefsManager.DeleteKey(FAILED_INVITES_KEY);
				PlayerPrefsManager.Save();
			}
		}
	}

	private void GSInviteFacebookFriendsFailCallback()
	{
		Debug.Log("[GameSparks] - Invite Facebook Friends Fail.");

		// E.g. the first failure makes retryAttemts 1 and resends at once; the second makes it 2
		// and hands the ids to the timed loop.
		if (facebookInvitesIds != null && facebookInvitesIds.Count > 0)
		{
			retryAttemts++;
			if (retryAttemts <= 1)
			{
				BackendServices.instance.InviteFacebookFriends(facebookInvitesIds.ToArray(), GSInviteFacebookFriendsSuccessCallback, GSInviteFacebookFriendsFailCallback);
			}
			else
			{
				// Each later failure stops the running RetryInviteDelayed before starting it again, so
				// only one loop resends and StopReinviting stops it.
				if (inviteRetryCoroutine != null)
				{
					StopCoroutine(inviteRetryCoroutine);
				}
				inviteRetryCoroutine = StartCoroutine(RetryInviteDelayed());
			}
		}
	}
	private void GSGetInvitesSuccessCallback(List<InviteData> invitesList)
	{
		Debug.Log("[GameSparks] - Get Invites Success.");

		hasReceivedFriendsInvites = true;

		// A null or empty reply leaves the earlier pending and achieved lists as they were.
		if (invitesList != null && invitesList.Count > 0)
		{
			pendingInvitesList = new List<InviteData>(invitesList.Where(inv => inv.state == InvitationState.Invitation_Sent));

			achievedRewardsList = new List<InviteData>();
			var achievedNoCollected = new List<InviteData>(invitesList.Where(inv => inv.state == InvitationState.Invitation_RewardAchived));

			foreach (InviteData inv in achievedNoCollected)
			{
				if (inv.state != InvitationState.Invitation_Invalidated)
				{
					// Rewards with no text are kept; any reward whose text contains
					// LEVEL_REWARD_STRING is dropped.
					if (inv.reward == null || !inv.reward.Contains(LEVEL_REWARD_STRING))
					{
						achievedRewardsList.Add(inv);
					}
				}
			}
		}
	}

	private void GSCollectRewardSuccessCallback()
	{
		Debug.Log("[GameSparks] - Claim Reward Success.");
		// Clearing the flag releases the throbber started in GSClaimInviteReward.
		claimingReward = false;
		if (onClaimSuccesCallback != null)
		{
			onClaimSuccesCallback();
			onClaimSuccesCallback = null;
			// The achieved entry is removed only when a success callback was supplied with the
			// claim.
			if (!string.IsNullOrEmpty(claimingRewardID))
			{
				InviteData invite = achievedRewardsList.FirstOrDefault(d => d.recommended == claimingRewardID);
				if (invite != null)
				{
					achievedRewardsList.Remove(invite);
				}
			}
		}
		claimingRewardID = string.Empty;
	}

	private void GSCollectRewardFailCallback()
	{
		Debug.Log("[GameSparks] - Claim Reward Fail.");
		claimingReward = false;
		claimingRewardID = string.Empty;
		// Failure only shows a red floating message; the reward stays in achievedRewardsList for
		// another claim.
		FloatingText.instance.Show("Claim Reward Fail", Color.red);
	}
	//end GameSparks Section

	IEnumerator RetryInviteDelayed()
	{
		// Runs until StopReinviting stops it or the fail path replaces it, reading
		// facebookInvitesIds afresh at each pass so every send carries the full merged set.
		while (true)
		{
			yield return new WaitForSeconds(INVITE_RETRY_DELAY);
			BackendServices.instance.InviteFacebookFriends(facebookInvitesIds.ToArray(), GSInviteFacebookFriendsSuccessCallback, GSInviteFacebookFriendsFailCallback);
		}
	}

	private void StopReinviting()
	{
		// The handle is left set after stopping, and the counter is reset.
		if (inviteRetryCoroutine != null)
		{
			StopCoroutine(inviteRetryCoroutine);
		}
		retryAttemts = 0;
	}

	IEnumerator AutoReloadFriendsList()
	{
		// Runs once, 0.5 seconds after a post-connect friends reply.
		yield return new WaitForSeconds(FRIENDS_LIST_REFRESH_DELAY);


		if (this.onFriendListRefresh != null)
		{
			onFriendListRefresh();
		}
		// The flag is cleared before reloading so the reload's own reply does not schedule yet
		// another one.
		this.autoReloadFriendsList = false;
		GSGetFriendsList();
	}

	private void CacheFailedInvites(HashSet<string> failedInvites)
	{
		// A null or empty set leaves any existing cache untouched.
		if (failedInvites == null || failedInvites.Count <= 0)
		{
			return;
		}

		string invitesString = string.Empty;

		// Ids are joined in the set's enumeration order, e.g. {"111","222"} gives "111:222".
		foreach (string inv in failedInvites)
		{
			if (!string.IsNullOrEmpty(invitesString))
			{
				invitesString += PREFS_SEPARATOR;
			}
			invitesString += inv;
		}

		PlayerPrefsManager.SetString(FAILED_INVITES_KEY, invitesString);
		PlayerPrefsManager.Save();
		
	}

	private HashSet<string> GetFailedInvitesCache()
	{
		// Returns null when nothing is cached, which GSCheckFailedInvites treats as nothing to
		// retry.
		if (PlayerPrefsManager.HasKey(FAILED_INVITES_KEY))
		{
			string value = PlayerPrefsManager.GetString(FAILED_INVITES_KEY);
			PlayerPrefsManager.DeleteKey(FAILED_INVITES_KEY);
			PlayerPrefsManager.Save();

			// RemoveEmptyEntries drops blanks, so a stray separator yields no empty id.
			string[] IDArray = value.Split(new string[] { PREFS_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
			HashSet<string> failedInvites = new HashSet<string>(IDArray);
			return failedInvites;
		}

		return null;
	}

	//Facebook Section
	// Public API:

	public void FBLogIn(Action<bool> onFinished = null)
	{
		GameFlowAnalyser.RegisterFlowPoint("FBLogin");
		

		// Any earlier callback is replaced, even one still waiting.
		this.onLoginCallback = onFinished;

		if (this.onLoginCallback != null)
		{
			// The throbber is shown only when a caller waits for the result.
			this.loginInProgress = true;
			LoadingThrobber.instance.WaitFor(() => !loginInProgress);
		}

		// The reply goes to FBAuthorizationCallback, which links the session to the backend.
		FB.LogInWithReadPermissions(accountPerms, FBAuthorizationCallback);
	}

	public void FBLogOut()
	{
		FB.LogOut();
		fbLoggedIn = false;
		// Only the invitable list is cleared; playing friends and localUserData remain.
		invitableFriendsData = new List<UserProfileData>();
	}

	public void FBSendInvites(IEnumerable<string> inviteList = null)
	{
		// The retry loop is stopped, but facebookInvitesIds is kept and merged into the next
		// request's ids.
		StopReinviting();

		// The reply goes to FBSendInvitesRequestCallback, which forwards the chosen ids to the
		// backend.
		FB.AppRequest(
			"Come check this awesome game!", 
			inviteList, 
			null, 
			null,
			null,
			null, 
            "Invite your friends", 
			FBSendInvitesRequestCallback);
	}

	public void FBReloadFriendsData()
	{
		Debug.LogWarning("=======> [Facebook] - Reloading friends data!");
		// Two independent Graph calls follow; their replies may arrive in either order.
		invitableFriendsData = new List<UserProfileData>();
		FB.API("me/friends?fields=id", HttpMethod.GET, FBGetFriendsListCallback);
		FB.API("me/invitable_friends?fields=id,first_name,middle_name,last_name,picture", HttpMethod.GET, FBGetInvitableFriendsDataCallback);
	}

	//end Facebook Public API

	//Private Methods
	
	private void OnInitComplete()
	{
		// The app activation is reported only after a successful init.
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
			Debug.LogWarning("=======> [Facebook] - Initialized!");
		}
		else
		{
			Debug.LogWarning("=======> [Facebook] - Failed to initialize!");
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
	}

	private void FBAuthorizationCallback(ILoginResult result)
	{
		// Success is judged by FB.IsLoggedIn, and the current access token is handed to the
		// backend to link the account.
		if (FB.IsLoggedIn)
		{
			Debug.LogWarning("=======> [Facebook] - Login: Success");
			
			BackendServices.instance.FacebookConnect(AccessToken.CurrentAccessToken.TokenString, GSFacebookConnectSuccessCallback, GSFacebookConnectFailCallback);
		}
		else
		{
			Debug.LogWarning("=======> [Facebook] - Login: Failed: " + result.Error);
			// Cancelled or failed logins go through the connect-fail path, which notifies
			// listeners and any waiting caller.
			GSFacebookConnectFailCallback();
		}

		// Recorded in both branches, before the backend connect has answered.
		GameFlowAnalyser.RegisterEndFlowPoint("FBLogin");
	}

	private void FBGetUserProfileDataCallback(IGraphResult result)
	{
		string message;
		bool success = FBValidateResult(result, out message);
		if (!success)
		{
			Debug.LogWarning(string.Format("=======> [Facebook] - Get Profile Data: {0}", message));
			return;
		}
		IDictionary<string, object> dataDict = result.ResultDictionary;

		string facebookId = string.Empty;
		string firstName = string.Empty;
		string middleName = string.Empty;
		string lastName = string.Empty;
		string gender = string.Empty;
		FBReadPersonalData(dataDict, ref facebookId, ref firstName, ref middleName, ref lastName, ref gender);

		// localUserData is replaced with a Facebook-platform profile built from the reply.
		localUserData = new UserProfileData(facebookId, firstName, middleName, lastName, gender, SocialMediaPlatoform.Facebook);
		localUserData.ValidateFacebook();

		string location = string.Empty;
		if (FBReadLocationData(dataDict, ref location))
		{
			localUserData.SetLocation(location);
		}

		string photoURL = string.Empty;
		if (FBReadPictureURL(dataDict, ref photoURL))
		{
			StartCoroutine(LoadPictureFromWeb(localUserData, photoURL));
		}

		// Analytics get the profile right away, before the picture finishes loading.
		AnalyticsManager.SendFacebookData(localUserData.ID, localUserData.Gender, localUserData.LocationCity, localUserData.LocationCountry);

		Debug.LogWarning("=======> [Facebook] - User profile downloaded!");
	}

	private void FBGetInvitableFriendsDataCallback(IGraphResult result)
	{
		string message;
		bool success = FBValidateResult(result, out message);
		if(!success)
		{
			Debug.LogError(string.Format("[Facebook] -  Get Invitable Friends: {0}", message));
			return;
		}

		object dataList;
		// A reply without "data" raises no events.
		if (result.ResultDictionary.TryGetValue("data", out dataList))
		{
			List<object> listResult = dataList as List<object>;
			foreach (object entry in listResult)
			{
				Dictionary<string, object> dataDict = entry as Dictionary<string, object>;


				string facebookId = string.Empty;
				string firstName = string.Empty;
				string middleName = string.Empty;
				string lastName = string.Empty;
				string gender = string.Empty;
				FBReadPersonalData(dataDict, ref facebookId, ref firstName, ref middleName, ref lastName, ref gender);

				// Filtering needs achievedRewardsList loaded; before GSGetInvites replies, nobody
				// is skipped.
				if (filterInvitables && achievedRewardsList != null && achievedRewardsList.Count > 0)
				{
					InviteData alreadyInvited = achievedRewardsList.FirstOrDefault(inv => inv.recommendedFB == facebookId);
					if (alreadyInvited != null)
					{
						continue;
					}
				}

				UserProfileData invitableFriendData = new UserProfileData(facebookId, firstName, middleName, lastName, gender, SocialMediaPlatoform.Facebook);
				invitableFriendData.ValidateFacebook();
				// The profile is listed and announced before its picture loads; LoadPictureFromWeb
				// refreshes it later.
				invitableFriendsData.Add(invitableFriendData);
				
				string location = string.Empty;
				if (FBReadLocationData(dataDict, ref location))
				{
					invitableFriendData.SetLocation(location);
				}

				if (FriendsManager.instance != null && FriendsManager.instance.onFriendDataLoaded != null)
				{
					FriendsManager.instance.onFriendDataLoaded(invitableFriendData, true, false);
				}

				string photoURL = string.Empty;
				if (FBReadPictureURL(dataDict, ref photoURL))
				{
					StartCoroutine(LoadPictureFromWeb(invitableFriendData, photoURL));
				}
			}

			// Raised after every entry is handled; the backend friends reply raises this event
			// too, so listeners can get it twice per reload.
			if (this.onFriendListLoaded != null)
			{
				onFriendListLoaded();
			}
		}
	}

	private void FBGetFriendsListCallback(IGraphResult result)
	{	
		string message;
		bool success = FBValidateResult(result, out message);
		if (!success)
		{
			Debug.LogError(string.Format("[Facebook] -  Get Friends List: {0}", message));
			return;
		}

		object dataList;
		if (result.ResultDictionary.TryGetValue("data", out dataList))
		{
			List<string> recFriendsList = new List<string>();

			List<object> listResult = dataList as List<object>;
			foreach (object entry in listResult)
			{
				Dictionary<string, object> dataDict = entry as Dictionary<string, object>;
				string userId = string.Empty;
				// Entries without an "id" are skipped.
				if (dataDict.TryGetValue<string>("id", out userId))
				{
					recFriendsList.Add(userId);
				}
			}

			// Passed on even when empty, so Facebook details are still refreshed and the backend
			// still gets a request.
			GSGetNewFriendsByFacebookID(recFriendsList);
		}
	}

	private void FBSendInvitesRequestCallback(IAppRequestResult result)
	{
		string message;
		bool success = FBValidateResult(result, out message);
		if (!success)
		{
			Debug.LogError(string.Format("[Facebook] - Send Invites: {0}", message));
			return;
		}
		IDictionary<string, object> dataDict = result.ResultDictionary;

		object data;
		// The "to" value's string form is split on commas and non-numeric parts dropped, e.g.
		// "123,abc,456" gives ["123","456"].
		if (dataDict.TryGetValue("to", out data))
		{
			string invitesIdString = data.ToString();
			string[] invitesIdArray = invitesIdString.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

			List<string> IDsList = new List<string>();
			foreach (string ID in invitesIdArray)
			{
				long facebookID = 0;
				if (long.TryParse(ID, out facebookID))
				{
					IDsList.Add(ID);
				}
			}

			// New ids are merged with ids still pending from earlier requests and cached before
			// the backend call, so they survive a restart.
			HashSet<string> recFriends = new HashSet<string>(IDsList);
			if (facebookInvitesIds != null)
			{
				foreach (string id in facebookInvitesIds)
				{
					recFriends.Add(id);
				}
			}
			this.facebookInvitesIds = recFriends;

			CacheFailedInvites(facebookInvitesIds);

			// Only this request's ids are sent here; retries send the merged set.
			BackendServices.instance.InviteFacebookFriends(IDsList.ToArray(), GSInviteFacebookFriendsSuccessCallback, GSInviteFacebookFriendsFailCallback);
		}
	}

	private IEnumerator LoadPictureFromWeb(UserProfileData userData, string URL)
	{
		// A small placeholder texture is assigned first so Photo is set while the download runs;
		// LoadImageIntoTexture then fills it.
		userData.Photo = new Texture2D(50, 50, TextureFormat.DXT1, false);
		WWW www = new WWW(URL);
		while (!www.isDone)
		{
			yield return www;
		}
		www.LoadImageIntoTexture(userData.Photo);
		// Listeners are told once the image is in the texture.
		userData.TriggerDataRefresh();
	}

	/// <summary>
	/// Cancellation is checked before errors; only a result with neither counts as success.
	/// </summary>
	public static bool FBValidateResult(IGraphResult result, out string message)
	{
		if (result.Cancelled)
		{
			message = "Canceled";
			return false;
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			message = "Error(" + result.Error + ")";
			return false;
		}
		message = "Succes";
		return true;
	}

	/// <summary>
	/// Same checks as the Graph overload, for app request results.
	/// </summary>
	public static bool FBValidateResult(IAppRequestResult result, out string message)
	{
		if (result.Cancelled)
		{
			message = "Canceled";
			return false;
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			message = "Error(" + result.Error + ")";
			return false;
		}
		message = "Succes";
		return true;
	}


	/// <summary>
	/// Expects the Graph nesting picture → data → url; returns false when the "picture" key or the
	/// url is missing.
	/// </summary>
	public static bool FBReadPictureURL(IDictionary<string, object> dataDict, ref string URL)
	{
		object picture;
		if (dataDict.TryGetValue("picture", out picture))
		{
			Dictionary<string, object> pictureDict = picture as Dictionary<string, object>;
			Dictionary<string, object> pictureData = pictureDict["data"] as Dictionary<string, object>;

			if (pictureData.TryGetValue<string>("url", out URL))
			{
				return true;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Reads location.name; returns false when there is no location or it has no name.
	/// </summary>
	public static bool FBReadLocationData(IDictionary<string, object> dataDict, ref string location)
	{
		object locationData;
		dataDict.TryGetValue("location", out locationData);
		if (locationData != null)
		{
			Dictionary<string, object> locationDict = locationData as Dictionary<string, object>;
			if (locationDict.TryGetValue<string>("name", out location))
			{
				return true;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Reads the five top-level fields of one Graph object; shared by the own-profile,
	/// playing-friend and invitable-friend paths.
	/// </summary>
	public static void FBReadPersonalData(IDictionary<string, object> dataDict, ref string facebookId, ref string firstName, ref string middleName, ref string lastName, ref string gender)
	{
		dataDict.TryGetValue<string>("id", out facebookId);
		dataDict.TryGetValue<string>("first_name", out firstName);
		dataDict.TryGetValue<string>("middle_name", out middleName);
		dataDict.TryGetValue<string>("last_name", out lastName);
		dataDict.TryGetValue<string>("gender", out gender);
	}
}
