/*
 * Sets the object's local scale to targetScale once, when Start runs.
 */
using UnityEngine;

public class Scaler : MonoBehaviour
{
    public Vector3 targetScale;

	void Start()
    {
        transform.localScale = targetScale;
	}
}
