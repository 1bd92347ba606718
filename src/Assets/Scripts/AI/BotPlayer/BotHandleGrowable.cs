/*
 * Declares a bot routine task type that adds no members of its own.
 */
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    public class BotHandleGrowable : IBotRoutineTask
    {
    }
}
