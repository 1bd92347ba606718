using UnityEngine;

/// <summary>
/// A Bezier curve through control points given in this object's local space; GetPointAt returns
/// the world point at a parameter from 0 (first point) to 1 (last point).
/// </summary>
public class BezierCurve : MonoBehaviour
{
	public Vector3[] points = new Vector3[0];

	public Vector3 GetPointAt(float t)
	{
		if (points == null || points.Length == 0)
		{
			return transform.position;
		}

		t = Mathf.Clamp01(t);

		// De Casteljau: repeated linear interpolation between neighbouring points.
		Vector3[] work = (Vector3[])points.Clone();
		for (int level = work.Length - 1; level > 0; level--)
		{
			for (int i = 0; i < level; i++)
			{
				work[i] = Vector3.Lerp(work[i], work[i + 1], t);
			}
		}
		return transform.TransformPoint(work[0]);
	}
}
