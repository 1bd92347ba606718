/*
 * Floating label that tracks a world transform on a canvas. Follow and Unfollow switch tracking on
 * and off, and Update hides the graphic while the target is outside the viewport or the camera's
 * LookAtBaseCurveProgress is above 0.01.
 */
using UnityEngine;

public class GUIBuildHQLockFloatingText : MonoBehaviour
{
	[SerializeField]
	private FollowTransformOnCanvas followComponent;

	[SerializeField]
	private Canvas thisCanvas;

	[SerializeField]
	private GameObject graphicRoot;

	/// <summary>
	/// True between Follow and Unfollow; Update does nothing while it is false.
	/// </summary>
	private bool following;

	public GUIBuildHQLockFloatingText()
	{
	}

	public void Follow(Transform target)
	{
		graphicRoot.SetActive(true);
		if (followComponent)
		{
			followComponent.SetTarget(target, Vector3.zero, thisCanvas);
		}
		following = true;
	}

	public void Unfollow()
	{
		if (followComponent)
		{
			followComponent.target = null;
		}
		graphicRoot.SetActive(false);
		following = false;
	}

	private void Update()
	{
		if (following && DestroyableSingleton<CameraController>.instance)
		{
			// With no follow component the graphic is hidden.
			bool visible = followComponent != null;
			if (followComponent)
			{
				Vector3 viewportPoint = DestroyableSingleton<CameraController>.instance.Cam.WorldToViewportPoint(followComponent.target.position);
				// A viewport x or y outside -1..1 counts as hidden, so x = 1.2 hides the label;
				// any progress above 0.01 also hides it.
				if (Mathf.Abs(viewportPoint.x) > 1f || Mathf.Abs(viewportPoint.y) > 1f || DestroyableSingleton<CameraController>.instance.LookAtBaseCurveProgress > 0.01f)
				{
					visible = false;
				}
				else
				{
					visible = true;
				}
			}
			if (graphicRoot.activeSelf != visible)
			{
				graphicRoot.SetActive(visible);
			}
		}
	}
}
