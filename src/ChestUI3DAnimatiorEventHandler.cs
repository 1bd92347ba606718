/*
 * Receives animation events on the chest skin's animator object and forwards them to callbacks
 * given to Init, skipping any whose callback is null. The two sound methods play chest jump or
 * shake audio for a base chest, or when the chest's main renderer is active in the hierarchy.
 */
using System;
using UnityEngine;

public class ChestUI3DAnimatiorEventHandler : MonoBehaviour
{
    private ChestUI3D chest;
    private Action onCardOutOfChestStart;
    private Action onCardOutOfChestEnd;
    private Action onCardOutOfScreenStart;
    private Action onCardOutOfScreenEnd;
    private Action onCardHalfRotation;
    private bool isBaseChest;

    /// <summary>
    /// Replaces every callback at once; any left out become null and their events then do nothing.
    /// </summary>
    public void Init(ChestUI3D chest, Action onCardOutOfChestStart = null, Action onCardOutOfChestEnd = null, Action onCardOutOfScreenStart = null, Action onCardOutOfScreenEnd = null, Action onCardHalfRotation = null, bool isBaseChest = false)
    {
        this.chest = chest;
        this.onCardOutOfChestStart = onCardOutOfChestStart;
        this.onCardOutOfChestEnd = onCardOutOfChestEnd;
        this.onCardOutOfScreenStart = onCardOutOfScreenStart;
        this.onCardOutOfScreenEnd = onCardOutOfScreenEnd;
        this.onCardHalfRotation = onCardHalfRotation;
        this.isBaseChest = isBaseChest;
    }

    public void SFXOnJump()
    {
        // && binds tighter than ||, so a base chest always plays, while otherwise the chest must
        // be non-null with its main renderer active.
        if (isBaseChest || chest != null && chest.Skin.rendererSettings.mainRenderer.gameObject.activeInHierarchy)
        {
            GlobalAudioContainer.instance.PlayChestJump();
        }
    }

    public void SFXOnShake()
    {
        if (isBaseChest || chest != null && chest.Skin.rendererSettings.mainRenderer.gameObject.activeInHierarchy)
        {
            GlobalAudioContainer.instance.PlayChestShake();
        }
    }

    /// <summary>
    /// These private methods are called by name from animation events on this GameObject.
    /// </summary>
    void OnCardOutOfChestStart()
    {
        if (onCardOutOfChestStart != null)
        {
            onCardOutOfChestStart();
        }
    }

    void OnCardOutOfChestEnd()
    {
        if (onCardOutOfChestEnd != null)
        {
            onCardOutOfChestEnd();
        }
    }

    void OnCardOutOfScreenStart()
    {
        if (onCardOutOfScreenStart != null)
        {
            onCardOutOfScreenStart();
        }
    }

    void OnCardOutOfScreenEnd()
    {
        if (onCardOutOfScreenEnd != null)
        {
            onCardOutOfScreenEnd();
        }
    }

    void OnCardHalfRotation()
    {
        if (onCardHalfRotation != null)
        {
            onCardHalfRotation();
        }
    }
}
