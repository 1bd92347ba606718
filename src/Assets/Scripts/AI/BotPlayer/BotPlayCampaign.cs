/*
 * Defines a per-level record and a serializable campaign gameplay task.
 */
using Assets.Scripts.AI.BotPlayer;
using System;
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    /// <summary>
    /// Per-level record of code name, try count and last try time, starting empty and zero.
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
