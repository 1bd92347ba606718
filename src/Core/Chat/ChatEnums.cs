/*
 * Kinds of chat channel and message content, with explicit numbers; None is 0 in both, so a
 * default value reads as None.
 */
namespace Core.Chat
{
    public enum MessageChannelType
    {
        None = 0,
        Private = 1,
        Clan = 2,
        Global = 3
    }

    public enum MessageContentType
    {
        None = 0,
        Text = 1,
		HelpRequest = 2,
		ClanRequest = 3
    }
}
