/*
 * Forwards Unity's renderer visibility callbacks as one event carrying this GameObject and whether
 * any camera now sees it.
 */
using UnityEngine;

public class RenderChecker : MonoBehaviour
{
	public delegate void OnVisibleChange(GameObject go, bool isVisible);
	public event OnVisibleChange onVisibleChange;

	void OnBecameInvisible() {
		if(onVisibleChange != null) onVisibleChange(gameObject, false);
	}

	void OnBecameVisible() {
		if(onVisibleChange != null) onVisibleChange(gameObject, true);
	}
}
