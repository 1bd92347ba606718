/*
 * Spawns a pooled effect under FXPoolController's transform instead of this hierarchy, and adds a
 * follower tracking this object's position, plus rotation when followRot is set. On disable it
 * detaches the follower and releases the effect after releaseDelay.
 */
using UnityEngine;

public class SpawnHierarchyIndependentVFX : MonoBehaviour
{
	public Transform prefab;
	public float releaseDelay = 0f;
	public bool followRot = false;
	
	private Transform vfx;
	private TransformFollow follow;

	void Awake() {
		if(prefab != null) {
			vfx = FXPoolController.CreateFxEffect<Transform>(prefab, FXPoolController.Transform, transform.position, Quaternion.identity, -1);
			if(followRot) follow = vfx.GetOrAddComponent<PositionNRotationFollow>();
			else follow = vfx.GetOrAddComponent<PositionFollow>();
			follow.SetTarget(transform);
		}
	}

	void OnEnable() {
		// Awake has already spawned an effect by the first enable, so this only respawns after an
		// OnDisable release.
		if(vfx == null) Awake();
	}

	void OnDisable() {
		if(vfx != null) {
			if(follow != null) follow.SetTarget(null);
			FXPoolController.ReleaseAfterTime(vfx, releaseDelay);
			vfx = null;
			follow = null;
		}
	}
}
