/*
 * Builds an AddFriendToIgnored request carrying the friend's id as its friendId attribute.
 */
using GameSparks.Core;
using UnityEngine;

public class AddFriendToIgnoredRequest : Request
{
    public AddFriendToIgnoredRequest(string friendId) : base ("AddFriendToIgnored")
    {
        AddAttribute("friendId", friendId);
    }
}
