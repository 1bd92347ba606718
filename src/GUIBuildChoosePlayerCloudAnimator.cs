/*
 * Drives a cloud shader's "_Params" vector from serialized position and scale values, in play mode
 * and in edit mode. In play mode Awake copies the image's material so each cloud has its own
 * parameters. It also stores the cloud's screen position in "_MiddlePos" once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIBuildChoosePlayerCloudAnimator : MonoBehaviour
{
	[SerializeField]
	private Vector3 position;
	
	[SerializeField]
	public Vector3 Position
	{
		get {return this.position;}
		set
		{
			this.position = value;
			// The setters push "_Params" right away. Update also rewrites it every frame.
			this.imageMaterial.SetVector("_Params", new Vector4(position.x, position.y, 0, scale.y));
		}
	}
	
	[SerializeField]
	private Vector3 scale;
	
	[SerializeField]
	public Vector3 Scale
	{
		get {return this.scale;}
		set
		{
			this.scale = value;
			this.imageMaterial.SetVector("_Params", new Vector4(position.x, position.y, 0, scale.y));
		}
	}
	
	private Material imageMaterial;
	
	private float time = 0f;
	
	private void Awake()
	{
		this.time = 0f;
		
		var image = GetComponent<UIPro.ProImage>();
		if(image == null)
		{
			return;
		}
		
		this.imageMaterial = image.material;
		// In edit mode the image's material is used as is, with no copy and no "_MiddlePos".
		if (!Application.isPlaying)
		{
			return;
		}
		
		if(this.imageMaterial != null)
		{
			this.imageMaterial = new Material(this.imageMaterial);
			image.material = this.imageMaterial;
			// x is mirrored around half the screen width, and y is shifted up by the full pixel
			// height.
			var screenPos =  new Vector2(-DestroyableSingleton<CameraController>.instance.Cam.WorldToScreenPoint(image.rectTransform.position).x + DestroyableSingleton<CameraController>.instance.Cam.pixelWidth/2,
				DestroyableSingleton<CameraController>.instance.Cam.WorldToScreenPoint(image.rectTransform.position).y + DestroyableSingleton<CameraController>.instance.Cam.pixelHeight);
			
			this.imageMaterial.SetVector("_MiddlePos",new Vector4(screenPos.x,screenPos.y,0,0));
			return;
		}
	}
	
	private void Update()
	{
		if(this.imageMaterial == null)
		{
			return;
		}
		
		// Here the w component is scale.y minus one, and z is always 0.
		this.imageMaterial.SetVector("_Params", new Vector4(position.x, position.y, 0, scale.y - 1f));
	}
}
