using Assets.Scripts.AI.BotPlayer;
using ClubPenguin.AdventurePath;
using ClubPenguin.AdventurePath.PVP;
using ClubPenguin.UI;
using TorleVioEngine;
using ZL.Common;
using System;
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotPlayPVP : BotHandleGameplay
    {

    }
}
