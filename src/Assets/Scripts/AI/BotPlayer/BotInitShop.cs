using Assets.Scripts.AI.BotPlayer;
using ClubPenguin.ClubHouseBase;
using ClubPenguin.Shop.Data;
using System;
using TorleVioEngine;
using ZL.Common;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotInitShop : IBotOnStartSecureTask
    {

    }
}
