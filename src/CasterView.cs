/*
 * Adds a summon sound to the mover view: after the base state handling runs, entering Cast plays
 * the summon audio event at the entity's transform when both audio settings exist.
 */
using UnityEngine;

public abstract class CasterView : MoverView
{
    #region public methods
    protected override void OnStateChanged(Core.InGameModels.Entity target, Core.Enums.EntityState before, Core.Enums.EntityState after)
    {
        base.OnStateChanged(target, before, after);

        if (after == Core.Enums.EntityState.Cast &&
            AudioSettings != null &&
            AudioSettings.summon != null)
        {
            ZenleRix.AudioPool.instance.PlayEvent(AudioSettings.summon, Entity.Trans);
        }
    }
    #endregion
}
