/*
 * Holds chat messages and their typed payloads. MessageData fixes sender, text, send time and
 * optional content at construction and exposes them read-only. MessageAge turns the send time into
 * a short label. Each MessageContentData subclass sets its content type in its constructor, and
 * the help and clan request kinds also keep the requester's id and the request data.
 */
using System;
using System.Linq;

namespace Core.Chat
{
    public sealed class MessageData
    {
        string messageId;
        string senderNick;
        string userId;
        string messageText;
        DateTime sendTime;
        /// <summary>
        /// Null when the message carries no payload, and always null from the second constructor.
        /// </summary>
        MessageContentData messageData = null;

        public MessageData(string from, string userId, string message, DateTime sendTime, MessageContentData data)
        {
            // Messages built this way have an empty id rather than null.
            this.messageId = string.Empty;
            this.senderNick = from;
            this.userId = userId;
            this.sendTime = sendTime;
            this.messageText = message;
            this.messageData = data;
        }
        //test constructor not for use elsewhere
        public MessageData(string messageId, string from, string userId, string message, DateTime sendTime)
        {
            this.messageId = messageId;
            this.senderNick = from;
            this.userId = userId;
            this.sendTime = sendTime;
            this.messageText = message;
            this.messageData = null;
        }

        /// <summary>
        /// Picks the largest nonzero unit of the time since sending, measured against the local
        /// clock. For a message sent 3 hours 20 minutes ago, Days is 0 and Hours is 3, giving "3h";
        /// 400 days gives "&gt; 1y", but exactly 365 days gives "365d". A send time in the future
        /// makes every component negative, so the label is "&lt; 1m".
        /// </summary>
        public string MessageAge
        {
            get
            {
                TimeSpan timeDiff = DateTime.Now.Subtract(sendTime);

                if (timeDiff.Days > 365) { return "> 1y"; }
                else if (timeDiff.Days > 0) { return timeDiff.Days.ToString() + "d"; }
                else if (timeDiff.Hours > 0) { return timeDiff.Hours.ToString() + "h"; }
                else if (timeDiff.Minutes > 0) { return timeDiff.Minutes.ToString() + "m"; }
                else return "< 1m";
            }
        }
        public string MessageId { get { return this.messageId; } }
        public string SenderNick { get { return this.senderNick; } }
        public string SenderId { get { return this.userId; } }
        public string MessageText { get { return this.messageText; } }
        public MessageContentData Content { get { return this.messageData; } }
        public DateTime SendTime { get { return this.sendTime; } }
    }

    /// <summary>
    /// Base for message payloads. The constructor is protected, and each subclass sets
    /// messageContentType so that ContentType reports the payload kind.
    /// </summary>
    public abstract class MessageContentData
    {
        protected MessageContentType messageContentType;

        protected MessageContentData () {}

        public MessageContentType ContentType { get { return this.messageContentType; } }
    }

    public sealed class MessageContentDataText : MessageContentData
    {
        public MessageContentDataText(string message)
        {
            this.messageContentType = MessageContentType.Text;
        }
    }

    public sealed class MessageContentDataHelpRequest :MessageContentData
    {
        /// <summary>
        /// Both fields start null and are filled only by the constructor, so the properties are
        /// read-only views of the request.
        /// </summary>
        ClanCardRequestData requestData = null;
        string requesterUid = null;

        public MessageContentDataHelpRequest(string requesterUid, ClanCardRequestData requestData)
        {
            this.messageContentType = MessageContentType.HelpRequest;
            this.requesterUid = requesterUid;
            this.requestData = requestData;     
        }
        public ClanCardRequestData RequestData { get { return this.requestData; } }
        public string RequesterUID { get { return this.requesterUid; } }
    }
    //Clan Invitation
    public sealed class MessageContentDataClanRequest : MessageContentData
    {
        ClanInvitationWithMemberData requestData = null;
        string requesterUid = null;

        public MessageContentDataClanRequest(string requesterUid, ClanInvitationWithMemberData requestData)
        {
            this.messageContentType = MessageContentType.ClanRequest;
            this.requesterUid = requesterUid;
            this.requestData = requestData;
        }
        public ClanInvitationWithMemberData RequestData { get { return this.requestData; } }
        public string RequesterUID { get { return this.requesterUid; } }
    }
}
