/*
 * Holds the date and reason of a chat ban.
 */
using System;

[Serializable]
public class ChatBannedData
{
    public DateTime date;
    public string reason;
}
