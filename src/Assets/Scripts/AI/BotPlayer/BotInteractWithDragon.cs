using Assets.Scripts.AI.BotPlayer;
using ClubPenguin.Breeding;
using ClubPenguin.Breeding.Core;
using ClubPenguin.Tasks;
using TorleVioEngine;
using System;
using UnityEngine;
using ZL.Common;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotInteractWithDragon : IBotRoutineTask
    {
    }
}
