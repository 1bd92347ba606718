/*
 * Draws an editor gizmo at the centre of this object's renderer bounds and removes itself in
 * Awake.
 */
using UnityEngine;

public class SphereGizmosBoundsCenter : MonoBehaviour
{
	public float viewSize = .1f;

	void Awake()
	{
		Destroy(this);
	}

	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(GetComponent<Renderer>().bounds.center, viewSize);
	}
}
