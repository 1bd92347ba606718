/*
 * Declares a serializable on-start task type that adds no members of its own.
 */
using System;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotInitBattleLog : IBotOnStartSecureTask
    {
    }
}
