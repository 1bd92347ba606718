/*
 * Runs the in-game chat window. It keeps on-screen message panels for a global and a clan channel
 * in step with the chat manager. It sends the player's typed text through a spam filter and
 * profanity censors, and shows clan card-donation and join-request panels. Start subscribes
 * handlers to the chat manager's events when it exists, and OnDestroy removes the same handlers.
 * Those handlers add, remove, resort or rebuild panels in per-channel lists. Each channel's
 * history is loaded the first time its tab is needed, under a loading throbber held by
 * isRequestPending, and the success callback builds the panels. Unread counts, tab, ban and
 * request-navigation state are exposed as notifying properties for UI bindings.
 */
using Core;
using Core.Chat;
using GameSparks.Api.Responses;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public sealed class GUIBuildInGameChat : GUIViewModel
{
    #region Inner Members
    // Constants
    private const float AGE_REFRESH_DELAY = 61f;
    /// <summary>
    /// Duration in seconds of the lerp in ScrollChatToPosition. At 60 frames per second that is
    /// about 30 frames.
    /// </summary>
    private const float SCROLL_TIME = 0.5f;

    [SerializeField] private TMPro.TMP_InputField inputText = null;
    [SerializeField] private RectTransform globalMessagesParent = null;
    [SerializeField] private ScrollRect globalMessagesScroll = null;
    [SerializeField] private RectTransform clanMessagesParent = null;
    [SerializeField] private ScrollRect clanMessagesScroll = null;
    /// <summary>
    /// Displays the remaining ban time. Start gives it OnChatBanTimerFinish as the callback for
    /// when it runs out.
    /// </summary>
    [SerializeField] private ChatBannedTimer banTimer = null;
    


    /// <summary>
    /// Button group on this object, where index 0 is the global tab and index 1 the clan tab. The
    /// IsClanChatAvilable setter touches buttons[1], so this must be fetched in Start before that
    /// property is ever set.
    /// </summary>
    private StatesGroupProButton tabsGroup;
    /// <summary>
    /// Newest panel added in either channel, shared by both lists. Each new panel first turns off
    /// this one's bottom bar, so only the latest shows it. SortChat reassigns it to the last panel
    /// of the sorted channel.
    /// </summary>
    private GUIMessagePanel lastPanel = null;
    private Coroutine ageRefreshCoroutine = null;
    /// <summary>
    /// Panels per channel, in the order they were added unless SortChat reorders them.
    /// </summary>
    private List<GUIMessagePanel> globalMessagePanels = null;
    private List<GUIMessagePanel> clanMessagePanels = null;
    /// <summary>
    /// Subset of clanMessagePanels. Donate and join request panels are added to both lists, so
    /// every removal path takes them out of both before destroying the object.
    /// </summary>
    private List<GUIMessagePanel> clanRequestsPanels = null;
    private Core.Chat.AntiSpamFilter antiSpamFilter = null;
    private Coroutine banCoroutine = null;
    /// <summary>
    /// Text held back while the spam filter asks to stack, each piece followed by the "[*split*]"
    /// marker. It is flushed as one combined message on the next send that isn't stacked.
    /// </summary>
    private string stackedMessage = null;
    /// <summary>
    /// Position in clanRequestsPanels used by the previous and next buttons. RecreateClanChat sets
    /// it to Count, one past the end, so the first Previous click lands on the newest request.
    /// </summary>
    private int currentRequestIndex = 0;
    /// <summary>
    /// The loading throbber waits until this is false again. Every success and failure callback of
    /// the login and clan loads clears it, except clan initialisation success, which hands off to
    /// the history load.
    /// </summary>
    private bool isRequestPending = false;
    private bool isPlayerProfileToBeShown = false;
    /// <summary>
    /// Caller's callback from MakeDonation, invoked once on success and then cleared. A second
    /// MakeDonation before the first answer replaces it.
    /// </summary>
    private Action<int> donateSuccessCallback = null;
    /// <summary>
    /// Running request-scroll animation. It is stopped before a new one starts so two lerps never
    /// write anchoredPosition at once.
    /// </summary>
    private Coroutine scrollingCoroutine = null;
    /// <summary>
    /// Set once RecreateGlobalChat has built the global panels, so ShowChat does not build them a
    /// second time.
    /// </summary>
    private bool chatRecreated = false;
    #endregion

    #region Constructors
    public GUIBuildInGameChat()
    {
    }
    #endregion

    #region Public Membres
    public bool IsPlayerProfileToBeShown
    {
        get { return isPlayerProfileToBeShown; }
        set { isPlayerProfileToBeShown = value; }
    }
    #endregion

    #region Gui View Model methods

    /// <summary>
    /// The lists, the spam filter and tabsGroup are all created before OnGlobalButtonClick runs,
    /// because that call already refreshes panels and reads the tab group.
    /// </summary>
    private void Start()
    {
        ChatMessageSettings chatSettings = PersistentSingleton<Core.InitData.InitDataManager>.instance.ChatMessageSettings;
        // Filter limits come from the init data. The fourth value is cast to uint for the filter's
        // constructor.
        antiSpamFilter = new Core.Chat.AntiSpamFilter(chatSettings.banTimeInSec, chatSettings.stackMessageTimeInSec, chatSettings.banStackMessageTimeInSec, (uint)chatSettings.banStackMessageAmount);

        tabsGroup = GetComponent<StatesGroupProButton>();

        globalMessagePanels = new List<GUIMessagePanel>();
        clanMessagePanels = new List<GUIMessagePanel>();
        clanRequestsPanels = new List<GUIMessagePanel>();
        stackedMessage = string.Empty;

        if (PersistentSingleton<InGameChatManager>.instance != null)
        {
            PersistentSingleton<InGameChatManager>.instance.onNewMessageReceived += ShowMessageInChat;
            PersistentSingleton<InGameChatManager>.instance.onMessageUpdated += UpdateMessagesInChat;
            PersistentSingleton<InGameChatManager>.instance.onMessageDeleted += DeleteMessagesFromChat;
            PersistentSingleton<InGameChatManager>.instance.onDonateRequestReceived += ShowDonateRequestInChat;
            PersistentSingleton<InGameChatManager>.instance.onDonateRequestUpdated += UpdateDonateRequestInChat;
            PersistentSingleton<InGameChatManager>.instance.onJoinClanRequestReceived += ShowJoinClanRequestInChat;
            PersistentSingleton<InGameChatManager>.instance.onClanChatCleared += ResetClanChat;
            PersistentSingleton<InGameChatManager>.instance.onClanMemberRemoved += ClearMemberRequests;
            GlobalMessage.onAcceptedMemberRequest += OnAccewptedMemberRequest;
            GlobalMessage.onRejectedMemberRequest += OnRejectedMemberRequest;
        }
        // Registers key generators, then opens on the global tab and starts the endless age
        // refresh loop that OnDestroy stops.
        SetupKeyGenerators();
        OnGlobalButtonClick();
        ageRefreshCoroutine = StartCoroutine(RefreshMessagesAge());

        // The show/hide button appears only when the tutorial is finished and its stage value is
        // above 37.
        HideShowButtonVisibility = User.LocalUser.TutorialFinished && (int)User.LocalUser.TutorialStage > 37;
        banTimer.Init(OnChatBanTimerFinish);
        

        // Also clears BlockInput through the ChatEnabled setter.
        ChatEnabled = true;

        // While the button is hidden, wait for the tutorial to finish. Removing the handler before
        // adding it keeps exactly one subscription.
        if(!HideShowButtonVisibility && PersistentSingleton<Assets.Scripts.Utilities.Tutorial2.TutorialManager>.instance!=null)
        {
            PersistentSingleton<Assets.Scripts.Utilities.Tutorial2.TutorialManager>.instance.onTutorialDone -= OnTutorialDone;
            PersistentSingleton<Assets.Scripts.Utilities.Tutorial2.TutorialManager>.instance.onTutorialDone += OnTutorialDone;
        }
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself and then reveals the show/hide button.
    /// </summary>
    private void OnTutorialDone()
    {
        PersistentSingleton<Assets.Scripts.Utilities.Tutorial2.TutorialManager>.instance.onTutorialDone -= OnTutorialDone;
        HideShowButtonVisibility = true;
    }

    /// <summary>
    /// Undoes Start: stops the age loop and any ban coroutine and removes every handler Start
    /// added. The GlobalMessage handlers are removed inside the same null check that guarded their
    /// subscription.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (ageRefreshCoroutine != null)
        {
            StopCoroutine(ageRefreshCoroutine);
        }

        if (PersistentSingleton<InGameChatManager>.instance != null)
        {
            PersistentSingleton<InGameChatManager>.instance.onNewMessageReceived -= ShowMessageInChat;
            PersistentSingleton<InGameChatManager>.instance.onMessageUpdated -= UpdateMessagesInChat;
            PersistentSingleton<InGameChatManager>.instance.onMessageDeleted -= DeleteMessagesFromChat;
            PersistentSingleton<InGameChatManager>.instance.onDonateRequestReceived -= ShowDonateRequestInChat;
            PersistentSingleton<InGameChatManager>.instance.onDonateRequestUpdated -= UpdateDonateRequestInChat;
            PersistentSingleton<InGameChatManager>.instance.onJoinClanRequestReceived -= ShowJoinClanRequestInChat;
            PersistentSingleton<InGameChatManager>.instance.onClanChatCleared -= ResetClanChat;
            PersistentSingleton<InGameChatManager>.instance.onClanMemberRemoved -= ClearMemberRequests;
            GlobalMessage.onAcceptedMemberRequest -= OnAccewptedMemberRequest;
            GlobalMessage.onRejectedMemberRequest -= OnRejectedMemberRequest;
        }

        if (banCoroutine != null)
        {
            StopCoroutine(banCoroutine);
            banCoroutine = null;
        }
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// Toggles the window. On hide, UpdateDataBindings recomputes ShowGeneralIndicator now that
    /// IsVisible is false, so an unread badge can reappear.
    /// </summary>
    public void OnShowHideButtonClick()
    {
        if (IsVisible)
        {
            Hide();
            Animator.Play("Hide");
            UpdateDataBindings();
        }
        else
        {
            // The global history is not loaded yet: start the login, whose success builds the
            // panels through RecreateGlobalChat. The window still opens at once and the throbber
            // covers it until isRequestPending clears.
            if (!PersistentSingleton<InGameChatManager>.instance.globalChatLoaded)
            {
                isRequestPending = true;
                LoadingThrobber.instance.WaitFor(() => !isRequestPending, null, true);
                PersistentSingleton<InGameChatManager>.instance.LoginIntoChat(RecreateGlobalChat, OnGlobalChatHistoryLoadFail);
            }

            ShowChat();
        }
    }

    public void ShowChat()
    {
        // The global history is turned into panels only once. Later calls only refresh the panels
        // that already exist. Until the history is loaded, the login's answer builds them instead.
        if (!chatRecreated && PersistentSingleton<InGameChatManager>.instance.globalChatLoaded)
        {
            RecreateGlobalChat();
        }

        // Clan tab interactivity follows current clan membership each time the window opens.
        IsClanChatAvilable = PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan;
        CheckBanStatus();
        CheckDonationStatus();


        // Reopens on the channel that was active last and re-runs UpdatePanel on its panels so
        // they show current data.
        if (PersistentSingleton<InGameChatManager>.instance.CurrentChannel == MessageChannelType.Global)
        {
            tabsGroup.SelectButton(0);
            RefreshMessagePanels(MessageChannelType.Global);
        }
        else
        {
            tabsGroup.SelectButton(1);
            RefreshMessagePanels(MessageChannelType.Clan);
        }

        Show();
        Animator.Play("Show");
        // Clears the unread count of the channel now on screen.
        ClearIndicators(PersistentSingleton<InGameChatManager>.instance.CurrentChannel);
    }

    /// <summary>
    /// Also called from Start and ResetClanChat. Setting ClanTabOpened to false clears
    /// CanRequestDonate through its setter. The view is only scrolled when the window is visible.
    /// </summary>
    public void OnGlobalButtonClick()
    {
        tabsGroup.SelectButton(0);
        RefreshMessagePanels(MessageChannelType.Global);
        ClanTabOpened = false;
        PersistentSingleton<InGameChatManager>.instance.CurrentChannel = MessageChannelType.Global;
        ClearIndicators(MessageChannelType.Global);

        if (IsVisible)
        {
            ScrollToBottom();
        }
    }

    /// <summary>
    /// Opening the clan tab can take up to three passes. Uninitialised clan data is requested
    /// first, and its success loads clan history. RecreateClanChat then calls this method again,
    /// which now passes both checks. Each early return leaves the current tab selected until the
    /// loads finish.
    /// </summary>
    public void OnClanButtonClick()
    {
        if (!PersistentSingleton<ClanManager>.instance.IsLocalUserClanInitialized)
        {
            isRequestPending = true;
            LoadingThrobber.instance.WaitFor(() => !isRequestPending, null, true);
            PersistentSingleton<ClanManager>.instance.InitializeLocalUserClan(false, OnInitializeLocalUserClanSuccess, OnInitializeLocalUserClanFail, false);
            return;
        }
        else if (!PersistentSingleton<InGameChatManager>.instance.clanChatLoaded)
        {
            isRequestPending = true;
            LoadingThrobber.instance.WaitFor(() => !isRequestPending, null, true);
            PersistentSingleton<InGameChatManager>.instance.LoadClanChatHistory(RecreateClanChat, OnClanChatHistoryLoadFail);

            return;
        }

        CheckDonationStatus();
        tabsGroup.SelectButton(1);
        RefreshMessagePanels(MessageChannelType.Clan);
        ClanTabOpened = true;
        PersistentSingleton<InGameChatManager>.instance.CurrentChannel = MessageChannelType.Clan;
        ClearIndicators(MessageChannelType.Clan);
        ScrollToBottom();
     }

    /// <summary>
    /// Sends whenever editing ends, unless the input field reports the edit was cancelled.
    /// </summary>
    public void OnInputEndEdit(string newText)
    {
        if (!inputText.wasCanceled)
        {
            OnSendButtonClick();
        }
    }

    public void OnSendButtonClick()
    {
        // A ban on the user record stops sending. CheckBanStatus also refreshes the ban UI, and
        // the typed text stays in the field.
        if (CheckBanStatus())
        {
            return;
        }

        string message = inputText.text;
        message = message.Trim();
        // The field is cleared before the spam check, so stacked text also leaves the input.
        inputText.text = string.Empty;

        if (!string.IsNullOrEmpty(message))
        {
            float currentTime = Time.time;
            // While stacking, nothing is sent now. The text is appended with the marker and
            // message is emptied. Example: typing "hi" then "yo" while stacking leaves
            // stackedMessage as "hi[*split*]yo[*split*]".
            if (antiSpamFilter.ShouldStack(currentTime))
            {
                stackedMessage += message + "[*split*]";
                message = string.Empty;
            }
            else
            {
                // Pending stacked text is sent together with this message as one string. For
                // example, "hi[*split*]" plus "yo" becomes "hi[*split*]yo[*split*]".
                if (!string.IsNullOrEmpty(stackedMessage))
                {
                    stackedMessage += message + "[*split*]";
                    message = stackedMessage;
                    stackedMessage = string.Empty;
                }

                int bannedWordsCensored;
                // Both censors rewrite message in place through ref. The count of censored words
                // is not used.
                PersistentSingleton<ProfanityFilter>.instance.CensoreBannedWords(ref message, out bannedWordsCensored);
                PersistentSingleton<ProfanityFilter>.instance.CensoreURL(ref message);

                // The current UI language goes out as the integer value of its enum.
                int langNum = (int)Foundation.LocalizationService.Instance.Language.Language;
                PersistentSingleton<InGameChatManager>.instance.SendChatMessage(message, langNum);
            }

            // Check failing means the spam limit was hit. Any pending stacked text is flushed and
            // sent (a message sent above is not sent again), and the ban timer is started once.
            // IsChatBanned guards against restarting it.
            if (!antiSpamFilter.Check(currentTime))
            {
                if (!string.IsNullOrEmpty(stackedMessage))
                {
                    stackedMessage += message + "[*split*]";
                    message = stackedMessage;
                    stackedMessage = string.Empty;

                    int bannedWordsCensored;
                    PersistentSingleton<ProfanityFilter>.instance.CensoreBannedWords(ref message, out bannedWordsCensored);
                    PersistentSingleton<ProfanityFilter>.instance.CensoreURL(ref message);

                    int langNum = (int)Foundation.LocalizationService.Instance.Language.Language;
                    PersistentSingleton<InGameChatManager>.instance.SendChatMessage(message, langNum);
                }

                if (!IsChatBanned)
                {
                    IsChatBanned = true;
                    banTimer.Refresh(antiSpamFilter.BanTime);
                }

                FloatingText.instance.Show("Please stop spamming!", Color.red);
            }
        }
    }

    /// <summary>
    /// Opens the card album in donate-choosing mode. The chosen card comes back through
    /// OnCardToDonateSelected.
    /// </summary>
    public void OnDonateCardButtonClick()
    {
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.CardsMenu,
            new GUIBuildCardsCollectionMenu.AlbumWindowModeParameters(GUIBuildCardsCollectionMenu.WindowMode.ChoosingCardToDonate) { onDonationCardSelectedCallback = OnCardToDonateSelected });
    }

    /// <summary>
    /// Does nothing until clan history is loaded and at least one request exists. The clamp keeps
    /// the index in 0..Count-1. With 3 requests after a rebuild the index is 3, so Previous gives
    /// 2, then 1, then 0, and stays at 0.
    /// </summary>
    public void OnPrevRequestButtonClick()
    {
        if (!PersistentSingleton<InGameChatManager>.instance.clanChatLoaded || clanRequestsPanels.Count <= 0)
        {
            return;
        }

        currentRequestIndex = Mathf.Clamp(--currentRequestIndex, 0, clanRequestsPanels.Count - 1);
        ScrollToPanel(GetRequestPanel(currentRequestIndex), MessageChannelType.Clan);
        IsLastRequest = currentRequestIndex == clanRequestsPanels.Count - 1;
        IsFirstRequest = currentRequestIndex == 0;
    }

    /// <summary>
    /// Mirror of the previous button. With 3 requests and the index at 2, Next clamps back to 2 and
    /// IsLastRequest stays true.
    /// </summary>
    public void OnNextRequestButtonclick()
    {
        if (!PersistentSingleton<InGameChatManager>.instance.clanChatLoaded || clanRequestsPanels.Count <= 0)
        {
            return;
        }

        currentRequestIndex = Mathf.Clamp(++currentRequestIndex, 0, clanRequestsPanels.Count - 1);
        ScrollToPanel(GetRequestPanel(currentRequestIndex), MessageChannelType.Clan);
        IsLastRequest = currentRequestIndex == clanRequestsPanels.Count - 1;
        IsFirstRequest = currentRequestIndex == 0;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Plays no animation. Callers that want one play "Hide" on the Animator themselves.
    /// </summary>
    public override void Hide()
    {
        IsVisible = false;
        CallOnHideEvent();
        ResetViewType();
    }

    /// <summary>
    /// With disable true, the ChatEnabled setter also sets BlockInput. With false, the window is
    /// only hidden and input stays usable.
    /// </summary>
    public void HideChat(bool disable = true)
    {
        if (IsVisible)
        {
            Hide();
            Animator.Play("Hide");
        }

        ChatEnabled = !disable;
    }

    public void EnableChat()
    {
        ChatEnabled = true;
    }

    /// <summary>
    /// The callback receives the donated amount from OnDonateCardsSuccess, which also checks the
    /// donate-cards achievement.
    /// </summary>
    public void MakeDonation(string requesterUid, int amountToDonate, Action<int> successCallback)
    {
        donateSuccessCallback = successCallback;
        PersistentSingleton<ClanManager>.instance.DonateCardsToClanMember(requesterUid, amountToDonate, OnDonateCardsSuccess, OnDonateCardsFail);
    }

    /// <summary>
    /// Only failure is reported here, because the success handler is empty. Join-request panels are
    /// removed by the GlobalMessage accept and reject handlers further down.
    /// </summary>
    public void AcceptJoinRequest(string requesterUid)
    {
        PersistentSingleton<ClanManager>.instance.AcceptInviteRequest(requesterUid, OnAcceptInviteRequestSuccess, OnAcceptInviteRequestFail);
    }

    public void RejectJoinRequest(string requesterUid)
    {
        PersistentSingleton<ClanManager>.instance.RejectInviteRequest(requesterUid, OnRejectInviteRequestSuccess, OnRejectInviteRequestFail);
    }

    /// <summary>
    /// The ban source is the user's ChatBanned record, active only while its date is later than the
    /// local DateTime.Now. Otherwise IsChatBanned becomes false, which through its setter
    /// re-enables the send button.
    /// </summary>
    public bool CheckBanStatus()
    {
        var data = User.LocalUser.ChatBanned;
        if (data != null && data.date > DateTime.Now)
        {
            IsChatBanned = true;
            banTimer.Refresh(data);
            return true;
        }

        IsChatBanned = false;
        return false;
    }
    
    /// <summary>
    /// Sorts the channel's panels by send time and sets each sibling index to match, so the layout
    /// follows. Only the newest panel keeps the bottom bar. Example: times 5, 2, 9 become 2, 5, 9,
    /// and the 9 panel becomes lastPanel. An empty list leaves lastPanel unchanged.
    /// </summary>
    public void SortChat(MessageChannelType channel)
    {
        var panels = (channel == MessageChannelType.Global) ? globalMessagePanels : clanMessagePanels;
        panels.Sort((a, b) => a.Message.SendTime.CompareTo(b.Message.SendTime));

        for (int i = 0; i < panels.Count; ++i)
        {
            panels[i].transform.SetSiblingIndex(i);
            panels[i].UpdateBottomBar(i >= panels.Count - 1);
            if (i >= panels.Count - 1)
            {
                lastPanel = panels[i];
            }
        }
    }
    #endregion

    #region Clan Maintanence
    /// <summary>
    /// Chains straight into the clan history load. isRequestPending stays true until that load's
    /// callback runs.
    /// </summary>
    private void OnInitializeLocalUserClanSuccess(ClanData data)
    {
        PersistentSingleton<InGameChatManager>.instance.LoadClanChatHistory(RecreateClanChat, OnClanChatHistoryLoadFail);
    }

    /// <summary>
    /// Clears the pending flag so the throbber can end, then shows a localized error.
    /// </summary>
    private void OnInitializeLocalUserClanFail()
    {
        isRequestPending = false;
        string message = Foundation.LocalizationService.Instance.Get("CLANS_INITIALIZE_FAIL");
        FloatingText.instance.Show(message, Color.red);
    }

    /// <summary>
    /// Recomputes CanRequestDonate now that the local user has an active request.
    /// </summary>
    private void OnRequestForCardsDonationSuccess()
    {
        CheckDonationStatus();
    }

    private void OnRequestForCardsDonationFail()
    {
        string message = Foundation.LocalizationService.Instance.Get("CLANS_DONATE_REQUEST_FAIL");
        FloatingText.instance.Show(message, Color.red);
    }

    /// <summary>
    /// The callback fires at most once per MakeDonation. The achievement check runs even when no
    /// callback was given.
    /// </summary>
    private void OnDonateCardsSuccess(int amount)
    {
        if (donateSuccessCallback != null)
        {
            donateSuccessCallback(amount);
            donateSuccessCallback = null;
        }

        PersistentSingleton<AchievementManager>.instance.CheckAchievement(Core.Enums.AchievementType.DonateCards);
    }

    private void OnDonateCardsFail()
    {
        string message = Foundation.LocalizationService.Instance.Get("CLANS_DONATE_FAIL");
        FloatingText.instance.Show(message, Color.red);
    }

    private void OnAcceptInviteRequestSuccess()
    {
    }

    private void OnAcceptInviteRequestFail()
    {
        string message = Foundation.LocalizationService.Instance.Get("CLANS_REQUEST_ACCEPT_FAIL");
        FloatingText.instance.Show(message, Color.red);
    }

    private void OnRejectInviteRequestSuccess()
    {
    }

    private void OnRejectInviteRequestFail()
    {
        string message = Foundation.LocalizationService.Instance.Get("CLANS_REQUEST_REJECT_FAIL");
        FloatingText.instance.Show(message, Color.red);
    }
    #endregion

    #region Message Management
    /// <summary>
    /// Event handler for a new message. It adds the new panel, removes the panel of removedData
    /// when one is supplied, and scrolls both views to the bottom.
    /// </summary>
    private void ShowMessageInChat(MessageChannelType channel, MessageData data, MessageData removedData, bool refreshIndicators)
    {
        AddMessagePanel(channel, data, refreshIndicators);
        RemoveMessagePanel(channel, removedData);
        ScrollToBottom();
    }

    /// <summary>
    /// Overload used while rebuilding history. Callers pass false for scrolling and scroll once
    /// after the loop.
    /// </summary>
    private void ShowMessageInChat(MessageChannelType channel, MessageData data, MessageData removedData, bool refreshIndicators, bool scrollToBotom)
    {
        AddMessagePanel(channel, data, refreshIndicators);
        RemoveMessagePanel(channel, removedData);

        if (scrollToBotom)
        {
            ScrollToBottom();
        }
    }

    /// <summary>
    /// Edited messages arrive as removals plus new versions. New panels are appended at the end, so
    /// SortChat moves them back to their send-time position.
    /// </summary>
    private void UpdateMessagesInChat(MessageChannelType channel, MessageData[] newMessages, MessageData[] removedData)
    {
        foreach (var data in removedData)
        {
            RemoveMessagePanel(channel, data);
        }

        foreach (var data in newMessages)
        {
            AddMessagePanel(channel, data, false, true);
        }

        SortChat(channel);
    }

    /// <summary>
    /// Panels are found by reference, so removedData must be the same instances that were shown.
    /// </summary>
    private void DeleteMessagesFromChat(MessageChannelType channel, MessageData[] removedData)
    {
        foreach (var data in removedData)
        {
            RemoveMessagePanel(channel, data);
        }
    }

    /// <summary>
    /// Keeps one donate-request panel per requester. An older one matched by uid is dropped from
    /// both lists and destroyed before the new panel is appended.
    /// </summary>
    private void ShowDonateRequestInChat(string requesterUid, MessageData data, bool refreshIndicators)
    {
        var oldPanel = FindCardRequestPanel(requesterUid, data);
        if (oldPanel != null)
        {
            clanRequestsPanels.Remove(oldPanel);
            clanMessagePanels.Remove(oldPanel);
            Destroy(oldPanel.gameObject);
        }

        AddCardDonateRequestPanel(data, refreshIndicators);
        HasRequests = clanRequestsPanels.Count > 0;
        // currentRequestIndex is not moved. Example: index 3 with a fourth request now present
        // gives IsLastRequest true, because 3 equals 4 - 1.
        IsLastRequest = currentRequestIndex == clanRequestsPanels.Count - 1;
        IsFirstRequest = currentRequestIndex == 0;
        ScrollToBottom();
    }

    /// <summary>
    /// Rebuild overload that appends without looking for an existing panel of the same requester.
    /// </summary>
    private void ShowDonateRequestInChat(MessageData data, bool refreshIndicators, bool scrollToBotom)
    {
        AddCardDonateRequestPanel(data, refreshIndicators);
        HasRequests = clanRequestsPanels.Count > 0;
        IsLastRequest = currentRequestIndex == clanRequestsPanels.Count - 1;
        IsFirstRequest = currentRequestIndex == 0;

        if (scrollToBotom)
        {
            ScrollToBottom();
        }
    }

    /// <summary>
    /// Updates the matching panel in place. If no panel matches, nothing is created and only
    /// donation status is recomputed.
    /// </summary>
    private void UpdateDonateRequestInChat(string requesterUid, MessageData data, bool refreshIndicators)
    {
        var panel = FindCardRequestPanel(requesterUid, data);
        if (panel != null)
        {
            panel.UpdatePanel(this, data);
        }

        CheckDonationStatus();
    }

    /// <summary>
    /// Event handler for a join request. It appends the panel, refreshes the request flags and
    /// scrolls to the bottom.
    /// </summary>
    private void ShowJoinClanRequestInChat(MessageData data, bool refreshIndicators)
    {
        AddClanJoinRequestPanel(data, refreshIndicators);
        HasRequests = clanRequestsPanels.Count > 0;
        IsLastRequest = currentRequestIndex == clanRequestsPanels.Count - 1;
        IsFirstRequest = currentRequestIndex == 0;
        ScrollToBottom();
    }

    /// <summary>
    /// Rebuild overload of the join-request handler, scrolling only when asked.
    /// </summary>
    private void ShowJoinClanRequestInChat(MessageData data, bool refreshIndicators, bool scrollToBotom)
    {
        AddClanJoinRequestPanel(data, refreshIndicators);
        HasRequests = clanRequestsPanels.Count > 0;
        IsLastRequest = currentRequestIndex == clanRequestsPanels.Count - 1;
        IsFirstRequest = currentRequestIndex == 0;

        if (scrollToBotom)
        {
            ScrollToBottom();
        }
    }
    #endregion

    #region Utility Methods
    /// <summary>
    /// Returns the first help-request panel whose requester uid matches, or null. A data object
    /// with null Content matches nothing.
    /// </summary>
    private GUIMessagePanel FindCardRequestPanel(string requesterUid, MessageData data)
    {
        var panel = clanRequestsPanels.FirstOrDefault(p => p.ContentData != null
            && p.ContentData.ContentType == MessageContentType.HelpRequest
            && p.ContentData is GUIMessageContentDataHelpRequest && data.Content != null
            && ((p.ContentData as GUIMessageContentDataHelpRequest).RequesterUid == requesterUid));

        return panel;
    }

    /// <summary>
    /// Returns the first join-request panel for the uid, or null. A null or empty uid always yields
    /// null.
    /// </summary>
    private GUIMessagePanel FindClanJoinRequestPanel(string requesterUid)
    {
        var panel = clanRequestsPanels.FirstOrDefault(p => p.ContentData != null
            && p.ContentData.ContentType == MessageContentType.ClanRequest
            && p.ContentData is GUIMessageContentDataClanRequest && requesterUid.IsNotNullOrEmpty()
            && ((p.ContentData as GUIMessageContentDataClanRequest).RequesterUid == requesterUid));

        return panel;
    }

    /// <summary>
    /// Collects every join-request panel and then every help-request panel of the member. The list
    /// is empty when none match or the uid is null or empty.
    /// </summary>
    private List<GUIMessagePanel> FindMemberRequestPanels(string memberUid)
    {
        List<GUIMessagePanel> panels = new List<GUIMessagePanel>();

        var requestPanels = clanRequestsPanels.Where(p => p.ContentData != null
            && p.ContentData.ContentType == MessageContentType.ClanRequest
            && p.ContentData is GUIMessageContentDataClanRequest && memberUid.IsNotNullOrEmpty()
            && ((p.ContentData as GUIMessageContentDataClanRequest).RequesterUid == memberUid));

        var supportPanels = clanRequestsPanels.Where(p => p.ContentData != null
            && p.ContentData.ContentType == MessageContentType.HelpRequest
            && p.ContentData is GUIMessageContentDataHelpRequest  && memberUid.IsNotNullOrEmpty()
            && ((p.ContentData as GUIMessageContentDataHelpRequest).RequesterUid == memberUid));

        panels.AddRange(requestPanels);
        panels.AddRange(supportPanels);

        return panels;
    }

    /// <summary>
    /// Instantiates the chat panel prefab through AssetPool under the channel's container. It
    /// returns null for a channel with no container, and callers then skip the message.
    /// </summary>
    private GUIMessagePanel CreateMessagePanel(MessageChannelType channel)
    {
        GameObject prefab = GUIBuild.instance.AssetList.GetPrefab("ChatMessagePanel");
        RectTransform locationParent = GetChannelParent(channel);
        if (locationParent == null)
        {
            return null;
        }

        GameObject messageObject = AssetPool.LoadPrefabInstanceForGUI(prefab, AssetType.ChatMessagePanel, Vector3.zero, Quaternion.identity, locationParent);
        return messageObject.GetComponent<GUIMessagePanel>();
    }

    /// <summary>
    /// Only the clan and global channels have containers. Any other value gets null.
    /// </summary>
    private RectTransform GetChannelParent(MessageChannelType channel)
    {
        switch (channel)
        {
            case MessageChannelType.Clan:
                return clanMessagesParent;
            case MessageChannelType.Global:
                return globalMessagesParent;
            default:
                return null;
        }
    }

    /// <summary>
    /// Counts a message as unread only when its channel is not on screen. While hidden, every
    /// channel counts. While visible on Global, a clan message raises NewClanMessagesCount by one
    /// and a global message changes nothing.
    /// </summary>
    private void UpdateIndicators(MessageChannelType channel)
    {
        bool incrementIndicator = true;
        if (IsVisible)
        {
            incrementIndicator = channel != PersistentSingleton<InGameChatManager>.instance.CurrentChannel;
        }

        if (channel == MessageChannelType.Clan && incrementIndicator)
        {
            ++NewClanMessagesCount;
        }
        else if (channel == MessageChannelType.Global && incrementIndicator)
        {
            ++NewGlobalMessagesCount;
        }

        UpdateDataBindings();
    }

    /// <summary>
    /// Resets only the given channel's count, but the derived bindings are refreshed in every case.
    /// </summary>
    private void ClearIndicators(MessageChannelType channel)
    {
        if (channel == MessageChannelType.Clan)
        {
            NewClanMessagesCount = 0;
        }
        else if (channel == MessageChannelType.Global)
        {
            NewGlobalMessagesCount = 0;
        }

        UpdateDataBindings();
    }

    /// <summary>
    /// Derives every badge from the two counts. For example, 2 clan and 3 global give
    /// NewMessagesCount 5 and HasUnreadMessages true, and the general badge shows only while the
    /// window is hidden.
    /// </summary>
    private void UpdateDataBindings()
    {
        HasUnreadGlobalMessages = NewGlobalMessagesCount != 0;
        HasUnreadClanMessages = NewClanMessagesCount != 0;
        NewMessagesCount = NewClanMessagesCount + NewGlobalMessagesCount;
        HasUnreadMessages = NewMessagesCount != 0;
        ShowGeneralIndicator = !IsVisible && HasUnreadMessages;
    }
    #endregion

    #region Chat Management
    /// <summary>
    /// Login success callback, also used by ShowChat. It builds one panel per stored global message
    /// without counting them as unread or scrolling, then marks history loaded, releases the
    /// throbber and scrolls once.
    /// </summary>
    private void RecreateGlobalChat()
    {
        foreach (var data in PersistentSingleton<InGameChatManager>.instance.GlobalMessagesData)
        {
            ShowMessageInChat(MessageChannelType.Global, data, null, false, false);
        }

        ClearIndicators(MessageChannelType.Global);
        PersistentSingleton<InGameChatManager>.instance.globalChatLoaded = true;
        isRequestPending = false;
        ScrollToBottom();
        chatRecreated = true;
    }

    /// <summary>
    /// Merges clan messages, card requests and join requests into one list so panels are created in
    /// a single chronological pass. Content type picks the kind of panel.
    /// </summary>
    private void RecreateClanChat()
    {
        List<MessageData> allClanData = new List<MessageData>();
        foreach (var data in PersistentSingleton<InGameChatManager>.instance.ClanMessagesData)
        {
            allClanData.Add(data);
        }
        foreach (var data in PersistentSingleton<InGameChatManager>.instance.CardRequests)
        {
            allClanData.Add(data);
        }

        foreach (var data in PersistentSingleton<InGameChatManager>.instance.ClanJoinRequests)
        {
            allClanData.Add(data);
        }

        // Sorting before creation matters because panels are appended in creation order and
        // sibling order follows it.
        allClanData.Sort((a, b) => a.SendTime.CompareTo(b.SendTime));

        foreach (var data in allClanData)
        {
            // Content of any other type matches neither check and gets no panel.
            if (data.Content != null)
            {
                if (data.Content is MessageContentDataHelpRequest)
                {
                    ShowDonateRequestInChat(data, false, false);
                }
                else if (data.Content is MessageContentDataClanRequest)
                {
                    ShowJoinClanRequestInChat(data, false, false);
                }
            }
            else
            {
                ShowMessageInChat(MessageChannelType.Clan, data, null, false, false);
            }
        }

        ClearIndicators(MessageChannelType.Clan);
        // Sorted so the previous and next buttons step through requests in send order.
        clanRequestsPanels.Sort((a,b) => a.Message.SendTime.CompareTo(b.Message.SendTime));

        allClanData = null;
        PersistentSingleton<InGameChatManager>.instance.clanChatLoaded = true;
        isRequestPending = false;
        // Example: 3 requests give index 3, so both IsLastRequest (3 against 2) and IsFirstRequest
        // are false, and the first Previous click clamps to 2.
        currentRequestIndex = clanRequestsPanels.Count;
        HasRequests = clanRequestsPanels.Count > 0;
        IsLastRequest = currentRequestIndex == clanRequestsPanels.Count - 1;
        IsFirstRequest = currentRequestIndex == 0;
        ScrollToBottom();

        // The loaded flags are now set, so this call passes both load checks and switches to the
        // clan tab.
        OnClanButtonClick();
    }

    /// <summary>
    /// Clears the pending flag and shows a localized error. globalChatLoaded stays false, so the
    /// next open tries the login again.
    /// </summary>
    private void OnGlobalChatHistoryLoadFail()
    {
        isRequestPending = false;
        string message = Foundation.LocalizationService.Instance.Get("CHAT_FAILED_TO_LOAD_GLOBAL");
        FloatingText.instance.Show(message, Color.red);
    }

    /// <summary>
    /// Same as the global failure. clanChatLoaded stays false, so the next clan tab click loads the
    /// history again.
    /// </summary>
    private void OnClanChatHistoryLoadFail()
    {
        isRequestPending = false;
        string message = Foundation.LocalizationService.Instance.Get("CHAT_FAILED_TO_LOAD_CLAN");
        FloatingText.instance.Show(message, Color.red);
    }

    /// <summary>
    /// An empty selection is ignored. Otherwise the card name is reduced to its base code name and
    /// given the "_cCard" suffix before the donation request is sent.
    /// </summary>
    private void OnCardToDonateSelected(string cardCodeName)
    {
        if(cardCodeName.IsNullOrEmpty())
        {
            return;
        }

        string card = Card.CardToBaseCodeName(cardCodeName);
        card += "_cCard";
        PersistentSingleton<ClanManager>.instance.RequestForCardsDonation(card, OnRequestForCardsDonationSuccess, OnRequestForCardsDonationFail);
    }

    /// <summary>
    /// Null data or a channel without a container adds nothing. The new panel takes the bottom bar
    /// from lastPanel and is stored in the clan list for Clan or in the global list for any other
    /// channel.
    /// </summary>
    private void AddMessagePanel(MessageChannelType channel, MessageData data, bool refreshIndicators, bool isEdited = false)
    {
        if (data == null)
        {
            return;
        }

        var panel = CreateMessagePanel(channel);
        if (panel == null)
        {
            return;
        }

        panel.UpdatePanel(this, data, true);

        if (lastPanel != null)
        {
            lastPanel.UpdateBottomBar(false);
        }

        lastPanel = panel;

        if (channel == MessageChannelType.Clan)
        {
            clanMessagePanels.Add(panel);
        }
        else
        {
            globalMessagePanels.Add(panel);
        }

        if (refreshIndicators)
        {
            UpdateIndicators(channel);
        }
    }

    /// <summary>
    /// Searches only this channel's list by reference identity, so the request list is not touched.
    /// Data that isn't found is a no-op.
    /// </summary>
    private void RemoveMessagePanel(MessageChannelType channel, MessageData data)
    {
        if (data == null)
        {
            return;
        }

        var panels = (channel == MessageChannelType.Global) ? globalMessagePanels : clanMessagePanels;
        var panel = panels.FirstOrDefault(p => ReferenceEquals(p.Message, data));

        if (panel != null)
        {
            panels.Remove(panel);
            Destroy(panel.gameObject);
        }
    }

    /// <summary>
    /// Request panels join both clan lists, and every removal path must take them out of both.
    /// </summary>
    private void AddCardDonateRequestPanel(MessageData data, bool refreshIndicators)
    {
        var panel = CreateMessagePanel(MessageChannelType.Clan);
        if (panel == null)
        {
            return;
        }

        panel.UpdatePanel(this, data, true);

        if (lastPanel != null)
        {
            lastPanel.UpdateBottomBar(false);
        }

        lastPanel = panel;

        clanMessagePanels.Add(panel);
        clanRequestsPanels.Add(panel);

        if (refreshIndicators)
        {
            UpdateIndicators(MessageChannelType.Clan);
        }
    }

    /// <summary>
    /// Same steps as AddCardDonateRequestPanel, for join requests.
    /// </summary>
    private void AddClanJoinRequestPanel(MessageData data, bool refreshIndicators)
    {
        var panel = CreateMessagePanel(MessageChannelType.Clan);
        if (panel == null)
        {
            return;
        }

        panel.UpdatePanel(this, data, true);

        if (lastPanel != null)
        {
            lastPanel.UpdateBottomBar(false);
        }

        lastPanel = panel;

        clanMessagePanels.Add(panel);
        clanRequestsPanels.Add(panel);

        if (refreshIndicators)
        {
            UpdateIndicators(MessageChannelType.Clan);
        }
    }

    /// <summary>
    /// Endless loop, stopped in OnDestroy. Each pass updates the age shown on every panel in both
    /// channels.
    /// </summary>
    private IEnumerator RefreshMessagesAge()
    {
        while (true)
        {
            yield return new WaitForSeconds(AGE_REFRESH_DELAY);

            foreach (var panel in globalMessagePanels)
            {
                panel.UpdateMessageAge();
            }

            foreach (var panel in clanMessagePanels)
            {
                panel.UpdateMessageAge();
            }
        }
    }

    /// <summary>
    /// Lifts the spam-filter ban first, then re-evaluates the user-record ban. CheckBanStatus
    /// already sets IsChatBanned, and the assignment repeats its result.
    /// </summary>
    private void OnChatBanTimerFinish()
    {
        antiSpamFilter.IsBanned = false;
        IsChatBanned = CheckBanStatus();
    }
    #endregion

    #region Scrolling
    /// <summary>
    /// Starts a new untracked coroutine on every call, including once per incoming message.
    /// </summary>
    private void ScrollToBottom()
    {
        StartCoroutine(MoveChatToBottom());
    }

    /// <summary>
    /// The target offset is the summed height of the children up to and including the target. For
    /// example, heights 40, 60 and 50 with the second as target give 100. Without a match, all
    /// heights are summed.
    /// </summary>
    private void ScrollToPanel(RectTransform panelTransform, MessageChannelType channel)
    {
        RectTransform channelParent = (channel == MessageChannelType.Clan) ? clanMessagesParent : globalMessagesParent;
        float newYPos = 0.0f;

        foreach (RectTransform childTransform in channelParent)
        {
            newYPos += childTransform.rect.height;
            if (childTransform == panelTransform)
            {
                break;
            }
        }

        if (scrollingCoroutine != null)
        {
            StopCoroutine(scrollingCoroutine);
        }

        scrollingCoroutine = StartCoroutine(ScrollChatToPosition(channelParent, newYPos));
    }

    /// <summary>
    /// Waits one frame so the layout includes newly added panels before snapping. A normalized
    /// position of (0, 0) is the bottom of a ScrollRect. Both views are snapped whatever the
    /// channel.
    /// </summary>
    private IEnumerator MoveChatToBottom()
    {
        yield return null;

        globalMessagesScroll.normalizedPosition = new Vector2(0, 0);
        clanMessagesScroll.normalizedPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// Moves only y, from the current anchoredPosition to newYPos. Vector2.Lerp clamps its factor,
    /// so the last frame lands exactly on target. Example: with a deltaTime of 0.2 the factors are
    /// 0.4, 0.8, then 1.2 clamped to 1.
    /// </summary>
    private IEnumerator ScrollChatToPosition(RectTransform channelParent, float newYPos)
    {
        float scrollTimeFactor = 0.0f;
        float currentScrollTime = 0.0f;
        Vector2 startPos = channelParent.anchoredPosition;
        Vector2 targetPos = new Vector2(channelParent.anchoredPosition.x, newYPos);
        while (scrollTimeFactor < 1.0f)
        {
            currentScrollTime += Time.deltaTime;
            scrollTimeFactor = currentScrollTime / SCROLL_TIME;
            channelParent.anchoredPosition = Vector2.Lerp(startPos, targetPos, scrollTimeFactor);
            yield return null;
        }
    }

    /// <summary>
    /// Indexes directly, so callers must pass a clamped, in-range index.
    /// </summary>
    private RectTransform GetRequestPanel(int index)
    {
        return clanRequestsPanels[index].transform as RectTransform;
    }
    #endregion

    #region Events Methods
    /// <summary>
    /// A removed member loses every join and help-request panel, taken from both lists and
    /// destroyed.
    /// </summary>
    private void ClearMemberRequests(string memberUid)
    {
        var panels = FindMemberRequestPanels(memberUid);
        foreach (var panel in panels)
        {
            clanRequestsPanels.Remove(panel);
            clanMessagePanels.Remove(panel);
            Destroy(panel.gameObject);
        }
    }

    /// <summary>
    /// Marks clan history unloaded so the next clan click reloads it, and disables the clan tab
    /// button. It replaces both lists, destroys every child of the clan container and falls back to
    /// the global tab.
    /// </summary>
    private void ResetClanChat()
    {
        PersistentSingleton<InGameChatManager>.instance.clanChatLoaded = false;
        IsClanChatAvilable = false;
        clanMessagePanels = new List<GUIMessagePanel>();
        clanRequestsPanels = new List<GUIMessagePanel>();

        foreach (RectTransform child in clanMessagesParent)
        {
            Destroy(child.gameObject);
        }

        OnGlobalButtonClick();
    }

    /// <summary>
    /// Ignored unless the clan tab is available and its history is loaded, since request panels
    /// exist only then.
    /// </summary>
    private void OnAccewptedMemberRequest(string memberUid)
    {
        if (IsClanChatAvilable == false || PersistentSingleton<InGameChatManager>.instance.clanChatLoaded == false)
        {
            return;
        }

        RemoveClanJoinRequestPanel(memberUid);
    }

    /// <summary>
    /// Same guard as the accept handler.
    /// </summary>
    private void OnRejectedMemberRequest(string memberUid)
    {
        if (IsClanChatAvilable == false || PersistentSingleton<InGameChatManager>.instance.clanChatLoaded == false)
        {
            return;
        }

        RemoveClanJoinRequestPanel(memberUid);
    }

    /// <summary>
    /// The uid is dropped from the local clan's memberRequests only when a matching panel existed.
    /// </summary>
    private void RemoveClanJoinRequestPanel(string memberUid)
    {
        var joinPanel = FindClanJoinRequestPanel(memberUid);

        if (joinPanel != null)
        {
            clanRequestsPanels.Remove(joinPanel);
            clanMessagePanels.Remove(joinPanel);
            Destroy(joinPanel.gameObject);
            User.LocalUser.CurrentClan.memberRequests.Remove(memberUid);
        }
    }

    /// <summary>
    /// False outside the clan tab, and true when the local user has no request record. An active
    /// request, meaning cards still missing and a finish time after TimeManager.CurrentTime, gives
    /// false. Otherwise it is true only once requestAvailableDate is before DateTime.Now. Example:
    /// 3 of 10 received with a finish time still ahead gives false.
    /// </summary>
    private void CheckDonationStatus()
    {
        if (ClanTabOpened == true)
        {
            bool tempCanRequestDonate = false;
            bool hasAvailableCardRequest = true;

            ClanCardRequestData data;
            if (PersistentSingleton<ClanManager>.instance.LocalUserClan.cardRequests.TryGetValue(User.LocalUser.UserId, out data))
            {
                tempCanRequestDonate = data.receivedCards < data.requiredCards && data.requestFinishDate > TimeManager.CurrentTime;

                if(tempCanRequestDonate == false)
                {
                    if(data.requestAvailableDate >= DateTime.Now)
                    {
                        hasAvailableCardRequest = false;
                    }
                    else
                    {
                        hasAvailableCardRequest = true;
                    }
                }
                else
                {
                    hasAvailableCardRequest = false;
                }

                CanRequestDonate = hasAvailableCardRequest;
            }
            else
            {
                CanRequestDonate = true;
            }
        }
        else
        {
            CanRequestDonate = false;
        }
    }
    #endregion

    #region Key Generators
    /// <summary>
    /// Adds a text-key provider for the donate-request button, whose key depends on which tab is
    /// open.
    /// </summary>
    public override void SetupKeyGenerators()
    {
        base.SetupKeyGenerators();
        keyGenerators.Add("FT_GUIBuildInGameChat_DonateRequestButton", HandleDonateRequestInactiveClick);
    }

    /// <summary>
    /// In the clan tab an inactive button means a request was already sent. Elsewhere it means the
    /// clan tab isn't open.
    /// </summary>
    private string HandleDonateRequestInactiveClick()
    {
        if (ClanTabOpened)
        {
            return "FT_DONATE_REQUEST_ALREADY_SENT";
        }
        else
        {
            return "FT_DONATE_REQUEST_NOT_IN_CLAN_TAB";
        }
    }
    #endregion

    /// <summary>
    /// Sets the default touch keyboard type for the input field when the object wakes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        inputText.keyboardType = TouchScreenKeyboardType.Default;
    }

    /// <summary>
    /// Re-runs UpdatePanel with each panel's own message. Any channel other than Global uses the
    /// clan list.
    /// </summary>
    private void RefreshMessagePanels(MessageChannelType channel)
    {
        List<GUIMessagePanel> panels = null;

        if (channel == MessageChannelType.Global)
        {
            panels = globalMessagePanels;
        }
        else
        {
            panels = clanMessagePanels;
        }

        foreach (var panel in panels)
        {
            panel.UpdatePanel(this, panel.Message);
        }
    }

    #region Data Bindings

    /// <summary>
    /// Backing fields for the bound properties below. Each setter stores the value and calls
    /// NotifyProperty with the property's name, even when the value has not changed.
    /// </summary>
    private uint newGlobalMessagesCount = 0;
    private bool hasUnreadGlobalMessages = false;
    private uint newClanMessagesCount = 0;
    private bool hasUnreadClanMessages = false;
    private bool hasUnreadMessages = false;
    private uint newMessagesCount = 0;
    private bool clanTabOpened = false;
    private bool showGeneralIndicator = false;
    private bool hideShowButtonVisibility = false;
    private bool chatEnabled = false;
    private bool isClanChatAvilable = false;
    private bool hasRequests = false;
    private bool isLastRequest = false;
    private bool isFirstRequest = false;
    private bool blockInput = false;
    private bool canRequestDonate = false;
    private bool isChatBanned = false;
    private bool sendButtonActive = false;

    public uint NewGlobalMessagesCount
    {
        get { return newGlobalMessagesCount; }
        set
        {
            newGlobalMessagesCount = value;
            NotifyProperty("NewGlobalMessagesCount", NewGlobalMessagesCount);
        }
    }
    public bool HasUnreadGlobalMessages
    {
        get { return hasUnreadGlobalMessages; }
        set
        {
            hasUnreadGlobalMessages = value;
            NotifyProperty("HasUnreadGlobalMessages", HasUnreadGlobalMessages);
        }
    }
    public uint NewClanMessagesCount
    {
        get { return newClanMessagesCount; }
        set
        {
            newClanMessagesCount = value;
            NotifyProperty("NewClanMessagesCount", NewClanMessagesCount);
        }
    }
    public bool HasUnreadClanMessages
    {
        get { return hasUnreadClanMessages; }
        set
        {
            hasUnreadClanMessages = value;
            NotifyProperty("HasUnreadClanMessages", HasUnreadClanMessages);
        }
    }
    public bool HasUnreadMessages
    {
        get { return hasUnreadMessages; }
        set
        {
            hasUnreadMessages = value;
            NotifyProperty("HasUnreadMessages", HasUnreadMessages);
        }
    }
    public uint NewMessagesCount
    {
        get { return newMessagesCount; }
        set
        {
            newMessagesCount = value;
            NotifyProperty("NewMessagesCount", NewMessagesCount);
        }
    }
    /// <summary>
    /// The setter recomputes CanRequestDonate when set to true and clears it when set to false,
    /// before notifying.
    /// </summary>
    public bool ClanTabOpened
    {
        get { return clanTabOpened; }
        set 
        {
            clanTabOpened = value;
            if(clanTabOpened == true)
            {
                CheckDonationStatus();
            }
            else
            {
                CanRequestDonate = false;
            }
            NotifyProperty("ClanTabOpened", ClanTabOpened);
        }
    }
    public bool ShowGeneralIndicator
    {
        get { return showGeneralIndicator; }
        set
        {
            showGeneralIndicator = value;
            NotifyProperty("ShowGeneralIndicator", ShowGeneralIndicator);
        }
    }
    public bool HideShowButtonVisibility
    {
        get { return hideShowButtonVisibility; }
        set
        {
            hideShowButtonVisibility = value;
            NotifyProperty("HideShowButtonVisibility", HideShowButtonVisibility);
        }
    }
    /// <summary>
    /// Keeps BlockInput the inverse of ChatEnabled.
    /// </summary>
    public bool ChatEnabled
    {
        get { return chatEnabled; }
        set
        {
            chatEnabled = value;
            BlockInput = !chatEnabled;
            NotifyProperty("ChatEnabled", ChatEnabled);
        }
    }
    /// <summary>
    /// Also sets the clan tab button's interactivity, so tabsGroup must already be assigned.
    /// </summary>
    public bool IsClanChatAvilable
    {
        get { return isClanChatAvilable; }
        set
        {
            isClanChatAvilable = value;
            tabsGroup.buttons[1].SetInteractable(isClanChatAvilable);
            NotifyProperty("IsClanChatAvilable", IsClanChatAvilable);
        }
    }
    public bool HasRequests
    {
        get { return hasRequests; }
        set
        {
            hasRequests = value;
            NotifyProperty("HasRequests", HasRequests);
        }
    }
    public bool IsLastRequest
    {
        get { return isLastRequest; }
        set
        {
            isLastRequest = value;
            NotifyProperty("IsLastRequest", IsLastRequest);
        }
    }
    public bool IsFirstRequest
    {
        get { return isFirstRequest; }
        set
        {
            isFirstRequest = value;
            NotifyProperty("IsFirstRequest", IsFirstRequest);
        }
    }
    public bool BlockInput
    {
        get { return blockInput; }
        set
        {
            blockInput = value;
            NotifyProperty("BlockInput", BlockInput);
        }
    }
    public bool CanRequestDonate
    {
        get { return canRequestDonate; }
        set
        {
            canRequestDonate = value;
            NotifyProperty("CanRequestDonate", CanRequestDonate);
        }
    }
    /// <summary>
    /// Keeps SendButtonActive the inverse of the ban flag.
    /// </summary>
    public bool IsChatBanned
    {
        get { return isChatBanned; }
        set
        {
            isChatBanned = value;
            SendButtonActive = !IsChatBanned;
            NotifyProperty("IsChatBanned", IsChatBanned);
        }
    }
    public bool SendButtonActive
    {
        get { return sendButtonActive; }
        set
        {
            sendButtonActive = value;
            NotifyProperty("SendButtonActive", SendButtonActive);
        }
    }
    #endregion
}
