/*
 * Abstract root of every bot task type, giving each instance a name.
 */
using UnityEngine;

namespace Assets.Scripts.AI.BotPlayer
{
    public abstract class IBotTask
    {
        [HideInInspector]
        public string Name;

        public IBotTask()
        {
            // Uses the runtime type, so a BotSkipTutorial instance is named "BotSkipTutorial".
            this.Name = this.GetType().Name;
        }
    }
}
