using System;
using ClubPenguin.AdventurePath.PVP;
using TorleVioEngine;
using ZL.Common;
using ClubPenguin;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotInitBattleLog : IBotOnStartSecureTask
    {
    }
}
