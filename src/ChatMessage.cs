/*
 * Chat message data with region, clan, sender and receiver fields, sender details and nullable
 * edit and removal flags; ToString renders the message as indented JSON.
 */
using System;
using Newtonsoft.Json;

[System.Serializable]
public class ChatMessage
{
    public ChatMessageType type;

    public int region;
    public string clan;

    public string sender;
    public string reciver;

    public DateTime sentAt;
    public string text;

    public User senderObject;

    public string messageId;
    public bool? isEdited;
    public bool? isRemoved;
    public ChatMessage()
    {
        
    }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this, Formatting.Indented);
    }
}
