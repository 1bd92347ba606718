/*
 * Serializable abstract base for recurring bot tasks, adding nothing to IBotTask.
 */
using System;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public abstract class IBotRoutineTask : IBotTask
    {
    }
}
