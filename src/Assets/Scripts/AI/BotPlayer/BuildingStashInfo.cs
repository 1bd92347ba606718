/*
 * Pairs a linked card with a count for a stashed building.
 */
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    public class BuildingStashInfo
    {
        public LinkedCard linkedCard;
        public int count;
    }
}
