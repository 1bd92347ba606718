using Assets.Scripts.AI.BotPlayer;
using ClubPenguin.ClubHouseBase;
using ClubPenguin.Tasks;
using TorleVioEngine;
using System;
using ZL.Common;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotRearmAllTrap : IBotOnStartSecureTask
    {
    }
}
