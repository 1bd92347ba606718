/*
 * Hero view that, for heroes on the local player's team, marks the hero's attack target.
 * Initialize subscribes to onAttackTargetChanged. Each change restarts a coroutine that moves the
 * marker onto the target every frame until the target is cleared or dead, and plays a bounce sized
 * to the target. OnDestroy unsubscribes and destroys the marker.
 */
using Core.Delegates;
using Core.Enums;
using Core.InGameModels;
using UnityEngine;

public class HeroView : CasterView
{
    private Transform attackTargetSelection;
    private Coroutine selectionFollowCoroutine;
    private Transform overheadAttackTargetSelection;

    private Coroutine targetingAnimationBounceCoroutine;
    private Entity lastTargetingAnimationTarget;

    public Hero Hero { get; private set; }

    public override void Initialize(Entity entity)
    {
        base.Initialize(entity);
        Hero = (Hero)entity;
        // Only local-team heroes create the marker and subscribe; for other heroes
        // attackTargetSelection stays null.
        if (Player.LocalPlayer.Team  == entity.Team)
        {
            SetupAttackTargetFollow();
        }
    }

    public void PlayTargetingAnimation(Entity target, bool force = false)
    {
        if (target == null)
            return;

        // Repeats on the same target are skipped unless forced. The bounce clears the last target
        // when it ends, so that target can bounce again later.
        if (lastTargetingAnimationTarget != null && lastTargetingAnimationTarget == target && !force)
            return;

        var onground = attackTargetSelection.Find("OnGround");
        if (onground)
        {
            if (targetingAnimationBounceCoroutine != null)
                StopCoroutine(targetingAnimationBounceCoroutine);

            // Final marker width is targetMarkerScaleFactor times the target's diameter, shaped by
            // the bounce curves. A factor of 1.2 and a radius of 0.5 give 1.2.
            targetingAnimationBounceCoroutine = StartCoroutine(TargetingAnimationBounce(onground, target.EntityView.RendSettings.targetMarkerScaleFactor * target.Radius * 2));

            lastTargetingAnimationTarget = target;
        }
    }

    protected override void OnDisable()
    {
        // Forgets the follow coroutine handle and hides the marker while the hero is disabled.
        selectionFollowCoroutine = null;
        if (attackTargetSelection)
            attackTargetSelection.gameObject.SetActive(false);

        base.OnDisable();
    }

    protected override void OnDestroy()
    {
        StopAllCoroutines();
        if (Hero)
        {
            Hero.onAttackTargetChanged -= OnHeroAttackTargetChange;
        }
        // The marker lives under the FX pool, not under the hero, so it is destroyed here
        // explicitly.
        if (attackTargetSelection)
            DestroyImmediate(attackTargetSelection.gameObject);

        base.OnDestroy();
    }

    private void SetupAttackTargetFollow()
    {
        attackTargetSelection = Instantiate(Resources.Load<Transform>("Other/AttackTargetSelection"));
        // Parenting to the FX pool transform lets the marker move independently of the hero.
        attackTargetSelection.parent = FXPoolController.Transform;
        attackTargetSelection.gameObject.SetActive(false);
        Hero.onAttackTargetChanged += OnHeroAttackTargetChange;
    }

    private void OnHeroAttackTargetChange(Attacker source, Entity oldTarget, Entity newTarget)
    {
        // Any running follow loop is stopped before a new one starts, so only one loop moves the
        // marker.
        if (selectionFollowCoroutine != null)
        {
            StopCoroutine(selectionFollowCoroutine);
            selectionFollowCoroutine = null;
        }

        if (newTarget != null)
        {
            attackTargetSelection.gameObject.SetActive(true);

            overheadAttackTargetSelection = attackTargetSelection.Find("OverHead");
            if (overheadAttackTargetSelection)
            {
                // Lifts the overhead part to the target's health bar height, relative to the
                // target's position.
                overheadAttackTargetSelection.localPosition = new Vector3(0.0f, newTarget.EntityView.RendSettings.healthBarOrigin.position.y - newTarget.Position.y, 0.0f);
            }

            PlayTargetingAnimation(newTarget);

            selectionFollowCoroutine = StartCoroutine(FolowAttackTargetWithSelection());
        }
        else
        {
            attackTargetSelection.gameObject.SetActive(false);
        }
    }

    private System.Collections.IEnumerator TargetingAnimationBounce(Transform onground, float targetScale)
    {
        float startTime = Time.time;
        // Runs for one second, sampling the hero's X and Z bounce curves at the elapsed time.
        while ((Time.time - startTime) <= 1.0f)
        {
            float t = Time.time - startTime;
            var scaleX = Hero.targetingAnimationBounceX.Evaluate(t);
            var scaleZ = Hero.targetingAnimationBounceZ.Evaluate(t);
            if (onground)
            {
                onground.localScale = new Vector3(scaleX * targetScale, 1.0f, scaleZ * targetScale);
            }

            yield return null;
        }
        targetingAnimationBounceCoroutine = null;
        lastTargetingAnimationTarget = null;
    }


    private System.Collections.IEnumerator FolowAttackTargetWithSelection()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        // Stops when the target is cleared or dead, or the marker is gone, then hides the marker.
        while (Hero.AttackTarget != null && attackTargetSelection != null && Hero.AttackTarget.State != EntityState.Dead)
        {
            attackTargetSelection.position = Hero.AttackTarget.Position;            
            yield return wait;
        }

        attackTargetSelection.gameObject.SetActive(false);
        selectionFollowCoroutine = null;
    }
}
