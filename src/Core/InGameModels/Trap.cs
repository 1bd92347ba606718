/*
 * Base class for traps that replays their triggering. SetPlaybackData stores when the trap fired,
 * and playback triggers the trap once, after that time has passed.
 */
using UnityEngine;
using Core.Enums;
using Core.InitData;
using Core.Settings;
using Core.InGameModels.Statistics;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;

namespace Core.InGameModels
{
    [SelectionBase]
    public abstract class Trap : Attacker
    {
        public bool multiTarget;
        /// <summary>
        /// Recorded trigger time for replay; -1, or any value at or below 0, means there is nothing
        /// to replay.
        /// </summary>
        private float playbackTriggerTime = -1;
        protected Trap()
            : base()
        {

        }

        public override void SetPlaybackData(EntityRecordRawData raw)
        {
            base.SetPlaybackData(raw);

            TrapRecordRawData trapData = (TrapRecordRawData)raw;
            playbackTriggerTime = trapData.trapTriggerTime;
        }

        protected override void PlaybackInternal(float t)
        {
            base.PlaybackInternal(t);

            /// trigger trap view
            if (t > playbackTriggerTime && playbackTriggerTime > 0)
            {
                // Fires with an empty target list, then resets to -1 so the trigger replays only
                // once.
                Trigger(new System.Collections.Generic.List<Entity>());
                playbackTriggerTime = -1;
            }
        }
    }
}
