using Assets.Scripts.AI.BotPlayer;
using ClubPenguin.AdventurePath;
using ClubPenguin.Core;
using ClubPenguin.Tasks;
using ClubPenguin.UI;
using TorleVioEngine;
using System;
using UnityEngine;
using ZL.Common;
using ClubPenguin.AdventurePath.Boss;
using Assets.Scripts.GameCode.Combat;

namespace Assets.Scripts.AI.BotPlayer
{
    /// <summary>
    /// A new instance holds an empty level name, zero tries and a last try time of zero.
    /// </summary>
    class BotPlayCampaignData
    {
        public string levelCodeName = string.Empty;
        public int tryCount = 0;
        public float lastTryTime = 0;
    }

    [Serializable]
    public class BotPlayCampaign : BotHandleGameplay
    {

    }
}
