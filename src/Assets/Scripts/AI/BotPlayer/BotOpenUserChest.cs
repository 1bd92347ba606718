using Assets.Scripts.AI.BotPlayer;
using ClubPenguin.Tasks;
using System;
using ZL.Common;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotOpenUserChest : IBotRoutineTask
    {

    }
}
