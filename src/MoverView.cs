/*
 * View for moving units that reacts to the mover's off-mesh-link progress each frame. Ghost-form
 * movers play an effect and switch visibility when leaving and landing. Other movers are lifted
 * and squashed by curves along the link, with their blob hidden while on it. It also sets run
 * speed from the mover's view-to-logic ratio, and faces the move destination when there is no
 * valid target.
 */
using Core.Enums;
using Core.InGameModels;
using ZenleRix;
using UnityEngine;

public class MoverView : AttackerView
{
    public Mover Mover { get; private set; }

    /// <summary>
    /// Reset on enable, so changes are detected starting from 0.
    /// </summary>
    float lastOffMeshProgress;
    /// <summary>
    /// Holds the last landed state applied to visibility; it starts false.
    /// </summary>
    bool lastVisibilityModifiedByOffmeshProgress;


    public override void Initialize(Entity entity)
    {
        base.Initialize(entity);
        Mover = (Mover) entity; 
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        lastOffMeshProgress = 0;
    }
    protected override void Update()
    {
        base.Update();
        UpdateMoveOverOffMeshLInk();
    }

    private void UpdateMoveOverOffMeshLInk()
    {

        Transform visualPartTransform = Skin.transform;
        float newVal = Mover.OnOffMeshLinkProgress;

        if (Mover.HasGhostForm)
        {

            // Work is done only when progress changes, and progress 0 counts as landed.
            if(lastOffMeshProgress != newVal)
            {
                lastOffMeshProgress = newVal;
                var landProgress = newVal == 0;
                // The effect and the visibility toggle fire only on transitions between on-link
                // and landed.
                if (lastVisibilityModifiedByOffmeshProgress != landProgress)
                {
                    if (VfxSettings.ghostStateChangeVFX)
                    {
                        FXPoolController.CreateFxEffect(VfxSettings.ghostStateChangeVFX, FXPoolController.Transform, Mover.Position, Quaternion.identity);
                    }
                    lastVisibilityModifiedByOffmeshProgress = landProgress;
                    SetVisualPartVisibile(landProgress);
                }
            }
        }
        else
        {
            if (lastOffMeshProgress != newVal)
            {
                lastOffMeshProgress = newVal;
                var tmpPos = visualPartTransform.position;
                // The height is absolute: base height times the curve value at the current
                // progress, replacing world y.
                visualPartTransform.position = new Vector3(tmpPos.x, VfxSettings.onOffMeshLinksBaseHeigh * VfxSettings.onOffMeshLinksHeighMultiplier.Evaluate(lastOffMeshProgress), tmpPos.z);

                var tmpScale = visualPartTransform.localScale;
                visualPartTransform.localScale = new Vector3(tmpScale.x, VfxSettings.onOffMeshLinksScaleY.Evaluate(lastOffMeshProgress),
                                                                         tmpScale.z);
                var landProgress = newVal == 0;
                if (lastVisibilityModifiedByOffmeshProgress != landProgress)
                {
                    lastVisibilityModifiedByOffmeshProgress = landProgress;
                    SetBlobVisible(landProgress);
                }

            }
        }
    }

    public override void UpdateAnimationSpeed()
    {
        switch (attacker.State)
        {
            case EntityState.Stay:
            case EntityState.Run:
                if (Entity.showLog)
                    this.Log("UpdateAnimationSpeed Mover.Run: {0} > {1}", AnimController.CurrentAnimationState.speed, AnimSettings.runAnimSpeedScale * 1.0f / Mover.MoverViewToLogicMultiplier);
                // Speed is runAnimSpeedScale divided by MoverViewToLogicMultiplier, so 1.2 / 2
                // plays at 0.6.
                AnimController.SetSpeed(AnimSettings.runAnimSpeedScale * 1.0f / Mover.MoverViewToLogicMultiplier);
                break;
            default:
                base.UpdateAnimationSpeed();
                break;
        }


    }

    protected override bool GetHeadingTarget(out Vector3 result)
    {
        // Without a valid target, the view heads toward the move destination.
        if (!Mover.ValidTarget)
        {
            result = Mover.MoveTargetPosition;
            return true;
        }

        return base.GetHeadingTarget(out result);
    }
}
