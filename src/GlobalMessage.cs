/*
 * Routes server-pushed script messages to handlers, choosing each handler from the keys found in
 * the message data. OnAnyMessageReceived builds a lowercase name-to-enum lookup on its first call.
 * For each data key that matches a GlobalMessageType name, it runs the handler mapped in
 * MessageTypeToAction, passing the message and the original key. Handlers read the sub-object
 * under that key and deserialize parts of it with Json.NET. Most then update state held on
 * User.LocalUser (clan members, requests, invitations, card requests, maintenance state) and raise
 * public static events. Exceptions thrown by any handler are caught and logged by the dispatcher.
 */
using Core;
using Core.Chat;
using Core.Enums;
using Newtonsoft.Json;
using GameSparks.Api.Messages;
using GameSparks.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Delegates = Core.Delegates;

[DefaultValueOnAppResetClass]
public static class GlobalMessage
{
    /// <summary>
    /// Set to true at the start of Init and read only by OnAnyMessageReceived, so the lookup is
    /// built once, on the first received message.
    /// </summary>
    static bool inited = false;
    /// <summary>
    /// Keys are enum member names lowercased by Init, so a data key matches whatever its casing;
    /// filled only by Init.
    /// </summary>
    static Dictionary<string, GlobalMessageType> stringToMessageType;

    /// <summary>
    /// Entry point for pushed messages; a single message can carry several typed entries, one per
    /// data key, and each is dispatched in the dictionary's enumeration order.
    /// </summary>
    public static void OnAnyMessageReceived(ScriptMessage message)
    {
        if (!GlobalMessage.inited)
        {
            GlobalMessage.Init();
        }
        GSData messageData = message.Data;
        // A message with no data carries no keys to dispatch, so it is ignored.
        if (messageData == null)
        {
            return;
        }
        try
        {
            foreach (string key in messageData.BaseData.Keys)
            {
                GlobalMessageType type;
                // Keys that do not name any GlobalMessageType member are skipped silently; a key
                // such as "Unknown" maps to the Unknown member and reaches OnUnknownMessage.
                if (GlobalMessage.stringToMessageType.TryGetValue(key.ToLower(), out type))
                {
                    // The original key, not the lowercased one, is passed on because handlers use
                    // it with GetGSData to fetch their sub-object under its exact name. An enum
                    // member with no entry in MessageTypeToAction makes this indexer throw
                    // KeyNotFoundException, which the catch below logs.
                    MessageTypeToAction[type](message, key);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception from a handler ends the loop here, so keys after the failing one in
            // the same message are not dispatched.
            Debug.LogError(ex);
        }
    }
    /// <summary>
    /// Maps every GlobalMessageType member by its lowercased name, for example ChatMessageClanNew
    /// under "chatmessageclannew".
    /// </summary>
    private static void Init()
    {
        GlobalMessage.inited = true;
        stringToMessageType = new Dictionary<string, GlobalMessageType>();

        foreach(var value in Enum.GetValues(typeof(GlobalMessageType)))
        {
            stringToMessageType[value.ToString().ToLower()] = (GlobalMessageType)value;
        }
    }

    /// <summary>
    /// Handler signature: the whole message plus the data key that selected the handler, which the
    /// handler uses to find its own payload.
    /// </summary>
    delegate void OnMessageAction(ScriptMessage message, String key);
    /// <summary>
    /// Enum-to-handler table used by the dispatcher; a new GlobalMessageType member needs an entry
    /// here, otherwise dispatching its key throws inside the try block and is only logged.
    /// </summary>
    static Dictionary<GlobalMessageType, OnMessageAction> MessageTypeToAction = new Dictionary<GlobalMessageType, OnMessageAction>() {
            { GlobalMessageType.Unknown, OnUnknownMessage },
            { GlobalMessageType.UserAddFreeChest, OnUserAddFreeChest },
            { GlobalMessageType.ServerMaintenance, OnServerMaintenance },
            { GlobalMessageType.ChatMessageClanNew, OnChatMessageClanNew },
            { GlobalMessageType.ChatMessageRegionNew, OnChatMessageRegionNew },
            { GlobalMessageType.ChatMessageUserNew, OnChatMessageUserNew },
            { GlobalMessageType.ChatMessageClanDelete, OnChatMessageClanDelete },
            { GlobalMessageType.ChatMessageRegionDelete, OnChatMessageRegionDelete },
            { GlobalMessageType.InvitationReciveFacebook, OnInvitationReciveFacebook },
            { GlobalMessageType.InvitationRewardAchived, OnInvitationRewardAchived },
            { GlobalMessageType.FriendInvitationRecived, OnFriendInvitationRecived },
            { GlobalMessageType.FriendInvitationAccepted, OnFriendInvitationAccepted },
            { GlobalMessageType.FriendInvitationRejected, OnFriendInvitationRejected },
            { GlobalMessageType.AddedUserToClan, OnAddedUserToClan },
            { GlobalMessageType.RemovedUserFromClan, OnRemovedUserFromClan },
            { GlobalMessageType.RemovedClan, OnRemovedClan },
            { GlobalMessageType.MemberRequestToClan, OnMemberRequestToClan },
            { GlobalMessageType.AcceptMemberRequestToClan, OnAcceptMemberRequestToClan },
            { GlobalMessageType.RejectMemberRequestToClan, OnRejectMemberRequestToClan },
            { GlobalMessageType.MemberInvitationToClan, OnMemberInvitationToClan },
            { GlobalMessageType.AcceptMemberInvitationToClan, OnAcceptMemberInvitationToClan },
            { GlobalMessageType.RejectMemberInvitationToClan, OnRejectMemberInvitationToClan },
            { GlobalMessageType.ClanRoleChanges, OnClanRoleChanges },
            { GlobalMessageType.ClanCardDonate, OnClanCardDonate },
            { GlobalMessageType.ClanCardDonateRequest, ClanCardDonateRequest }
        };

    /// <summary>
    /// Logs the key together with the full message JSON rather than only the key's sub-object.
    /// </summary>
    private static void OnUnknownMessage(ScriptMessage message, string key)
    {
        Debug.Log(key + " " + message.Data.JSON);
    }

    public static event Delegates.OnUserAddChest onUserFreeChestReceived;
    /// <summary>
    /// Reads the "chest" object under the key. It hands the chest to the local user with a second
    /// argument of 0, then raises onUserFreeChestReceived with the same pair. Unlike most handlers
    /// it does not check for a local user first.
    /// </summary>
    private static void OnUserAddFreeChest(ScriptMessage message, string key)
    {
        GSData gsData = message.Data.GetGSData(key);
        GSData gsChest = gsData.GetGSData("chest");
        UserChest chest = JsonConvert.DeserializeObject<UserChest>(gsChest.JSON);
 
        User.LocalUser.HandleChestReceive(chest,0);

        if (onUserFreeChestReceived != null)
            onUserFreeChestReceived(chest, 0);
    }

    /// <summary>
    /// The warning is logged even when no local user exists; state changes happen only with one.
    /// </summary>
    private static void OnServerMaintenance(ScriptMessage message, string key)
    {
        Debug.LogWarning("Server Maintenance!");
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsMaintenanceData = gsData.GetGSData("maintenanceData");
            ServerMaintenanceData maintenance = JsonConvert.DeserializeObject<ServerMaintenanceData>(gsMaintenanceData.JSON);
            // BackendServices is notified before the state is stored on the local user, so its
            // handler still sees the previous CurrentServerMaintenanceState.
            PersistentSingleton<BackendServices>.instance.OnServerMaintenance(maintenance);
            User.LocalUser.CurrentServerMaintenanceState = maintenance;
        }
    }

    private static void OnChatMessageUserNew(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsMessage = gsData.GetGSData("message");
            ChatMessage newChatMessage = JsonConvert.DeserializeObject<ChatMessage>(gsMessage.JSON);
            Debug.LogError("TODO Capture ChatMessage from message");
        }
    }

    /// <summary>
    /// Both chat events carry the channel, which the handlers derive from the message type: Clan
    /// for the clan types and Global for the region types.
    /// </summary>
    public static event Action<ChatMessage, MessageChannelType> onChatMessageReceived;
    public static event Action<ChatMessage, MessageChannelType> onChatMessageDeleted;
    private static void OnChatMessageClanNew(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsMessage = gsData.GetGSData("message");
            ChatMessage newChatMessage = JsonConvert.DeserializeObject<ChatMessage>(gsMessage.JSON);
            Debug.LogError("TODO Capture ChatMessage from message");

            if (onChatMessageReceived != null)
                onChatMessageReceived(newChatMessage, MessageChannelType.Clan);
        }
    }

    /// <summary>
    /// Region chat messages are reported on the Global channel.
    /// </summary>
    private static void OnChatMessageRegionNew(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsMessage = gsData.GetGSData("message");
            ChatMessage newChatMessage = JsonConvert.DeserializeObject<ChatMessage>(gsMessage.JSON);

            if (onChatMessageReceived != null)
                onChatMessageReceived(newChatMessage, MessageChannelType.Global);
        }
    }

    /// <summary>
    /// Deleted clan messages are reported through onChatMessageDeleted on the Clan channel, with
    /// the message deserialized from the "message" object.
    /// </summary>
    private static void OnChatMessageClanDelete(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsMessage = gsData.GetGSData("message");
            ChatMessage newChatMessage = JsonConvert.DeserializeObject<ChatMessage>(gsMessage.JSON);
            Debug.LogError("TODO Capture ChatMessage from message");

            if (onChatMessageDeleted != null)
                onChatMessageDeleted(newChatMessage, MessageChannelType.Clan);
        }
    }

    /// <summary>
    /// Deleted region messages are reported on the Global channel.
    /// </summary>
    private static void OnChatMessageRegionDelete(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsMessage = gsData.GetGSData("message");
            ChatMessage newChatMessage = JsonConvert.DeserializeObject<ChatMessage>(gsMessage.JSON);

            if (onChatMessageDeleted != null)
                onChatMessageDeleted(newChatMessage, MessageChannelType.Global);
        }
    }

    public static event Action<Pair<InviteData, User>> onFriendAdded;
    /// <summary>
    /// Pairs the "invitation" and "user" objects of the payload, val1 holding the invite and val2
    /// the user, and raises onFriendAdded with that pair.
    /// </summary>
    private static void OnInvitationReciveFacebook(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsInvitaion = gsData.GetGSData("invitation");
            GSData gsUser = gsData.GetGSData("user");
            var invitationUser = new Pair<InviteData, User>();
            invitationUser.val1 = JsonConvert.DeserializeObject<InviteData>(gsInvitaion.JSON);
            invitationUser.val2 = JsonConvert.DeserializeObject<User>(gsUser.JSON);

            if (onFriendAdded != null)
                onFriendAdded(invitationUser);
        }
    }

    private static void OnInvitationRewardAchived(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsInvitaion = gsData.GetGSData("invitation");
            InviteData invitation = JsonConvert.DeserializeObject<InviteData>(gsInvitaion.JSON);
            Debug.LogError("TODO Capture InviteData from message");
        }
    }

    private static void OnFriendInvitationRejected(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsFriendId = gsData.GetGSData("friendId");
            string friendId = JsonConvert.DeserializeObject<string>(gsFriendId.JSON);
            Debug.LogError("TODO Capture string from message");
        }
    }

    private static void OnFriendInvitationAccepted(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsFriendId = gsData.GetGSData("friendId");
            string friendId = JsonConvert.DeserializeObject<string>(gsFriendId.JSON);
            Debug.LogError("TODO Capture string from message");
        }
    }

    private static void OnFriendInvitationRecived(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsFriendId = gsData.GetGSData("friendId");
            string friendId = JsonConvert.DeserializeObject<string>(gsFriendId.JSON);
            Debug.LogError("TODO Capture string from message");
        }
    }

    public static event Delegates.OnAddedClanMember onAddedClanMember;
    /// <summary>
    /// The payload gives the member data plus the member's uid and clan id. With a loaded clan the
    /// member is added, or replaced if the uid is already present. With no loaded clan only the
    /// local user's own entry matters, and it just records the clan id. The event is raised in both
    /// cases.
    /// </summary>
    private static void OnAddedUserToClan(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            GSData gsClanMember = gsData.GetGSData("clanMemberData");
            ClanMemberData clanMemberData = JsonConvert.DeserializeObject<ClanMemberData>(gsClanMember.JSON);

            string clanMemberUid = gsData.GetString("clanMemberUid");
            string clanId = gsData.GetString("clanId");

            if (User.LocalUser.CurrentClan != null)
            {
                User.LocalUser.CurrentClan.clanMembers[clanMemberUid] = clanMemberData;
            }
            else if (clanMemberUid == User.LocalUser.UserId)
            {
                User.LocalUser.Clan = clanId;
            }
            Debug.Log("Added clan member: " + clanMemberUid);

            if (onAddedClanMember != null)
            {
                onAddedClanMember(clanMemberUid, clanMemberData, clanId);
            }
        }
    }

    public static event Delegates.OnRemovedClanMember onRemovedClanMember;
    /// <summary>
    /// The removal reason arrives as an int and is cast to ClanRemoveMemberReason without a range
    /// check.
    /// </summary>
    private static void OnRemovedUserFromClan(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            string clanMemberUid = gsData.GetString("clanMemberUid");
            ClanRemoveMemberReason reason = (ClanRemoveMemberReason)gsData.GetInt("clanRemoveMemberReason");

            if (User.LocalUser.CurrentClan != null)
            {
                // Removing a uid that is not in the member list leaves the list unchanged.
                User.LocalUser.CurrentClan.clanMembers.Remove(clanMemberUid);
            }
            // Checked whether or not a clan is loaded, so the local user's own removal always
            // clears their clan through HandleOnUserClanUpdate(null).
            if (clanMemberUid == User.LocalUser.UserId)
            {
                User.LocalUser.HandleOnUserClanUpdate(null);
            }

            Debug.Log("Removed clan member: " + clanMemberUid + " because: " + reason);

            if (onRemovedClanMember != null)
            {
                onRemovedClanMember(clanMemberUid, reason);
            }
        }
    }

    public static event System.Action onRemovedClan;
    /// <summary>
    /// Clears the local user's clan with no payload read; the key's data is ignored.
    /// </summary>
    private static void OnRemovedClan(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            User.LocalUser.HandleOnUserClanUpdate(null);
            Debug.Log("Removed clan user clan");
            if (onRemovedClan != null)
            {
                onRemovedClan();
            }
        }
    }

    public static event Delegates.OnClanMemberRequest onClanMemberRequest;
    /// <summary>
    /// The whole payload object, not a sub-object, is deserialized as ClanInvitationWithMemberData
    /// and stored under the requesting user's id. A repeated request from the same user overwrites
    /// the earlier entry.
    /// </summary>
    private static void OnMemberRequestToClan(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            string userId = gsData.GetString("userId");

            if (User.LocalUser.CurrentClan != null)
            {
                User.LocalUser.CurrentClan.memberRequests[userId] = JsonConvert.DeserializeObject<ClanInvitationWithMemberData>(gsData.JSON);
            }
            Debug.Log("Clan member request from: " + userId);
            if (onClanMemberRequest != null)
            {
                onClanMemberRequest(userId);
            }
        }
    }

    public static event Delegates.OnClanMemberInvitation onClanMemberInvitation;
    /// <summary>
    /// Invitations for another user are stored on the loaded clan under that user's id. An
    /// invitation addressed to the local user is deserialized as clan-side data and passed to
    /// HandleClanInvitation together with the clan id. The event fires in either case.
    /// </summary>
    private static void OnMemberInvitationToClan(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            string clanId = gsData.GetString("clanId");
            string userId = gsData.GetString("userId");

            if (userId != User.LocalUser.UserId)
            {
                 if (User.LocalUser.CurrentClan != null)
                {
                    User.LocalUser.CurrentClan.memberInvitations[userId] = JsonConvert.DeserializeObject<ClanInvitationWithMemberData>(gsData.JSON);
                }
            }
            else
            {
                User.LocalUser.HandleClanInvitation(clanId, JsonConvert.DeserializeObject<ClanInvitationWithClanData>(gsData.JSON));
            }
            Debug.Log("Clan member request from: " + userId);

            if (onClanMemberInvitation != null)
            {
                onClanMemberInvitation(userId);
            }
        }
    }

    public static event Action<string> onAcceptedMemberRequest;
    /// <summary>
    /// Accepting and rejecting a request use the same bookkeeping. If the local user sent the
    /// request, it is dropped from their own requests by clan id. Otherwise the loaded clan drops
    /// it by the requester's user id.
    /// </summary>
    private static void OnAcceptMemberRequestToClan(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            string userId = gsData.GetString("userId");
            string clanId = gsData.GetString("clanId");

            if (userId == User.LocalUser.UserId)
            {
                User.LocalUser.ClanMemberRequests.Remove(clanId);
            }
            else if (User.LocalUser.CurrentClan != null)
            {
                User.LocalUser.CurrentClan.memberRequests.Remove(userId);
            }

            if (onAcceptedMemberRequest != null)
            {
                onAcceptedMemberRequest(userId);
            }
        }
    }

    public static event Action<string> onRejectedMemberRequest;
    /// <summary>
    /// Mirrors OnAcceptMemberRequestToClan, but raises onRejectedMemberRequest instead.
    /// </summary>
    private static void OnRejectMemberRequestToClan(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            string userId = gsData.GetString("userId");
            string clanId = gsData.GetString("clanId");

            if (userId == User.LocalUser.UserId)
            {
                User.LocalUser.ClanMemberRequests.Remove(clanId);
            }
            else if (User.LocalUser.CurrentClan != null)
            {
                User.LocalUser.CurrentClan.memberRequests.Remove(userId);
            }

            if (onRejectedMemberRequest != null)
            {
                onRejectedMemberRequest(userId);
            }
        }
    }

    /// <summary>
    /// Same removal rules as for requests, applied to invitations; no event is raised.
    /// </summary>
    private static void OnAcceptMemberInvitationToClan(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            string userId = gsData.GetString("userId");
            string clanId = gsData.GetString("clanId");

            if (userId == User.LocalUser.UserId)
            {
                User.LocalUser.ClanMemberInvitations.Remove(clanId);
            }
            else if (User.LocalUser.CurrentClan != null)
            {
                User.LocalUser.CurrentClan.memberInvitations.Remove(userId);
            }
        }
    }

    /// <summary>
    /// Identical to OnAcceptMemberInvitationToClan; both outcomes only remove the pending
    /// invitation.
    /// </summary>
    private static void OnRejectMemberInvitationToClan(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            string userId = gsData.GetString("userId");
            string clanId = gsData.GetString("clanId");

            if (userId == User.LocalUser.UserId)
            {
                User.LocalUser.ClanMemberInvitations.Remove(clanId);
            }
            else if (User.LocalUser.CurrentClan != null)
            {
                User.LocalUser.CurrentClan.memberInvitations.Remove(userId);
            }
        }
    }

    public static event Delegates.OnClanRoleChange onClanRoleChange;
    /// <summary>
    /// memberIds and roles are parallel lists matched by index; for memberIds ["a","b"] and roles
    /// [2,1], member "a" gets (ClanRoleType)2 and "b" gets (ClanRoleType)1. The roles list must be
    /// at least as long as memberIds.
    /// </summary>
    private static void OnClanRoleChanges(ScriptMessage message, string key)
    {
        if (User.LocalUser != null)
        {
            GSData gsData = message.Data.GetGSData(key);
            List<string> memberIds = gsData.GetStringList("memberIds");
            List<int> roles = gsData.GetIntList("roles");

            for (int i = 0; i < memberIds.Count; ++i)
            {
                string memberId = memberIds[i];
                ClanRoleType role = (ClanRoleType)roles[i];

                if (User.LocalUser.CurrentClan != null)
                {
                    // Indexing a member id missing from the loaded clan throws, which stops the
                    // loop, so later members keep their old roles and raise no event.
                    User.LocalUser.CurrentClan.clanMembers[memberId].role = role;
                }

                // Raised once per member, after that member's role has been updated.
                if (onClanRoleChange != null)
                {
                    onClanRoleChange(memberId, role);
                }
                Debug.Log("Clan role change for {0} to {1}".SetArgs(memberId, role));
            }
        }
    }

    public static event System.Action<string, string, ClanCardRequestData> onCardsRequestReceived;
    public static event System.Action<string, string, ClanCardRequestData> onCardsRequestUpdated;
    /// <summary>
    /// The payload holds the card request and the user who owns it. This handler reads
    /// User.LocalUser without a null check, unlike most handlers here.
    /// </summary>
    private static void OnClanCardDonate(ScriptMessage message, string key)
    {

        GSData gsData = message.Data.GetGSData(key);
        ClanCardRequestData cardRequest = JsonConvert.DeserializeObject<ClanCardRequestData>(gsData.GetGSData("request").JSON);
        User user = JsonConvert.DeserializeObject<User>(gsData.GetGSData("user").JSON);

        Debug.Log(cardRequest.cardCodeName);

        // if user is you
        if (user.UserId == User.LocalUser.UserId)
        {
            // For the local user's own request, the incoming receivedCards count for that card is
            // passed as single-item lists to GlobalResponse.
            List<string> cardList = new List<string>() { cardRequest.cardCodeName };
            List<int> cardCountDownList = new List<int>() { cardRequest.receivedCards };

            GlobalResponse.OnUserCardExpChangeLocalHandle(cardList, cardCountDownList);
        }

        // if user is your clan member
        if (User.LocalUser.CurrentClan != null)
        {
            // Incoming donations are merged as increments into a stored request. For example,
            // stored donations {x:2} with receivedCards 2, merged with incoming {x:1, y:3}, become
            // {x:3, y:3} with receivedCards 6. The incoming request's own receivedCards is not
            // used in this merge.
            if (User.LocalUser.CurrentClan.cardRequests.ContainsKey(user.UserId))
            {
                ClanCardRequestData oldCardRequest = User.LocalUser.CurrentClan.cardRequests[user.UserId];
                foreach (var donation in cardRequest.donations)
                {
                    if (oldCardRequest.donations.ContainsKey(donation.Key))
                    {
                        oldCardRequest.donations[donation.Key] += donation.Value;
                    }
                    else
                    {
                        oldCardRequest.donations.Add(donation.Key, donation.Value);
                    }
                    oldCardRequest.receivedCards += donation.Value;
                }
            }
            else
            {
                // With no stored request for this user, the incoming request is stored unchanged.
                User.LocalUser.CurrentClan.cardRequests[user.UserId] = cardRequest;
            }
        }

        // if want specific event for card donate 
        if (onCardsRequestUpdated != null)
        {
            // Raised whether or not a clan is loaded, and with the incoming request object, not
            // the merged one.
            onCardsRequestUpdated(user.UserId, user.Name, cardRequest);
        }
    }

    /// <summary>
    /// Registers a new card request. It replaces any request already stored for that user, so
    /// earlier donations on it are dropped. It uses the same "request" and "user" payload shape as
    /// OnClanCardDonate.
    /// </summary>
    private static void ClanCardDonateRequest(ScriptMessage message, string key)
    {
        GSData gsData = message.Data.GetGSData(key);
        ClanCardRequestData cardRequest = JsonConvert.DeserializeObject<ClanCardRequestData>(gsData.GetGSData("request").JSON);
        User user = JsonConvert.DeserializeObject<User>(gsData.GetGSData("user").JSON);

        Debug.Log(cardRequest.cardCodeName);

        // if user is your clan member
        if (User.LocalUser.CurrentClan != null)
        {
                User.LocalUser.CurrentClan.cardRequests[user.UserId] = cardRequest;
        }

        // if want specific event for card donate 
        if (onCardsRequestReceived != null)
        {
            // Raised even when no clan is loaded and nothing was stored.
            onCardsRequestReceived(user.UserId, user.Name, cardRequest);
        }
    }
}
