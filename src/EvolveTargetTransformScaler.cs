/*
 * Each frame copies the source transform's local scale onto the target; both fields must be
 * assigned.
 */
using UnityEngine;

// -----------------------------------------------------------------

public class EvolveTargetTransformScaler : MonoBehaviour
{
	public Transform sourceTransform;
	public Transform targetTransform;

	// -----------------------------------------------------------------

	void Update()
	{
		targetTransform.localScale = sourceTransform.localScale;
	}
}
