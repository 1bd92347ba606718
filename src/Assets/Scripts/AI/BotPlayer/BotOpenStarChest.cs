/*
 * Declares a serializable bot routine task that adds no members of its own.
 */
using System;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotOpenStarChest : IBotRoutineTask
    {
    }
}
