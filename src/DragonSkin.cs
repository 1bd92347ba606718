using UnityEngine;

/// <summary>
/// Skin of the guardian dragon: where its spine is, where it sits in build mode, and the timing of
/// its evolution (how long the old dragon stays, how long the new one sleeps).
/// </summary>
public class DragonSkin : EntitySkin
{
	public Transform spine;
	public Vector3 buildModePositionOffset;
	public float disappearWhenEvolveDelay = 1f;
	public float wakeUpAfterEvolveTime = 3f;
}
