/*
 * Keeps two bounded buffers of chat messages, one for the global channel and one for the clan
 * channel, and raises its own events so the chat UI can add, replace or drop rows. Messages arrive
 * from backend send callbacks, from history loads and from static GlobalMessage events. Each
 * incoming ChatMessage's text is split on STACKED_MESSAGE_SEPARATOR into several MessageData
 * entries that share one message id, so adding, updating and deleting all match on that id. Live
 * events for a channel are ignored while its loaded flag is false. A history request stores one
 * pending success/fail callback pair, and the first success or failure handler to run afterwards
 * uses it and clears it.
 */
using Core.Chat;
using Core.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InGameChatManager : PersistentSingleton<InGameChatManager>
{
    /// <summary>
    /// Marker that splits one ChatMessage text into several entries. For example, "hi[*split*]gg"
    /// becomes two MessageData with the same message id and timestamp.
    /// </summary>
    public const string STACKED_MESSAGE_SEPARATOR = "[*split*]";

    /// <summary>
    /// Gates for the GlobalMessage handlers: while false, received and deleted messages for that
    /// channel are dropped. clanChatLoaded also gates donate and join-request events.
    /// </summary>
    public bool globalChatLoaded = false;
    public bool clanChatLoaded = false;

    /// <summary>
    /// Number of messages asked for when loading clan history. It is passed to ReciveClanMessage
    /// together with an offset of 0.
    /// </summary>
    [SerializeField]
    private int historyMessagesCount;
    /// <summary>
    /// Upper bound on the size of each channel queue, enforced by HandleNewMessage.
    /// </summary>
    [SerializeField]
    private int messagesLimit;

    private MessageChannelType currentChannel;
    /// <summary>
    /// Per-channel message buffers, oldest entry at the head. Delete, update and clan-clear replace
    /// these queues with new instances, so a reference taken earlier through the properties can go
    /// stale.
    /// </summary>
    private Queue<MessageData> globalMessagesData;
    private Queue<MessageData> clanMessagesData;

    /// <summary>
    /// Clan card-donation requests and join requests built from ClanManager data when clan history
    /// loads. Live request events only raise events and do not add to these lists.
    /// </summary>
    private List<MessageData> cardRequests;
    private List<MessageData> clanJoinRequests;

    public delegate void ChatMessageDeletedEvent(MessageChannelType channel, MessageData[] removedData);
    public delegate void ChatMessageReceivedEvent(MessageChannelType channel, MessageData newMessage, MessageData removedMessage, bool scrollToBottom);
    public delegate void ChatMessageUpdatedEvent(MessageChannelType channel, MessageData[] newMessages, MessageData[] removedMessages);

    public event ChatMessageReceivedEvent onNewMessageReceived;
    public event ChatMessageUpdatedEvent onMessageUpdated;
    public event ChatMessageDeletedEvent onMessageDeleted;
    public event Action<string, MessageData, bool> onDonateRequestReceived;
    public event Action<string, MessageData, bool> onDonateRequestUpdated;
    public event Action<MessageData, bool> onJoinClanRequestReceived;
    public event Action<string> onClanMemberRemoved;
    public event Action onClanChatCleared;

    /// <summary>
    /// Single pending callback pair shared by every history load. A new load overwrites the
    /// previous pair, and whichever handler runs first clears both.
    /// </summary>
    private Action onLoadHistorySuccess;
    private Action onLoadHistoryFail;

    public MessageChannelType CurrentChannel { get { return currentChannel; } set { currentChannel = value; } }

    public int MessagesLimit { get { return messagesLimit; } }

    public Queue<MessageData> GlobalMessagesData { get { return globalMessagesData; } }
    public Queue<MessageData> ClanMessagesData { get { return clanMessagesData; } }

    public List<MessageData> CardRequests { get { return cardRequests; } }
    public List<MessageData> ClanJoinRequests { get { return clanJoinRequests; } }

    protected override void Awake()
    {
        base.Awake();

        // The constructor argument is only the initial capacity. The size limit is enforced in
        // HandleNewMessage.
        globalMessagesData = new Queue<MessageData>(messagesLimit);
        clanMessagesData = new Queue<MessageData>(messagesLimit);

        cardRequests = new List<MessageData>();
        clanJoinRequests = new List<MessageData>();
    }

    private void Start()
    {
        // Subscribes to static events, so OnDestroy has to detach the same handlers or the static
        // delegates would keep calling a destroyed instance.
        GlobalMessage.onChatMessageReceived += OnMessageReceived;
        GlobalMessage.onChatMessageDeleted += OnMessageDeleted;

        GlobalMessage.onCardsRequestReceived += OnCardsDonateRequestReceived;
        GlobalMessage.onCardsRequestUpdated += OnCardsDonateRequestUpdated;

        GlobalMessage.onClanMemberRequest += OnJoinClanRequestReceived;

        GlobalMessage.onRemovedClanMember += OnClanMemeberRemoved;
        GlobalMessage.onRemovedClan += OnClanRemoved;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GlobalMessage.onChatMessageReceived -= OnMessageReceived;
        GlobalMessage.onChatMessageDeleted -= OnMessageDeleted;

        GlobalMessage.onCardsRequestReceived -= OnCardsDonateRequestReceived;
        GlobalMessage.onCardsRequestUpdated -= OnCardsDonateRequestUpdated;

        GlobalMessage.onClanMemberRequest -= OnJoinClanRequestReceived;

        GlobalMessage.onRemovedClanMember -= OnClanMemeberRemoved;
        GlobalMessage.onRemovedClan -= OnClanRemoved;
    }

    #region PUBLIC
    /// <summary>
    /// Routes the text by currentChannel: clan messages go through SendClanMessage, global messages
    /// through SendRegionMessage with the given region. Any other channel only logs an error.
    /// </summary>
    public void SendChatMessage(string text, int region)
    {
        if (currentChannel == MessageChannelType.Clan)
        {
            PersistentSingleton<BackendServices>.instance.SendClanMessage(text, SendClanMessageSuccessCallback, SendClanMessageFailCallback);
        }
        else if (currentChannel == MessageChannelType.Global)
        {
            PersistentSingleton<BackendServices>.instance.SendRegionMessage(region, text, SendRegionMessageSuccessCallback, SendRegionMessageFailCallback);
        }
        else
        {
            Debug.LogError("[InGameChat] - Send Message Fail!");
        }
    }

    /// <summary>
    /// Starts the backend chat login, with global history loading and OnLoadChatHistoryFail as its
    /// callbacks. The immediate GetGlobalHistorySuccess call with an empty list adds nothing to the
    /// queue. The caller's callbacks are stored after both calls, so they are used by whichever of
    /// GetGlobalHistorySuccess or OnLoadChatHistoryFail runs next.
    /// </summary>
    public void LoginIntoChat(Action successCallback, Action failCallback)
    {
        var audience = (int)Foundation.LocalizationService.Instance.Language.Language;
        PersistentSingleton<BackendServices>.instance.LoginIntoChat(GetGlobalHistorySuccess, OnLoadChatHistoryFail);

        GetGlobalHistorySuccess(new List<ChatMessage>());
        onLoadHistorySuccess = successCallback;
        onLoadHistoryFail = failCallback;
    }

    /// <summary>
    /// Calls GetGlobalHistorySuccess with an empty list, which adds nothing, and only then stores
    /// the callbacks. They stay pending until a later history handler runs or another load
    /// overwrites them.
    /// </summary>
    public void LoadGlobalChatHistory(Action successCallback, Action failCallback)
    {
        var audience = (int)Foundation.LocalizationService.Instance.Language.Language;
        GetGlobalHistorySuccess(new List<ChatMessage>());
        onLoadHistorySuccess = successCallback;
        onLoadHistoryFail = failCallback;
    }

    public void LoadClanChatHistory(Action successCallback, Action failCallback)
    {
        // Requests historyMessagesCount clan messages starting at offset 0. GetClanHistorySuccess
        // then fills the clan queue and builds the request lists.
        PersistentSingleton<BackendServices>.instance.ReciveClanMessage(null, historyMessagesCount, 0, GetClanHistorySuccess, OnLoadChatHistoryFail);
        onLoadHistorySuccess = successCallback;
        onLoadHistoryFail = failCallback;
    }

    /// <summary>
    /// Clears the profile-pending flag first, then reopens the chat after a 0.2 second delay
    /// (scaled game time) through a coroutine.
    /// </summary>
    public void ShowChatAfterPlayerProfileIsShown()
    {
        Singleton<GUIBuild>.instance.inGameChat.IsPlayerProfileToBeShown = false;
        StartCoroutine(ShowChatAfterDelay());
    }

    private System.Collections.IEnumerator ShowChatAfterDelay()
    {
        yield return new WaitForSeconds(0.2f);
        Singleton<GUIBuild>.instance.inGameChat.ShowChat();
    }
    #endregion


    #region PRIVATE
    /// <summary>
    /// Any channel other than Global is looked up in the clan queue. Returns true if at least one
    /// stacked entry carries the id.
    /// </summary>
    private bool ContainsMessageWitID(MessageChannelType channel, string messageId)
    {
        Queue<MessageData> source = channel == MessageChannelType.Global ? globalMessagesData : clanMessagesData;
        if (source.FirstOrDefault(m => m.MessageId == messageId) != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Appends to the channel's queue, first evicting the oldest entry once the queue has reached
    /// messagesLimit. With a limit of 50 and 50 queued, one entry is dequeued and returned, and the
    /// count stays 50. With a limit of 0, the Count &gt; 0 check lets the first message in, and
    /// each later one evicts the previous, so the queue holds 1. Returns null when nothing was
    /// evicted.
    /// </summary>
    private MessageData HandleNewMessage(MessageChannelType channel, MessageData newMessage)
    {
        MessageData removedData = null;
        Queue<MessageData> source = channel == MessageChannelType.Global ? globalMessagesData : clanMessagesData;
        if (source.Count >= messagesLimit && source.Count > 0)
            removedData = source.Dequeue();
        source.Enqueue(newMessage);
        return removedData;
    }

    /// <summary>
    /// Rebuilds the queue without the entries whose id matches and returns every removed entry,
    /// which can be several stacked pieces of one message. Only Global and Clan get their queue
    /// replaced.
    /// </summary>
    private MessageData[] HandleDeletedMessages(MessageChannelType channel, string messageId)
    {
        List<MessageData> removedData = new List<MessageData>();
        Queue<MessageData> source = channel == MessageChannelType.Global ? globalMessagesData : clanMessagesData;
        Queue<MessageData> newSource = new Queue<MessageData>();
        foreach (var data in source)
        {
            if (data.MessageId != messageId)
            {
                newSource.Enqueue(data);
            }
            else
            {
                removedData.Add(data);
            }
        }

        if (channel == MessageChannelType.Global)
            globalMessagesData = newSource;
        else if (channel == MessageChannelType.Clan)
            clanMessagesData = newSource;

        return removedData.ToArray();
    }

    /// <summary>
    /// Returns the entries currently stored under the id. OnMessageUpdate calls it before
    /// rebuilding the queue, so these are the old pieces to report as removed.
    /// </summary>
    private MessageData[] HandleUpdatedMessage(MessageChannelType channel, string messageId)
    {
        Queue<MessageData> source = channel == MessageChannelType.Global ? globalMessagesData : clanMessagesData;
        var messagesIds = new List<MessageData>(source.Where(m => m.MessageId == messageId));
        return messagesIds.ToArray();
    }

    #region RESPONSE CALLBACKS
    /// <summary>
    /// Echo of the local user's own global message after a successful send. Each non-empty piece is
    /// queued and announced with scrollToBottom false. Text made only of separators yields no
    /// pieces, so nothing is added.
    /// </summary>
    private void SendRegionMessageSuccessCallback(ChatMessage message)
    {
        var stackedMessages = message.text.Split(new string[] { InGameChatManager.STACKED_MESSAGE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var text in stackedMessages)
        {
            MessageData data = new MessageData(message.messageId, message.senderObject.Name, message.sender, text, message.sentAt);
            MessageData removedData = HandleNewMessage(MessageChannelType.Global, data);
            if (onNewMessageReceived != null)
                onNewMessageReceived(MessageChannelType.Global, data, removedData, false);
        }
    }

    private void SendClanMessageSuccessCallback(ChatMessage message)
    {
        var stackedMessages = message.text.Split(new string[] { InGameChatManager.STACKED_MESSAGE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var text in stackedMessages)
        {
            MessageData data = new MessageData(message.messageId, message.senderObject.Name, message.sender, text, message.sentAt);
            MessageData removedData = HandleNewMessage(MessageChannelType.Clan, data);
            if (onNewMessageReceived != null)
                onNewMessageReceived(MessageChannelType.Clan, data, removedData, false);
        }
    }

    /// <summary>
    /// A ban is stored only if the user has none yet or the new ban's date is later than the stored
    /// one. The UI then re-checks ban status. A null argument does nothing.
    /// </summary>
    private void SendRegionMessageFailCallback(ChatBannedData bannedData)
    {
        if (bannedData != null)
        {
            var localUserChatBanned = User.LocalUser.ChatBanned;
            if (localUserChatBanned == null || bannedData.date > localUserChatBanned.date)
                User.LocalUser.ChatBanned = bannedData;

            Singleton<GUIBuild>.instance.InGameChat.CheckBanStatus();
        }
    }

    private void SendClanMessageFailCallback(ChatBannedData bannedData)
    {
        if (bannedData != null)
        {
            var localUserChatBanned = User.LocalUser.ChatBanned;
            if (localUserChatBanned == null || bannedData.date > localUserChatBanned.date)
                User.LocalUser.ChatBanned = bannedData;

            Singleton<GUIBuild>.instance.InGameChat.CheckBanStatus();
        }
    }

    /// <summary>
    /// Handles live messages. A message whose id is already queued is treated as an edit if
    /// isEdited is true and otherwise dropped as a duplicate. New messages are split, queued and
    /// announced with scrollToBottom true.
    /// </summary>
    private void OnMessageReceived(ChatMessage message, MessageChannelType channel)
    {
        if ((!clanChatLoaded && channel == MessageChannelType.Clan) || (!globalChatLoaded && channel == MessageChannelType.Global))
            return;

        // If message already in chat, just updated, do not add again
        if (ContainsMessageWitID(channel, message.messageId))
        {
            if (message.isEdited == null || message.isEdited.Value == false)
                return;

            var stackedMessages = message.text.Split(new string[] { InGameChatManager.STACKED_MESSAGE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            OnMessageUpdate(message, stackedMessages, channel);
            return;
        }

        // Splits the text so that each non-empty piece becomes its own queued entry. Each entry
        // may evict the oldest one in the queue.
        var messages = message.text.Split(new string[] { InGameChatManager.STACKED_MESSAGE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var text in messages)
        {
            MessageData data = new MessageData(message.messageId, message.senderObject.Name, message.sender, text, message.sentAt);

            MessageData removedData = null;

            removedData = HandleNewMessage(channel, data);

            if (onNewMessageReceived != null)
                onNewMessageReceived(channel, data, removedData, true);
        }

        // An edited message not yet in the buffer is appended at the tail even though its sentAt
        // may be older, so the UI is asked to re-sort that channel.
        if (message.isEdited != null && message.isEdited.Value == true)
            Singleton<GUIBuild>.instance.InGameChat.SortChat(channel);
    }

    /// <summary>
    /// Removes every stacked piece with the message id and reports them. The array is empty when
    /// the id was not queued, and the event is still raised.
    /// </summary>
    private void OnMessageDeleted(ChatMessage message, MessageChannelType channel)
    {
        if ((!clanChatLoaded && channel == MessageChannelType.Clan) || (!globalChatLoaded && channel == MessageChannelType.Global))
            return;

        MessageData[] removedData = HandleDeletedMessages(channel, message.messageId);
        if (onMessageDeleted != null)
            onMessageDeleted(channel, removedData);
    }

    /// <summary>
    /// Replaces all pieces of the message with the newly split ones. Old pieces are captured first,
    /// then the queue is rebuilt from the untouched entries plus the new pieces, sorted by
    /// SendTime. For example, a message once split into 2 pieces and now edited into 3 leaves 3
    /// entries, placed by their sentAt among the rest.
    /// </summary>
    private void OnMessageUpdate(ChatMessage message, string[] messages, MessageChannelType channel)
    {
        var newData = new List<MessageData>(messages.Length);
        foreach (var text in messages)
        {
            MessageData data = new MessageData(message.messageId, message.senderObject.Name, message.sender, text, message.sentAt);
            newData.Add(data);
        }

        MessageData[] newMessagesData = newData.ToArray();
        MessageData[] oldMessagesData = HandleUpdatedMessage(channel, message.messageId);

        var source = channel == MessageChannelType.Global ? globalMessagesData : clanMessagesData;
        var tempList = new List<MessageData>();
        foreach (var data in source)
        {
            if (data.MessageId != message.messageId)
                tempList.Add(data);
        }

        foreach (var updatedData in newMessagesData)
            tempList.Add(updatedData);

        tempList.Sort((a, b) => { return a.SendTime.CompareTo(b.SendTime); });

        // The queue is replaced by a new instance rather than edited in place.
        if (channel == MessageChannelType.Global)
            globalMessagesData = new Queue<MessageData>(tempList);
        else if (channel == MessageChannelType.Clan)
            clanMessagesData = new Queue<MessageData>(tempList);

        if (onMessageUpdated != null)
            onMessageUpdated(channel, newMessagesData, oldMessagesData);
    }
    #endregion
    #endregion



    #region PRIVATE
    /// <summary>
    /// Walks the history list from last to first, so its last element is enqueued first and ends
    /// nearest the head. Entries flagged isRemoved are skipped. Pieces go through HandleNewMessage,
    /// so the limit still applies, but no per-message events are raised and evicted entries are
    /// discarded.
    /// </summary>
    private void GetGlobalHistorySuccess(List<ChatMessage> history)
    {
        for (int i = history.Count - 1; i >= 0; i--)
        {
            ChatMessage message = history[i];
            if (message.isRemoved != null && message.isRemoved.Value == true)
                continue;
            var stackedMessages = message.text.Split(new string[] { InGameChatManager.STACKED_MESSAGE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var text in stackedMessages)
            {
                MessageData data = new MessageData(message.messageId, message.senderObject.Name, message.sender, text, message.sentAt);
                MessageData removedData = HandleNewMessage(MessageChannelType.Global, data);
            }
        }

        // Runs the pending success callback once and clears both callbacks, so a later fail call
        // does nothing for this load.
        if (onLoadHistorySuccess != null)
        {
            onLoadHistorySuccess();
            onLoadHistorySuccess = null;
            onLoadHistoryFail = null;
        }

    }

    /// <summary>
    /// Same backward walk as the global loader, but for the clan queue and without the isRemoved
    /// check. After the messages are queued, the donation and join-request lists are built from
    /// ClanManager before the success callback runs.
    /// </summary>
    private void GetClanHistorySuccess(List<ChatMessage> history)
    {
        for (int i = history.Count - 1; i >= 0; i--)
        {
            ChatMessage message = history[i];

            var stackedMessages = message.text.Split(new string[] { InGameChatManager.STACKED_MESSAGE_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var text in stackedMessages)
            {
                MessageData data = new MessageData(message.messageId, message.senderObject.Name, message.sender, text, message.sentAt);
                MessageData removedData = HandleNewMessage(MessageChannelType.Clan, data);
            }
        }

        LoadClanCardDonateRequests();
        LoadClanJoinRequests();

        if (onLoadHistorySuccess != null)
        {
            onLoadHistorySuccess();
            onLoadHistorySuccess = null;
            onLoadHistoryFail = null;
        }
    }

    /// <summary>
    /// Runs the pending fail callback once and clears the pair. It does nothing when no callback is
    /// pending.
    /// </summary>
    private void OnLoadChatHistoryFail()
    {
        if (onLoadHistoryFail != null)
        {
            onLoadHistoryFail();
            onLoadHistoryFail = null;
            onLoadHistorySuccess = null;
        }
    }

    /// <summary>
    /// Builds one entry per card request whose requester is still found in clanMembers. Requests
    /// from users not in that map are skipped. The localized text is formatted with the required
    /// card count as {0} and the localized card name as {1}.
    /// </summary>
    private void LoadClanCardDonateRequests()
    {
        foreach (var request in PersistentSingleton<ClanManager>.instance.LocalUserClan.cardRequests)
        {
            ClanMemberData memberData;
            if (PersistentSingleton<ClanManager>.instance.LocalUserClan.clanMembers.TryGetValue(request.Key, out memberData))
            {
                MessageContentDataHelpRequest messageContentData = new MessageContentDataHelpRequest(request.Key, request.Value);

                string messageContentText = Foundation.LocalizationService.Instance.Get("CLANS_DONATE_CARD_TEXT");
                string cardName = Card.AnyToLocalizationKey(request.Value.cardCodeName);
                string cardLocalisedName = Foundation.LocalizationService.Instance.Get(cardName);

                messageContentText = string.Format(messageContentText, request.Value.requiredCards, cardLocalisedName);


                MessageData data = new MessageData(memberData.name, request.Key, messageContentText, request.Value.requestStartDate, messageContentData);
                cardRequests.Add(data);
            }
        }
    }

    /// <summary>
    /// Join requests carry no timestamp in this data, so each entry is stamped with the current
    /// time.
    /// </summary>
    private void LoadClanJoinRequests()
    {
        foreach (var request in PersistentSingleton<ClanManager>.instance.LocalUserClan.memberRequests)
        {
            string messageContentText = Foundation.LocalizationService.Instance.Get("CLANS_CLAN_INVITE_REQUEST_TEXT");
            MessageContentDataClanRequest messageContentData = new MessageContentDataClanRequest(request.Key, request.Value);
            MessageData data = new MessageData(request.Value.userName, request.Key, messageContentText, TimeManager.CurrentTime, messageContentData);
            clanJoinRequests.Add(data);
        }
    }

    /// <summary>
    /// Builds the same localized donate text as the clan history load, stamped with the current
    /// time, and only raises onDonateRequestReceived. The entry is not added to cardRequests.
    /// </summary>
    private void OnCardsDonateRequestReceived(string requesterUid, string requesterName, ClanCardRequestData requestData)
    {
        if (!clanChatLoaded)
            return;

        string messageContentText = Foundation.LocalizationService.Instance.Get("CLANS_DONATE_CARD_TEXT");
        string cardName = Card.AnyToLocalizationKey(requestData.cardCodeName);
        string cardLocalisedName = Foundation.LocalizationService.Instance.Get(cardName);

        messageContentText = string.Format(messageContentText, requestData.requiredCards, cardLocalisedName);
        MessageContentDataHelpRequest messageContentData = new MessageContentDataHelpRequest(requesterUid, requestData);
        MessageData data = new MessageData(requesterName, requesterUid, messageContentText, TimeManager.CurrentTime, messageContentData);
        if (onDonateRequestReceived != null)
            onDonateRequestReceived(requesterUid, data, true);
    }

    /// <summary>
    /// Same construction as a new donate request, raised through onDonateRequestUpdated so
    /// listeners can replace the existing entry for that requester.
    /// </summary>
    private void OnCardsDonateRequestUpdated(string requesterUid, string requesterName, ClanCardRequestData requestData)
    {
        if (!clanChatLoaded)
            return;

        string messageContentText = Foundation.LocalizationService.Instance.Get("CLANS_DONATE_CARD_TEXT");
        string cardName = Card.AnyToLocalizationKey(requestData.cardCodeName);
        string cardLocalisedName = Foundation.LocalizationService.Instance.Get(cardName);

        messageContentText = string.Format(messageContentText, requestData.requiredCards, cardLocalisedName);
        MessageContentDataHelpRequest messageContentData = new MessageContentDataHelpRequest(requesterUid, requestData);
        MessageData data = new MessageData(requesterName, requesterUid, messageContentText, TimeManager.CurrentTime, messageContentData);
        if (onDonateRequestUpdated != null)
            onDonateRequestUpdated(requesterUid, data, true);
    }

    /// <summary>
    /// Announced only when the local user may both accept and reject invite requests. The request
    /// details are read from the clan's memberRequests by requester id.
    /// </summary>
    private void OnJoinClanRequestReceived(string requesterUid)
    {
        if (!clanChatLoaded)
            return;

        if (PersistentSingleton<ClanManager>.instance.IsLocalUserInClanAndCanPerformClanAction(ClanActionType.AcceptInviteRequests, false) &&
            PersistentSingleton<ClanManager>.instance.IsLocalUserInClanAndCanPerformClanAction(ClanActionType.RejectInviteRequests, false))
        {
            var clanInvitation = PersistentSingleton<ClanManager>.instance.LocalUserClan.memberRequests[requesterUid];

            string messageContentText = Foundation.LocalizationService.Instance.Get("CLANS_CLAN_INVITE_REQUEST_TEXT");
            MessageContentDataClanRequest messageContentData = new MessageContentDataClanRequest(requesterUid, clanInvitation);
            MessageData data = new MessageData(clanInvitation.userName, requesterUid, messageContentText, TimeManager.CurrentTime, messageContentData);
            if (onJoinClanRequestReceived != null)
                onJoinClanRequestReceived(data, true);
        }
    }

    private void OnClanRemoved()
    {
        // Clear data
        ClearClanChatData();
    }

    /// <summary>
    /// If the local user is the one removed, all clan chat state is reset. Otherwise listeners are
    /// told which member left.
    /// </summary>
    private void OnClanMemeberRemoved(string memberUid, ClanRemoveMemberReason reason)
    {
        if (memberUid == User.LocalUser.UserId)
        {
            // Clear data
            ClearClanChatData();
        }
        else
        {
            if (onClanMemberRemoved != null)
                onClanMemberRemoved(memberUid);
        }
    }

    /// <summary>
    /// Replaces the clan queue and both request lists with new empty instances rather than clearing
    /// them, so collections obtained earlier keep their old contents. clanChatLoaded is left
    /// unchanged.
    /// </summary>
    private void ClearClanChatData()
    {
        clanMessagesData = new Queue<MessageData>(messagesLimit);
        cardRequests = new List<MessageData>();
        clanJoinRequests = new List<MessageData>();

        if (onClanChatCleared != null)
            onClanChatCleared();
    }
    #endregion
}
