using Assets.Scripts.AI.BotPlayer;
using ClubPenguin.ClubHouseBase;
using ClubPenguin.Tasks;
using TorleVioEngine;
using ZL.Common;
using System;
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotBuildBase : IBotRoutineTask
    {
    }
}
