/*
 * Draws an editor sphere gizmo at this object and can snap the object onto the ground; Awake
 * removes the component, so nothing of it runs in play.
 */
using UnityEngine;

public class SphereGizmos : MonoBehaviour
{
	public float forceTransYOverHeightMap = 0;
	public Color color = Color.red;
	public float viewSize = .1f;

	private void Awake()
	{
		Destroy(this);
	}

	void OnDrawGizmos() {
		Transform t = transform;
		Gizmos.color = color;
		Gizmos.DrawSphere(t.position, viewSize);

		if(forceTransYOverHeightMap != 0) {
			LayerMask sphereLayerMask = 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Water") | 1 << LayerMask.NameToLayer("Heightmap");
			RaycastHit hit;
			// The ray starts 1000 units above the object and only hits Ground, Water or Heightmap
			// layers; a hit at y 5 with an offset of 2 moves the object to y 7.
			if(Physics.Raycast(new Ray(t.position + new Vector3(0, 1000, 0), Vector3.down), out hit, float.PositiveInfinity, sphereLayerMask)) {
				t.position = new Vector3(t.position.x, hit.point.y + forceTransYOverHeightMap, t.position.z);
			}
		}
	}
}
