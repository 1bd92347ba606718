/*
 * Holds one card donation request: requester uid, card code name, required and received counts,
 * request date and a string-keyed donations map.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Backend.Models;

namespace Assets.Scripts.Backend.Models
{
    public class DonateRequest
    {
        public string requesterUid;
        public int requiredCards;
        public int receivedCards;
        public string cardCodeName;
        public DateTime requestDate;

        public Dictionary<string, int> donations;
    }
}
