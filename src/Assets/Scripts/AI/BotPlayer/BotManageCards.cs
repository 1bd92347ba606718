/*
 * Declares a serializable bot routine task that adds no members of its own.
 */
using System;
using Assets.Scripts.AI.BotPlayer;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotManageCards : IBotRoutineTask
    {
    }
}
