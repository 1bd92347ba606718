/*
 * Serializable inspector references to a chest's renderers and anchor transforms, grouped by the
 * chest role that uses them.
 */
using UnityEngine;
using System;

[Serializable]
public class UserChestRenderSettings
{
    public Renderer mainRenderer;
    public Renderer[] otherRenderers;
    public Transform numberRoot;
    public Transform cardVFXRoot;

    [Header("Used as HeroSelectionChest")]
    public Renderer blobShadowRenderer;

    [Header("Used as RewardChest")]
    public Transform cardSetRoot;

    [Header("Used as UserChest")]
    public Transform openButtonOrigin;
}
