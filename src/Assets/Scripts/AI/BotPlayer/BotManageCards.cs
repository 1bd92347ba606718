using System;
using ZL.Common;
using Assets.Scripts.AI.BotPlayer;
using ClubPenguin.ClubHouseBase;
using TorleVioEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotManageCards : IBotRoutineTask
    {
    }
}
