/*
 * Removes its own GameObject right away when Awake runs in play mode.
 */
using UnityEngine;

public class DestroyGameObjectOnAwake : MonoBehaviour
{
	public void Awake()
	{
		if (Application.isPlaying)
		{
			DestroyImmediate(gameObject);
		}
	}
}
