using System;
using ZL.Common;
using Assets.Scripts.AI.BotPlayer;
using ClubPenguin.Tasks;
using TorleVioEngine;
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotUnlockUserChest : IBotRoutineTask
    {
    }
}
