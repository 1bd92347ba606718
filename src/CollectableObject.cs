using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A pickup collected either by a pointer tap on its collider or automatically after
/// autoCollectionWaitTime seconds. Collecting raises onPreCollect, slides the object over 20 frames
/// toward a point 30 units in front of the scene under viewportPosition on the main camera, then
/// raises onCollect and destroys it. Each event is cleared after it fires, and the collecting flag
/// turns away later attempts.
/// </summary>
public class CollectableObject : MonoBehaviour
{
	public event Action<CollectableObject> onPreCollect;
	public event Action<CollectableObject> onCollect;

	public Vector2 viewportPosition;

	public int count;

	[HideInInspector]
	public bool CanCollect = true;

	public float autoCollectionWaitTime = 1f;

	private bool collecting;

	private LayerMask raycastMask;

	private new Collider collider;

	protected virtual IEnumerator Start()
	{
		collider = GetComponent<Collider>();
		raycastMask = 1 << LayerMask.NameToLayer("Collectable");
		Singleton<PointerController>.instance.eventPointerDown += OnPointerDown;
		// An infinite wait time turns off auto-collection, leaving only taps.
		if (autoCollectionWaitTime != float.PositiveInfinity)
		{
			yield return new WaitForSeconds(autoCollectionWaitTime);
			StartCoroutine(Collect());
		}
	}

	protected virtual void OnDestroy()
	{
		if ((bool)Singleton<PointerController>.instance)
		{
			Singleton<PointerController>.instance.eventPointerDown -= OnPointerDown;
		}
	}

	private void OnPointerDown(int pointerId, Vector2 screenPos)
	{
		Ray ray = DestroyableSingleton<CameraController>.instance.Cam.ScreenPointToRay(screenPos.ToVec3XY());
		RaycastHit hitInfo;
		// The ray is masked to the Collectable layer, and the hit must be this object's own
		// collider, so overlapping pickups don't collect each other.
		if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, raycastMask) && CanCollect && hitInfo.collider.Equals(collider))
		{
			StartCoroutine(Collect());
		}
	}

	private IEnumerator Collect()
	{
		if (collecting)
		{
			yield break;
		}
		if (this.onPreCollect != null)
		{
			this.onPreCollect(this);
		}
		this.onPreCollect = null;
		collecting = true;
		RaycastHit info;
		Physics.Raycast(Camera.main.ViewportPointToRay(viewportPosition), out info);
		// The target is pulled back 30 units along the line toward the camera, so it sits in front
		// of the surface that was hit.
		Vector3 pos = info.point + (Camera.main.transform.position - info.point).normalized * 30f;
		Transform trans = base.transform;
		int steps = 20;
		// The move is split into 20 equal steps, one per frame, to reach pos on the last step.
		Vector3 delta = (pos - trans.position) / steps;
		for (int i = 0; i < steps; i++)
		{
			trans.Translate(delta);
			yield return null;
		}
		if (this.onCollect != null)
		{
			this.onCollect(this);
		}
		this.onCollect = null;
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
