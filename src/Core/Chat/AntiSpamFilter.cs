/*
 * Rate-limits chat messages by their timestamps, using two independent time windows. The stack
 * window tells the caller whether a message falls close enough after an earlier one to be grouped
 * with it. The limit window counts messages and flags the sender as banned once too many arrive. A
 * window start of -1, or any value not above 0, means no window is open. After a ban, both windows
 * are cleared.
 */
namespace Core.Chat
{
    public class AntiSpamFilter
    {
        private float banTime;
        private float messageStackTime;
        private float messageLimitTime;
        private uint messageLimit;

        private bool isBanned;

        private float messageLimitFrameStartTime;
        private float messageStackFrameStartTime;

        private uint messagesSentCount;

        public AntiSpamFilter(float banTime, float messageStackTime, float messageLimitTime, uint messageLimit)
        {
            this.banTime = banTime;
            this.messageStackTime = messageStackTime;
            this.messageLimitTime = messageLimitTime;
            this.messageLimit = messageLimit;
            ResetFilters();
        }

        public float BanTime
        {
            get { return banTime; }
        }

        public bool IsBanned
        {
            get
            {
                return isBanned;
            }

            set
            {
                if (isBanned != value)
                {
                    isBanned = value;
                }
            }
        }

        /// <summary>
        /// True when the message lands within messageStackTime of the start of the current stack
        /// window. Stacked messages do not move that start, so the window is always measured from
        /// its first message.
        /// </summary>
        public bool ShouldStack(float time)
        {
            return CheckMesageStackFilter(time) != true;
        }

        /// <summary>
        /// Only the message-limit window is consulted here; the IsBanned flag is set but never
        /// read, so the caller must check it and clear it.
        /// </summary>
        public bool Check(float time)
        {
            if (CheckMessageLimitFilter(time) != true)
            {
                IsBanned = true;
                ResetFilters();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens a new window and returns true when none is open or the old one has expired. A
        /// currentTime of exactly 0 also stores 0, which still counts as no window on the next
        /// call.
        /// </summary>
        private bool CheckMesageStackFilter(float currentTime)
        {
            var dt = currentTime - messageStackFrameStartTime;

            if (messageStackFrameStartTime <= 0 || dt > messageStackTime)
            {
                messageStackFrameStartTime = currentTime;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The count includes the current message, so with messageLimit 3 the third message in one
        /// window gives 3 &lt; 3, which is false. Only messageLimit minus one messages pass per
        /// window.
        /// </summary>
        private bool CheckMessageLimitFilter(float currentTime)
        {
            var dt = currentTime - messageLimitFrameStartTime;

            if (messageLimitFrameStartTime <= 0 || dt > messageLimitTime)
            {
                messageLimitFrameStartTime = currentTime;
                messagesSentCount = 1;
                return true;
            }

            messagesSentCount++;
            return messagesSentCount < messageLimit;
        }

        /// <summary>
        /// -1 keeps both start times at or below 0, so the next call to each filter starts a fresh
        /// window.
        /// </summary>
        private void ResetFilters()
        {
            messageLimitFrameStartTime = -1;
            messageStackFrameStartTime = -1;
            messagesSentCount = 0;
        }
    }
}
