using UnityEngine;

/// <summary>
/// The frame drawn around a building being edited on the base, with the colliders used to grab
/// it.
/// </summary>
public class BuildViewFrame : MonoBehaviour
{
	public Renderer moveFrameRenderer;
	public Renderer moveFrameBGRenderer;
	public ParticleSystem moveFrameParticles;
	public Transform frameBG;
	public Collider moveFrameCollider;
	public Collider marginBoundsCollider;
}
