/*
 * Declares a serializable gameplay task for PVP that adds no members of its own.
 */
using Assets.Scripts.AI.BotPlayer;
using System;
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotPlayPVP : BotHandleGameplay
    {

    }
}
