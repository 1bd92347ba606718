using System;
using Core.Enums;
using UnityEngine;

/// <summary>
/// The renderers and attachment points of an entity skin, set up on the skin prefab.
/// </summary>
[Serializable]
public class RendererSettings
{
	public Renderer mainRenderer;
	public Renderer[] otherRenderers = new Renderer[0];
	public Renderer blobShadowRenderer;

	[Header("Points")]
	public Transform rotationRoot;
	public Transform head;
	public Transform healthBarOrigin;
	public Transform markerTransform;
	public Transform feedYaw;
	public Transform spawnUnitTrans;
	public Transform shootTarget;

	[Header("Rotation")]
	/// <summary>
	/// Degrees a second the rotation root turns at, before attack speed scaling.
	/// </summary>
	public float rotationSpeed = 360f;
	/// <summary>
	/// Turns wider than this play the hard rotation animation.
	/// </summary>
	public float hardRotationMinAngle = 90f;
	/// <summary>
	/// Turns narrower than this are not made at all.
	/// </summary>
	public float softRotationMinAngle = 5f;

	[Header("Colors and materials")]
	public CustomRarityToColors raritiesToColors;
	public Material forceAncientMaterial;
	public Material rangeMaterial;
	/// <summary>
	/// Rarity whose colour the skin shows in the hero selection scene.
	/// </summary>
	public Rarity heroSelectionSceneSkinRarity;
	/// <summary>
	/// Scale of the target marker relative to the entity's diameter.
	/// </summary>
	public float targetMarkerScaleFactor = 1f;
}
