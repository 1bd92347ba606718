using UnityEngine;

/// <summary>
/// Drives the circle shader from the image's rect each frame, keeping the highlight ring sized and
/// placed on the element.
/// </summary>
public class GUICirclePointerController : MonoBehaviour
{
	#pragma warning disable 0649 // Serialized field is never assigned warning
	
	public UIPro.ProImage circleImage;

	#pragma warning restore 0649

	private Vector3[] worldCorners = new Vector3[4];

	void Awake()
	{
		// We have to copy the material instance because the changes to the material
		// must only be applied to the instance of the specific UIProImage element, not colliding
		// with the original material asset.
		this.circleImage.material = new Material(this.circleImage.material);
	}

	public void SetWorldPosition(Vector3 position)
	{
		this.circleImage.rectTransform.GetWorldCorners(worldCorners);
		this.circleImage.material.SetVector("_RectWorldPos", position);
	}

	void Update ()
	{
		this.circleImage.rectTransform.GetWorldCorners(worldCorners);
		// The shader position is rewritten every frame from the rect, so any value set through
		// SetWorldPosition lasts only until the next Update.
		this.circleImage.material.SetVector("_RectWorldPos", this.circleImage.rectTransform.position);

		// The ring's start radius is half the rect's world width minus the ring width, so the
		// ring's outer edge meets the rect; a 200-wide rect with _RadiusWidth 10 gives 90.
		float oldRadius = (worldCorners[2].x - worldCorners[1].x) / 2.0f - this.circleImage.material.GetFloat("_RadiusWidth");
		this.circleImage.material.SetFloat("_StartRadius", oldRadius);
	}
}
