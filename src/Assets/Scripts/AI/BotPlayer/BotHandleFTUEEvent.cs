using Assets.Scripts.AI.BotPlayer;
using ClubPenguin.Tasks;
using TorleVioEngine;
using ZL.Common;
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    public class BotHandleFTUEEvent : IBotRoutineTask
    {
    }
}
