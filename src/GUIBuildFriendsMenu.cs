/*
 * Drives a friends window with two tabs: one for friends who already play and one for friends who
 * can be invited. FriendsManager events feed it. Each loaded friend record becomes a pooled panel
 * under one of two containers, and each panel reports its invite toggles back, so the selected
 * count and the select-all flag stay in step. Show picks the tab, requests the friends list if
 * needed and, unless a 20-second cooldown is running, reloads Facebook friend data. Hide destroys
 * the invitable panels and cancels that cooldown. A search hides invitable panels whose name lacks
 * the search text, spread over several frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Foundation;
using Core.Enums;

/// <summary>
/// The tab buttons are fetched in Awake. Index 0 selects the playing-friends tab and index 1 the
/// invite tab.
/// </summary>
[RequireComponent(typeof(StatesGroupProButton))]
public class GUIBuildFriendsMenu : GUIBuildViewModel
{
	[SerializeField]
	private RectTransform playingFriendsContainer;
	
	[SerializeField]
	private RectTransform invitableFriendsContainer;

	[Header("Search bar")]
	[Space(5)]

	[SerializeField]
	private TextMeshProUGUI searchBarText;

	/// <summary>
	/// When false, the name and the search text are both lower-cased before the substring test, so
	/// "ann" matches "Anna".
	/// </summary>
	[SerializeField]
	private bool useCaseSensitiveFiltering = false;
	
	[Header("Debug")]
	[Space(5)]

	[SerializeField]
	private bool showDebugTextBox = false;
	
	/// <summary>
	/// Receives messages from the manager's debug callback. OnWindowOpened switches its object on
	/// or off from showDebugTextBox on every opening, so this field must be assigned.
	/// </summary>
	[SerializeField]
	private Text debugTextBox;

	// MVVM -----------------------------

	private uint SelecetedFriendsCount
	{
		get 
		{ 
			return selectedFriendsCount; 
		}
		set 
		{ 
			// Every change also recomputes AnyFriendsSelected, so that binding follows the count
			// without separate bookkeeping.
			selectedFriendsCount = value;
			AnyFriendsSelected = selectedFriendsCount != 0;
		}
	}
	private uint selectedFriendsCount;

	private bool isBackButtonVisible;
	public bool IsBackButtonVisible
	{
		get { return isBackButtonVisible; }
		set
		{
			// Skips the notification when the value is unchanged; the other bound properties below
			// notify on every set.
			if (value == isBackButtonVisible) return;
			isBackButtonVisible = value;
			NotifyProperty("IsBackButtonVisible", IsBackButtonVisible);
		}
	}

	// Unity inspector callbacks -----------
	public void OnConnectButtonClick()
	{
		// No completion callback is passed here, unlike the automatic login in OnWindowOpened,
		// which passes ReloadFBFriendsData.
		PersistentSingleton<FriendsManager>.instance.FBLogIn(null);
	}


	public void OnSearchButtonClick()
	{
		StartFiltering();
	}


	/// <summary>
	/// Ending an edit filters the same way as the search button. A request made while a filter pass
	/// is still running is ignored by StartFiltering.
	/// </summary>
	public void OnSearchBarEndEdit(string text)
	{
		StartFiltering();
	}


	public void OnPlayingFriendsButtonClick()
	{
		OpenPlayingFriendsTab();
	}


	public void OnInviteFriendsButtonClick()
	{
		OpenInviteFriendsTab();
	}


	public void OnInviteButtonClick()
	{
		ProcessInvitesListAndSendInvites();
	}


	public void OnSelectAllToggleClick()
	{
		// Flips the flag first, then applies the new value to every invitable panel, which also
		// sets the selected count to match.
		SelectAllToggleValue = !SelectAllToggleValue;
		InviteAll(SelectAllToggleValue);
	}

	public bool SelectAllToggleValue 
	{
		get { return selectAllToggleValue; }
		set 
		{ 
			selectAllToggleValue = value;
			NotifyProperty("SelectAllToggleValue", SelectAllToggleValue);
		} 
	}
	private bool selectAllToggleValue;

	public bool FacebookConnectionStatus 
	{
		get { return facebookConnectionStatus; }
		set 
		{ 
			facebookConnectionStatus = value;
			NotifyProperty("FacebookConnectionStatus", FacebookConnectionStatus);
		} 
	}
	private bool facebookConnectionStatus = false;

	public bool InviteFriendsTabSelected 
	{
		get { return inviteFriendsTabSelected; }
		set 
		{ 
			inviteFriendsTabSelected = value;
			NotifyProperty("InviteFriendsTabSelected", InviteFriendsTabSelected);
		} 
	}
	private bool inviteFriendsTabSelected = false;

	public bool AnyFriendsSelected 
	{
		get { return anyFriendsSelected; }
		set 
		{ 
			anyFriendsSelected = value;
			NotifyProperty("AnyFriendsSelected", AnyFriendsSelected);
		} 
	}
	private bool anyFriendsSelected = false;

	public bool HasPlayingFriends 
	{
		get { return hasPlayingFriends; }
		set 
		{ 
			hasPlayingFriends = value;
			NotifyProperty("HasPlayingFriends", HasPlayingFriends);
		} 
	}
	private bool hasPlayingFriends = false;

	public bool HasInvitableFriends 
	{
		get { return hasInvitableFriends; }
		set 
		{ 
			hasInvitableFriends = value;
			NotifyProperty("HasInvitableFriends", HasInvitableFriends);
		} 
	}
	private bool hasInvitableFriends = false;

	public string NoPlayingFriendsText
	{
		get { return noPlayingFriendsText; }
		set 
		{ 
			noPlayingFriendsText = value;
			NotifyProperty("NoPlayingFriendsText", NoPlayingFriendsText);
		} 
	}
	private string noPlayingFriendsText;
	// ----------------------------

	// Private attributes ----------
	private StatesGroupProButton tabsGroup;
	/// <summary>
	/// Stored by ShowCategoryTab while the window is hidden. OnWindowOpened resets it to
	/// PlayingFriends after using any other value.
	/// </summary>
	private FriendsCategoryType startupTab;

	/// <summary>
	/// Each panel has OnFriendInviteStatusChanged subscribed, and every path that destroys panels
	/// removes it first.
	/// </summary>
	private List<GUIFriendDataPanel> playingFriendsPanels;
	private List<GUIFriendDataPanel> invitableFriendsPanels;

	/// <summary>
	/// Blocks a second filter coroutine while one is running; ApplyFilter clears it after the last
	/// item.
	/// </summary>
	private bool filteringInProgress = false;
	private bool fbDataDelayActive = false;
	private Coroutine fbDataDelayCoroutine;
	/// <summary>
	/// FILTER_ITEMS_PER_FRAME sets how many panels ApplyFilter checks between yields. FB_DATA_DELAY
	/// is the cooldown in seconds that FBDataDelay waits.
	/// </summary>
	private const int FILTER_ITEMS_PER_FRAME = 200;
	private const float FB_DATA_DELAY = 20f;

	// Private methods -------------------
	void Start()
	{
		// Handlers are only subscribed when the manager exists, and OnDestroy removes the same
		// five.
		if(PersistentSingleton<FriendsManager>.instance != null) 
		{
			PersistentSingleton<FriendsManager>.instance.onFriendDataLoaded += OnFriendDataCreated;
			PersistentSingleton<FriendsManager>.instance.onAuthenticationComplete += OnAuthenticationComplete;
			PersistentSingleton<FriendsManager>.instance.onDebugCallback += OnDebugCallback;
			PersistentSingleton<FriendsManager>.instance.onFriendListLoaded += OnFriendsListLoaded;
			PersistentSingleton<FriendsManager>.instance.onFriendListRefresh += OnFriendsListRefresh;
		}

		NoPlayingFriendsText = string.Format(LocalizationService.Instance.Get("FRIENDS_NO_FRIENDS"), 10);

	}

	protected override void Awake()
	{
		base.Awake();

		playingFriendsPanels = new List<GUIFriendDataPanel>();
		invitableFriendsPanels = new List<GUIFriendDataPanel>();
		tabsGroup = GetComponent<StatesGroupProButton>();

		// Starts true until OnFriendsListLoaded or OnWindowOpened computes it from the manager's
		// list.
		HasPlayingFriends = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unity reports already-destroyed panels as null, so those are skipped rather than
		// touched.
		foreach (GUIFriendDataPanel panel in playingFriendsPanels)
		{
			if (panel == null) continue;
			panel.onInviteStatusChanged -= OnFriendInviteStatusChanged;
			GameObject.Destroy(panel.gameObject);
		}
		foreach (GUIFriendDataPanel panel in invitableFriendsPanels)
		{
			if (panel == null) continue;
			panel.onInviteStatusChanged -= OnFriendInviteStatusChanged;
			GameObject.Destroy(panel.gameObject);
		}
		playingFriendsPanels = new List<GUIFriendDataPanel>();
		invitableFriendsPanels = new List<GUIFriendDataPanel>();

		if(PersistentSingleton<FriendsManager>.instance != null) 
		{
			PersistentSingleton<FriendsManager>.instance.onFriendDataLoaded -= OnFriendDataCreated;
			PersistentSingleton<FriendsManager>.instance.onAuthenticationComplete -= OnAuthenticationComplete;
			PersistentSingleton<FriendsManager>.instance.onDebugCallback -= OnDebugCallback;
			PersistentSingleton<FriendsManager>.instance.onFriendListLoaded -= OnFriendsListLoaded;
			PersistentSingleton<FriendsManager>.instance.onFriendListRefresh -= OnFriendsListRefresh;
		}

		fbDataDelayCoroutine = null;
	}

	// Public methods 
	public void ShowCategoryTab(FriendsCategoryType category)
	{
		// While hidden, the request is only stored, and OnWindowOpened applies it on the next
		// Show.
		if(IsVisible) 
		{
			switch(category) 
			{
			case FriendsCategoryType.PlayingFriends : 
				OpenPlayingFriendsTab();
				break;
			case FriendsCategoryType.InviteFriends : 
				OpenInviteFriendsTab();
				break;
			}
		}
		else 
		{
			startupTab = category;
		}
	}

	public override void Show()
	{
		base.Show();

		OnWindowOpened();

		AnalyticsManager.SendScreen(Core.Enums.AnalyticsScreen.Friends, AnalyticsSource.Base);

	}


	public override void Hide()
	{
		base.Hide();

		OnWindowClosed();

	}

	private void OpenInviteFriendsTab()
	{
		// Returns early when the tab is already open, so a repeated request does not reset the
		// user's selections. Opening it selects every invitable friend and sets the select-all
		// toggle.
		if (InviteFriendsTabSelected) return;
		
		tabsGroup.SelectButton(1);
		InviteFriendsTabSelected = true;

		SelectAllToggleValue = true;
		InviteAll(true);
	}


	private void OpenPlayingFriendsTab()
	{
		if (!InviteFriendsTabSelected) return;
		
		InviteFriendsTabSelected = false;

		tabsGroup.SelectButton(0); 
	}

	private void OnFriendsListLoaded()
	{
		// If there are no playing friends, the invite tab is opened instead of leaving the empty
		// playing tab showing.
		HasPlayingFriends = PersistentSingleton<FriendsManager>.instance.PlayingFriends.Count > 0;
		HasInvitableFriends = PersistentSingleton<FriendsManager>.instance.InvitableFriends.Count > 0;

		if(!HasPlayingFriends) OpenInviteFriendsTab();
	}

	/// <summary>
	/// Null data creates nothing. Otherwise one pooled FriendDataContainer panel is created,
	/// parented to the container that matches invitable, and added to the matching list so later
	/// clears, filters and invites can reach it.
	/// </summary>
	private void OnFriendDataCreated(UserProfileData friendData, bool invitable, bool givesReward)
	{
		if (friendData != null) {
			GUIFriendDataPanel panelPrefab;
			if (invitable)
			{
				GameObject pPrefab = Singleton<GUIBuild>.instance.AssetList.GetPrefab("FriendDataContainer");
				GameObject go = AssetPool.LoadPrefabInstanceForGUI(pPrefab, AssetType.FriendDataContainerPrefab, Vector3.zero, Quaternion.identity, invitableFriendsContainer);
				panelPrefab = go.GetComponent<GUIFriendDataPanel>();
				invitableFriendsPanels.Add(panelPrefab);
			}
			else
			{
				GameObject pPrefab = Singleton<GUIBuild>.instance.AssetList.GetPrefab("FriendDataContainer");
				GameObject go = AssetPool.LoadPrefabInstanceForGUI(pPrefab, AssetType.FriendDataContainerPrefab, Vector3.zero, Quaternion.identity, playingFriendsContainer);
				panelPrefab = go.GetComponent<GUIFriendDataPanel>();
				playingFriendsPanels.Add(panelPrefab);
			}

			// The handler is attached to playing panels too, so their toggles also change the
			// selected count.
			panelPrefab.onInviteStatusChanged += OnFriendInviteStatusChanged;
			panelPrefab.Initialize(friendData, invitable, givesReward);
			panelPrefab.SetInvite(true, true);
		}
	}

	private void OnAuthenticationComplete(bool succes, string message)
	{
		// The flag follows the result even on failure, and only a failed login shows the message,
		// in red.
		FacebookConnectionStatus = succes;

		Debug.Log(message);
		if(!succes) FloatingText.instance.Show(message, Color.red);	
	}

	private void OnFriendInviteStatusChanged(bool invite)
	{
		// Counts toggles one at a time. The select-all flag stays true only while the count
		// reaches the number of invitable panels. For example, with 5 panels all selected, one
		// deselection gives 4 < 5 and the flag turns false; selecting it again gives 5 and the
		// flag turns true.
		if (invite) SelecetedFriendsCount++;
		else SelecetedFriendsCount--;

		if (SelecetedFriendsCount < invitableFriendsPanels.Count) SelectAllToggleValue = false;
		else SelectAllToggleValue = true;
	}

	private void InviteAll(bool invite)
	{
		// Also reactivates every panel, which undoes any search filter. The count is then set
		// directly instead of through per-panel events; SetInvite gets false as its second
		// argument here.
		foreach (GUIFriendDataPanel panel in invitableFriendsPanels)
		{
			panel.gameObject.SetActive(true);
			panel.SetInvite(invite, false);
		}
		
		if (invite) SelecetedFriendsCount = (uint)invitableFriendsPanels.Count;
		else SelecetedFriendsCount = 0;
	}


	private void ShowAllInvitableFriendsPanels(bool show = true)
	{
		foreach (GUIFriendDataPanel panel in invitableFriendsPanels)
		{
			panel.gameObject.SetActive(show);
		}
	}


	/// <summary>
	/// Collects the Facebook id of every panel marked for invite and clears each mark. It then
	/// sends one invite request for all of them and one analytics event per invited friend. When no
	/// panel is marked, nothing is sent.
	/// </summary>
	private void ProcessInvitesListAndSendInvites() 
	{
		List<string> receivers = new List<string>();
		List<UserProfileData> invitedFriends = new List<UserProfileData>();
		foreach (GUIFriendDataPanel panel in invitableFriendsPanels)
		{
			if (panel.Invite)
			{
				receivers.Add(panel.UserData.FacebookId);
				panel.SetInvite(false, true);
				invitedFriends.Add(panel.UserData);
			}
		}
		if (receivers != null && receivers.Count > 0)
		{
			PersistentSingleton<FriendsManager>.instance.FBSendInvites(receivers);

			foreach (UserProfileData profile in invitedFriends) 
			{
				AnalyticsManager.SendFacebookInvitationData(profile.ID, profile.Gender, profile.LocationCity, profile.LocationCountry);
			}
		}
	}


	private void StartFiltering()
	{
		if (filteringInProgress) return;
		
		// An empty search shows all invitable panels at once without starting a coroutine.
		if (string.IsNullOrEmpty(searchBarText.text)) 
		{
			ShowAllInvitableFriendsPanels();
			return;
		}

		filteringInProgress = true;

		if (useCaseSensitiveFiltering) 
		{
			StartCoroutine(ApplyFilter(invitableFriendsPanels, NameContainsFilterCaseSensitive));
		} 
		else 
		{
			StartCoroutine(ApplyFilter(invitableFriendsPanels, NameContainsFilter));
		}
	}


	/// <summary>
	/// Uses a 1-based index so the yields fall on multiples of FILTER_ITEMS_PER_FRAME. With 450
	/// panels, it yields before handling items 200 and 400, so the work spans three frames. The
	/// filter functions set each panel's visibility themselves. outputList is only filled when a
	/// callback is given, and StartFiltering passes none.
	/// </summary>
	private IEnumerator ApplyFilter(List<GUIFriendDataPanel> inputList, Func<GUIFriendDataPanel, bool> filterFunction, Action<List<GUIFriendDataPanel>> callback = null)
	{
		List<GUIFriendDataPanel> outputList = new List<GUIFriendDataPanel>();

		for (int i = 1; i <= inputList.Count ; i++)
		{
			if(i % FILTER_ITEMS_PER_FRAME == 0) 
			{
				yield return null;
			}

			var panel = inputList[i-1];
			if (filterFunction(panel))
			{
				if (callback != null) outputList.Add(panel);
			}
		}

		// Cleared only after the last item, so searches started mid-pass are dropped rather than
		// queued.
		filteringInProgress = false;
		if (callback != null) callback(outputList);

		yield break;
	}


	private void OnWindowOpened()
	{
		// The back button shows only when this window is not the controller's first.
		IsBackButtonVisible = !ParentController.IsAtFirstWindow;

		// A stored non-default tab opens the invite tab for this one opening, without calling
		// InviteAll as OpenInviteFriendsTab does. Later openings start on the playing tab unless
		// ShowCategoryTab asks again.
		if (startupTab != FriendsCategoryType.PlayingFriends)
		{
			InviteFriendsTabSelected = true;
			tabsGroup.SelectButton(1);
			startupTab = FriendsCategoryType.PlayingFriends;
		}
		else
		{
			InviteFriendsTabSelected = false;
			tabsGroup.SelectButton(0);
		}

		// The list is requested only once it is known not to be downloaded yet.
		// OnFriendsListLoaded updates the flags when it arrives.
		if (!PersistentSingleton<FriendsManager>.instance.IsFriendsListDownloaded)
		{
			PersistentSingleton<FriendsManager>.instance.GSGetFriendsList();
		}

		// While the delay coroutine is running, friend data is not asked for again; each request
		// starts a new 20-second delay, which ends early when the window closes.
		if (!fbDataDelayActive)
		{
			// Already logged to FB at app load.
			if (PersistentSingleton<FriendsManager>.instance.FBLoggedIn)
			{
				ReloadFBFriendsData(PersistentSingleton<FriendsManager>.instance.FBLoggedIn);
			}
			else // Im GS, but not FB.
			{
				FacebookConnectionStatus = false;
				// Login is attempted only when the local user already has a Facebook id, and
				// ReloadFBFriendsData is passed as its completion callback.
				if (User.LocalUser.FacebookId.IsNotNullOrEmpty()) 
				{
					PersistentSingleton<FriendsManager>.instance.FBLogIn(ReloadFBFriendsData);
				}
			}
		}

		// Recomputed here too, since the list may already have been loaded before this opening.
		HasPlayingFriends = PersistentSingleton<FriendsManager>.instance.PlayingFriends.Count > 0;
		HasInvitableFriends = PersistentSingleton<FriendsManager>.instance.InvitableFriends.Count > 0;

		debugTextBox.gameObject.SetActive(showDebugTextBox);
	}


	private void OnWindowClosed()
	{
		// Invitable panels are destroyed on every close. Playing panels are kept until the manager
		// raises onFriendListRefresh.
		InviteFriendsTabSelected = false;
		tabsGroup.SelectButton(0);

		foreach (GUIFriendDataPanel panel in invitableFriendsPanels)
		{
			panel.onInviteStatusChanged -= OnFriendInviteStatusChanged;
			GameObject.Destroy(panel.gameObject);
		}

		invitableFriendsPanels = new List<GUIFriendDataPanel>();

		// The invitable panels are gone, so the next opening must reload friend data.
		if (fbDataDelayCoroutine != null)
		{
			StopCoroutine(fbDataDelayCoroutine);
			fbDataDelayCoroutine = null;
		}
		fbDataDelayActive = false;
	}

	/// <summary>
	/// Only a logged-in state triggers the reload and starts the cooldown. The coroutine handle is
	/// kept so OnWindowClosed can stop it.
	/// </summary>
	private void ReloadFBFriendsData(bool isLoggedIn)
	{
		FacebookConnectionStatus = isLoggedIn;

		if(FacebookConnectionStatus) 
		{
			PersistentSingleton<FriendsManager>.instance.FBReloadFriendsData();
			fbDataDelayCoroutine = StartCoroutine(FBDataDelay());
		}
	}

	private void OnFriendsListRefresh()
	{
		// Drops every playing panel so that panels created by later onFriendDataLoaded events do
		// not duplicate the old ones.
		foreach (GUIFriendDataPanel panel in playingFriendsPanels)
		{
			panel.onInviteStatusChanged -= OnFriendInviteStatusChanged;
			GameObject.Destroy(panel.gameObject);
		}
		playingFriendsPanels = new List<GUIFriendDataPanel>();
	}

	private void OnDebugCallback(bool success, string message)
	{
		debugTextBox.text = message;
	}

	/// <summary>
	/// Sets fbDataDelayActive for up to FB_DATA_DELAY seconds after a friend data reload.
	/// </summary>
	private IEnumerator FBDataDelay()
	{
		fbDataDelayActive = true;
		yield return new WaitForSeconds(FB_DATA_DELAY);
		fbDataDelayActive = false;
	}

	/// <summary>
	/// Both filters hide non-matching panels as a side effect and return whether the panel matched.
	/// This one lower-cases both the name and the search text on every call.
	/// </summary>
	private bool NameContainsFilter(GUIFriendDataPanel friendPanel)
	{
		string name = friendPanel.UserData.FullName.ToLower();
		string filter = searchBarText.text.ToLower();
		var result = name.Contains(filter);
		friendPanel.gameObject.SetActive(result);
		return result;
	}

	private bool NameContainsFilterCaseSensitive(GUIFriendDataPanel friendPanel)
	{
		string name = friendPanel.UserData.FullName;
		string filter = searchBarText.text;
		var result = name.Contains(filter);
		friendPanel.gameObject.SetActive(result);
		return result;
	}

}
