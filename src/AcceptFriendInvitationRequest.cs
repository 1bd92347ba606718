/*
 * Builds an AcceptFriendInvitation request carrying the friend's id as its friendId attribute.
 */
using GameSparks.Core;
using UnityEngine;

public class AcceptFriendInvitationRequest : Request
{
    public AcceptFriendInvitationRequest(string friendId) : base ("AcceptFriendInvitation")
    {
        AddAttribute("friendId", friendId);
    }
}
