/*
 * A Feed-type sheep that wanders on the navmesh, bleats, and is eaten by a dragon. RandomMove runs
 * until stopped. It waits for the local player's dragon and a finished tutorial, then takes a
 * 6-unit step that is steered along toBase when near the dragon or outside the build area. It then
 * moves for moveTime and idles. The PickupProgress override stops this loop while the sheep is
 * lifted and restarts it on landing. FeedDragon slides the rig to the dragon's feed point while
 * scaling by feedScaleCurve, then destroys the sheep.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using Core.InGameModels;
using ZenleRix;
using UnityEngine;
using UnityEngine.AI;

[SelectionBase]
public class SheepView : GuardianInteractionEntityView
{
    public sealed override IType Type { get { return IType.Feed; } }

    public enum SheepMoveMode
    {
        Directional,
        NonDirectional,
    }
    public bool showLog = false;

    /// <summary>
    /// Length of each wander step.
    /// </summary>
    float searchCircleLen = 6;
    /// <summary>
    /// How far ahead along the sheep's facing a step starts in Directional mode.
    /// </summary>
    float directionalMovePointOffset = 4;


    public AnimationCurve feedScaleCurve;

    [Header("Sheep movement settings")]
    public SheepMoveMode sheepMoveMode;
    public float timeOffset;
    public float moveTime;
    public float idleTime;

    public AudioEvent voice;

    public float voiceInterval = 5;
    /// <summary>
    /// Static, so the voice cooldown is shared by all sheep.
    /// </summary>
    static float lastVoicePlay;

    private float lastRandomUpdateTime;

    private bool isMoving;

    /// <summary>
    /// Sets the pull direction out of the build area; steps away from the dragon use its negation.
    /// </summary>
    private Vector3 toBase = new Vector3(-.5f, 0, 0);
    private Core.InGameModels.Entity dragon;
    private bool movementEnabled = false;

    Coroutine randomMoveCor = null;

    bool disableMovement;


    public override float PickupProgress
    {
        get
        {
            return base.PickupProgress;
        }
        protected set
        {
            base.PickupProgress = value;

            // Landing (progress below 0.001) restarts wandering from scratch; any lift stops it.
            if (base.PickupProgress < 0.001f)
            {
                if (randomMoveCor != null)
                    StopCoroutine(randomMoveCor);
                randomMoveCor = StartCoroutine(RandomMove());
            }
            else
            {
                if (randomMoveCor != null)
                    StopCoroutine(randomMoveCor);
                randomMoveCor = null;
            }
        }
    }

    /// <summary>
    /// Works through the rig point rather than the pivot: setting it moves the whole transform by
    /// the difference.
    /// </summary>
    public Vector3 SheepRigPos
    {
        get { return shadowDistReference.position; }
        set
        {
            var diff = value - SheepRigPos;
            Trans.position += diff;
        }
    }

    public bool IsMoving
    {
        get
        {
            return isMoving;
        }
        set
        {
            // The animator is updated only on a change.
            if (value != isMoving)
            {
                isMoving = value;
                gAnimator.SetBool("IsMoving", value);
            }
        }
    }

    protected sealed override void Start()
    {
        base.Start();
        gAnimator.SetBool("DropDown", true);
        gAnimator.SetTrigger(AnimationTrigger.Appear);
        gAnimator.SetBool("IsMoving", false);

        // Wandering starts at once, but RandomMove itself waits for a dragon.
        randomMoveCor = StartCoroutine(RandomMove());
    }

    public sealed override void OnBeingPickedUp(int currentPointerId)
    {
        base.OnBeingPickedUp(currentPointerId);

        // The pickup bleat uses a one-second cooldown shared with ambient bleats.
        if (lastVoicePlay + 1 < Time.time)
        {
            lastVoicePlay = Time.time;
            Singleton<AudioPool>.instance.PlayEvent(voice, Trans, float.PositiveInfinity, false);
        }
    }

    protected override void OnInteractInternal(DragonView guardian)
    {
        StartCoroutine(FeedDragon(guardian));
        gAnimator.SetTrigger(AnimationTrigger.Feed);
    }

    protected sealed override void Update()
    {
        base.Update();
        if (this == null) return;

        // Every half second, the animator gets a random int from 0 to 99. With 5% chance, an
        // ambient bleat follows if voiceInterval has passed.
        if (lastRandomUpdateTime + 0.5f < Time.time)
        {
            lastRandomUpdateTime = Time.time;
            if (gAnimator != null)
            {
                gAnimator.SetInt("Random", Mathf.FloorToInt(UnityEngine.Random.value * 100));
            }
            if (UnityEngine.Random.value < 0.05f && lastVoicePlay + voiceInterval < Time.time)
            {
                // The cooldown restarts even when the loading screen or disabled camera suppresses
                // the sound.
                lastVoicePlay = Time.time;

                if (Singleton<AudioPool>.instance && LoadingScreen.instance && !LoadingScreen.instance.IsVisible && DestroyableSingleton<CameraController>.instance.Cam.enabled)
                {
                    Singleton<AudioPool>.instance.PlayEvent(voice, Trans, float.PositiveInfinity, false);
                }
            }
        }
        if (navAgent != null)
        {
            // A squared speed above 0.1 (about 0.32 units per second) drives the walking
            // animation.
            IsMoving = navAgent.velocity.sqrMagnitude > 0.1f;
        }
    }

    IEnumerator RandomMove()
    {
        var wait = new WaitForSeconds(0.1f);

        var rnd = Vector3.zero;
        var toBase2 = Vector3.zero;

        while (true)
        {
            while (dragon == null)
            {
                if (Player.LocalPlayer != null)
                {
                    dragon = Player.LocalPlayer.Entities.Find(x => x != null && x.IsDragon);
                }
                yield return wait;
            }

            while (disableMovement || !User.LocalUser.TutorialFinished)
            {
                yield return wait;
            }


            RandomOnUnitCircle(ref rnd);

            //Try to go away from dragon first
            var maxDistanceFromDragon = 3 * dragon.Radius;
            // A dragon radius of 2 gives a 6-unit keep-away range, compared as squared distance.
            var isInDragonRadius = (Trans.position - dragon.Trans.position).sqrMagnitude < maxDistanceFromDragon * maxDistanceFromDragon;
            var shelfOffsetDir = sheepMoveMode == SheepMoveMode.NonDirectional ? 0 : directionalMovePointOffset;

            if (isInDragonRadius)
            {
                // Inside the range, the sheep heads along -toBase with no forward offset.
                rnd = -toBase;
                shelfOffsetDir = 0;

                rnd.Normalize();
            }
            else if (!DestroyableSingleton<MapSettings>.instance.IsPointInBuildArea(Trans.position))
            {
                // Outside the build area, the random direction is biased toward toBase before
                // normalizing.
                rnd += toBase;
                rnd.Normalize();
            }
            rnd = rnd * searchCircleLen;

            var dest = Trans.position + Trans.forward * shelfOffsetDir + rnd;
            if (!isInDragonRadius)
            {
                var isNextPointInDragonRadius = (dest - dragon.Trans.position).sqrMagnitude < maxDistanceFromDragon * maxDistanceFromDragon;
                if (isNextPointInDragonRadius)
                {
                    // If the step would end inside the dragon's range, the whole offset is
                    // mirrored to the other side.
                    dest = Trans.position - (Trans.forward * shelfOffsetDir + rnd);
                }
            }

            NavMeshHit nmHit;
            // Only a navmesh point within 2 units of dest is used; otherwise the previous
            // destination stays.
            if (NavMesh.SamplePosition(dest, out nmHit, 2f, -1))
            {
                navAgent.destination = nmHit.position;
            }
            // Durations vary uniformly by ±timeOffset, so moveTime 3 with timeOffset 1 gives 2 to
            // 4 seconds. The idle after a step near the dragon is a fixed 0.75 seconds.
            yield return new WaitForSeconds(moveTime + (UnityEngine.Random.value * timeOffset) * 2 - timeOffset);
            navAgent.Stop();
            yield return new WaitForSeconds(isInDragonRadius ? 0.75f : idleTime + (UnityEngine.Random.value * timeOffset) * 2 - timeOffset);
            navAgent.Resume();
        }
    }

    internal void DisableMovement(bool disable)
    {
        disableMovement = disable;
        if (navAgent)
        {
            // Also halts the agent where it stands; the next RandomMove cycle then waits while
            // disabled.
            navAgent.destination = Trans.position;
            navAgent.Stop();
        }
    }

    private void RandomOnUnitCircle(ref Vector3 vec3)
    {
        float angle = UnityEngine.Random.Range(0, 2 * Mathf.PI);
        // Produces a horizontal unit direction from a random angle.
        vec3.Set(Mathf.Sin(angle), 0, Mathf.Cos(angle));
    }

    IEnumerator FeedDragon(DragonView dragonView)
    {
        // Missing feed point data skips the animation and destroys the sheep immediately.
        if (dragonView == null || dragonView.RendSettings == null || dragonView.RendSettings.feedYaw == null)
        {
            Debug.LogError("Missing esential data to feed visually dragon");
            Destroy(gameObject);
            yield break;
        }

        var startPos = SheepRigPos;

        float progress = 0;

        while (progress < 1)
        {
            yield return new WaitForEndOfFrame();
            if (dragonView == null)
                break;
            // Progress rises by 3 per second, so feeding takes about a third of a second. The feed
            // point is re-read each frame.
            progress += Time.deltaTime * 3;
            if (progress > 1)
            {
                progress = 1;
            }

            var moveDir = dragonView.RendSettings.feedYaw.position - startPos;
            SheepRigPos = startPos + moveDir * progress;

            var scale = feedScaleCurve.Evaluate(progress);
            Trans.localScale = new Vector3(scale, scale, scale);
        }
        // Also reached when the dragon view disappears partway through.
        Destroy(gameObject);
    }
}
