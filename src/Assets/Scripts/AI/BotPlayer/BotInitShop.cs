/*
 * Declares a serializable on-start task type that adds no members of its own.
 */
using Assets.Scripts.AI.BotPlayer;
using System;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotInitShop : IBotOnStartSecureTask
    {

    }
}
