/*
 * Plays the portal a hero emerges from. AdjustPositionAndWatch moves the portal onto the hero,
 * puts the hero to sleep and starts HideHero_Coroutine. That coroutine draws the hero's materials
 * just after the portal's cutoff material, hides the shadow and marker, and later plays "Show".
 * When the camera's map flight ends, ShowHero stops that coroutine and plays "Show" with sound.
 * OnPortalShowStart and OnPortalShowEnd move the State machine forward. Reaching Visible from
 * BecomingVisible starts ShowHero_Coroutine, which walks the hero out, restores rendering and
 * finally deactivates the portal. Reaching Invisible from BecomingInvisible wakes the hero.
 */
using Core.InGameModels;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZenleRix;

public class PortalController : DestroyableSingleton<PortalController>
{
    [SerializeField]
    private MeshRenderer cutoffRenderer;
    public float heroLeftDistance = 2.0f;
    public Action<PortalState, PortalState> onPortalStateChange;
    public Transform heroPositionPlaceHolder;
    public AudioEvent openPortalAudio;
    private int originCutoffQueueRender;

    public PortalState State
    {
        get
        {
            return state;
        }
        private set
        {
            // The listener and InternalOnStateChange run before the new value is stored, so inside
            // them State still reads the old state.
            if (value != state)
            {
                if (onPortalStateChange != null)
                {
                    onPortalStateChange(state, value);
                }
                InternalOnStateChange(state, value);
                state = value;
            }
        }
    }
    private Hero hero;
    private Vector3 heroMoveDir;
    private Animator animator;
    private List<int> originMain;
    private Material[] mainMats;
    private List<List<int>> originOthers;
    private Renderer[] otherRenderers;
    private Coroutine hideCoroutine;
    private Coroutine showCoroutine;
    private PortalState state;

    public void AdjustPositionAndWatch(Hero hero)
    {
        // Shifts the whole portal so that heroPositionPlaceHolder lands exactly on the hero.
        var offset = hero.Position - heroPositionPlaceHolder.position;
        transform.position += offset;
        this.hero = hero;
        hero.Sleep();
        hideCoroutine = StartCoroutine(HideHero_Coroutine());
    }

    public void ShowHero()
    {
        if (animator == null)
        {
            Debug.LogError("Null animator on ShowHero");
        }
        // Stopping the hide coroutine keeps its delayed "Show" from playing a second time. It also
        // means AdjustPositionAndWatch must have run first.
        StopCoroutine(hideCoroutine);
        animator.Play("Show");

        AudioPool.instance.PlayEvent(openPortalAudio, transform.position);
    }

    protected override void Awake()
    {
        base.Awake();
        originCutoffQueueRender = cutoffRenderer.material.renderQueue;
        // The exit direction runs from the placeholder toward the portal's origin and is fixed
        // once in Awake.
        heroMoveDir = (transform.position - heroPositionPlaceHolder.position).normalized;
        state = PortalState.Invisible;
        animator = GetComponent<Animator>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (CameraController.instance != null)
        {
            CameraController.instance.onMapFlightFinished -= OnMapFlightFinished;
        }
    }

    private void InternalOnStateChange(PortalState old, PortalState current)
    {
        if (old == PortalState.BecomingVisible && current == PortalState.Visible)
        {
            // The null check keeps a second walk-out coroutine from starting while one is still
            // running.
            if (showCoroutine == null) showCoroutine = StartCoroutine(ShowHero_Coroutine());
        }
        if (old == PortalState.BecomingInvisible && current == PortalState.Invisible)
        {
            hero.WakeUp();
        }
    }



    private void Start()
    {
        CameraController.instance.onMapFlightFinished += OnMapFlightFinished;
    }

    private void OnMapFlightFinished()
    {
        ShowHero();
    }

    private void OnPortalShowStart()
    {
        if (State == PortalState.Invisible)
        {
            State = PortalState.BecomingVisible;
        }
        if (State == PortalState.BecomingInvisible)
        {
            State = PortalState.Invisible;
        }
    }

    private void OnPortalShowEnd()
    {
        // The two checks run in order, so a BecomingVisible portal passes through Visible,
        // starting the walk-out, and leaves this call as BecomingInvisible.
        if (State == PortalState.BecomingVisible)
        {
            State = PortalState.Visible;
        }
        if (State == PortalState.Visible)
        {
            State = PortalState.BecomingInvisible;
        }
    }

    private IEnumerator HideHero_Coroutine()
    {
        // cache original values
        originMain = new List<int>();
        mainMats = hero.EntityView.RendSettings.mainRenderer.materials;
        for (int i = 0; i < mainMats.Length; i++)
        {
            originMain.Add(mainMats[i].renderQueue);
            // One above the cutoff renderer's queue makes the hero draw after the portal's cutoff
            // material. The original queues are saved so ShowHero_Coroutine can put them back.
            mainMats[i].renderQueue = originCutoffQueueRender + 1;
        }

        originOthers = new List<List<int>>();
        otherRenderers = hero.EntityView.RendSettings.otherRenderers;
        for (int i = 0; i < otherRenderers.Length; i++)
        {
            var origin = new List<int>();
            var mats = otherRenderers[i].materials;
            for (int j = 0; j < mats.Length; j++)
            {
                origin.Add(mats[j].renderQueue);
                mats[j].renderQueue = originCutoffQueueRender + 1;
            }
            originOthers.Add(origin);
        }

        if (hero.EntityView.RendSettings.blobShadowRenderer != null)
        {
            hero.EntityView.RendSettings.blobShadowRenderer.enabled = false;
        }
        if (hero.EntityView.RendSettings.markerTransform != null)
        {
            hero.EntityView.RendSettings.markerTransform.gameObject.SetActive(false);
        }
        // wait for the map flight finish
        yield return new WaitForSeconds(1.0f + CameraController.MapFlightTime);
        animator.Play("Show");
    }

    private IEnumerator ShowHero_Coroutine()
    {
        hero.EnabledMovement = true;
        bool wasSimleGoOutOfPortal = true;
        // The first target lies 1.25 times heroLeftDistance past the portal, which is 2.5 units
        // with the default of 2.
        hero.MoveTargetPosition = transform.position + heroMoveDir * heroLeftDistance * 1.25f; ;
        float startTime = Time.time;
        while (true)
        {
            var portalToHero = transform.position - hero.Position;
            float dot = Vector3.Dot(portalToHero, heroMoveDir);
            // A negative dot means the hero is already past the portal along the exit direction.
            // The loop ends there once the hero is within 1 unit of its target on the XZ plane.
            if (dot < 0 && (hero.MoveTargetPosition - hero.Position).SqrMagnitudeXZ() < 1)
            {
                break;
            }
            yield return new WaitForSeconds(0.1f);
            // Once only, after one second and outside playback mode, the target switches to the
            // hero AI's default attacker move.
            if (wasSimleGoOutOfPortal && startTime + 1.0f < Time.time)
            {
                wasSimleGoOutOfPortal = false;
                if (!Core.GameplayManager.instance.GameSetup.isInPlaybackMode)
                {
                    if (hero.Controller == null)
                    {
                        Debug.LogError("Null hero controller");
                    }
                    else
                    {
                        var heroAIController = hero.Controller.AIController as HeroAIController;
                        if (heroAIController == null)
                        {
                            Debug.LogError("Null hero AI controller");
                        }
                        else
                        {
                            hero.MoveTargetPosition = heroAIController.AttackerDefaultMove();
                        }
                    }
                }
            }
            // Checked every 0.1 seconds, this caps the walk-out at about 1.5 seconds even if the
            // hero never reaches its target.
            if (startTime + 1.5f < Time.time)
            {
                break;
            }
        }

        animator.Play("Hide");

        // The restore indexes the cached lists, so it assumes the renderers still have the same
        // material counts as when they were cached.
        for (int i = 0; i < mainMats.Length; i++)
        {
            mainMats[i].renderQueue = originMain[i];
        }

        for (int i = 0; i < otherRenderers.Length; i++)
        {
            var mats = otherRenderers[i].materials;
            for (int j = 0; j < mats.Length; j++)
            {
                mats[j].renderQueue = originOthers[i][j];
            }
        }

        if (hero.EntityView.RendSettings.blobShadowRenderer)
        {
            hero.EntityView.RendSettings.blobShadowRenderer.enabled = true;
        }
        if (hero.EntityView.RendSettings.markerTransform)
        {
            hero.EntityView.RendSettings.markerTransform.gameObject.SetActive(true);
        }
        // Waits for the "Hide" animation, then deactivates the portal and clears showCoroutine so
        // a later Visible state can start a new walk-out.
        yield return new WaitForSeconds(1.5f);
        gameObject.SetActive(false);
        showCoroutine = null;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Marks the point heroLeftDistance along the exit direction; heroMoveDir stays zero until
        // Awake has run.
        Gizmos.DrawSphere(transform.position + heroMoveDir * heroLeftDistance, 0.2f);
    }
}
