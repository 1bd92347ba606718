/*
 * Declares a bot routine task type that adds no members of its own.
 */
using Assets.Scripts.AI.BotPlayer;
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    public class BotHandleFTUEEvent : IBotRoutineTask
    {
    }
}
