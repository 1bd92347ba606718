/*
 * When isTestEnabled is set, places a test area in each loaded level and then moves the camera
 * container after a short delay. A left click while a letter key is held spawns the matching
 * effect prefab where the click ray meets the ground plane. Q, Z, W, E, A, S, D and F each map to
 * one prefab.
 */
using UnityEngine;
using Core;

public class VFXTestInputController : MonoBehaviour
{
	public bool isTestEnabled;

	public Transform vfxTestArea;

	public Transform healEffectPrefab;
	public Transform thunderEffectPrefab;
	public Transform meteorEffectPrefab;
	public Transform buildingPuffEffectPrefab;

	public Transform afterTowerHitEffectPrefab;
	public Transform afterChestHitEffectPrefab;

	public Transform spawnEffectPrefab;
	public Transform freezeEffectPrefab;

	/// <summary>
	/// A horizontal plane at y = 0, used to turn clicks into ground points.
	/// </summary>
	static readonly Plane XZPlane = new Plane(Vector3.up, Vector3.zero);

	private void OnLevelWasLoaded(int level)
	{
		if (isTestEnabled)
		{
			Instantiate(vfxTestArea, new Vector3(0, 0, -11), Quaternion.identity);
			// MoveCamera is passed to GameManager.UseAfterTime with a delay of 0.2.
			GameManager.instance.UseAfterTime(0.2f, MoveCamera);
		}
	}

	void MoveCamera()
	{
		// Nothing happens if no object named CameraContainer exists.
		GameObject camObj = GameObject.Find("CameraContainer");
		if(camObj)
		{
			camObj.transform.position = new Vector3(-2, 6.05f, -17);
		}
	}

	private void Update()
	{
		if (isTestEnabled && Input.GetMouseButtonDown(0))
		{
			float d;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			Vector3 p;
			// If the ray misses the plane, p stays at the origin and the effects spawn there.
			p = new Vector3();
			if (XZPlane.Raycast(ray, out d))
			{
				p = ray.GetPoint(d);
				p.y = 0;
			}

			// Each key is checked separately, so holding several keys spawns several effects at
			// the same point from one click.
			if (Input.GetKey(KeyCode.Q))
			{
				Debug.Log(p);
				FXPoolController.CreateFxEffect(healEffectPrefab, null, p, Quaternion.identity);
			}

			if (Input.GetKey(KeyCode.Z))
			{
				Debug.Log(p);
				FXPoolController.CreateFxEffect(buildingPuffEffectPrefab, null, p, Quaternion.identity);
			}

			if (Input.GetKey(KeyCode.W))
			{
				Debug.Log(p);
				FXPoolController.CreateFxEffect(meteorEffectPrefab, null, p, Quaternion.identity);
			}

			if (Input.GetKey(KeyCode.E))
			{
				Debug.Log(p);
				FXPoolController.CreateFxEffect(thunderEffectPrefab, null, p, Quaternion.identity);
			}

			if (Input.GetKey(KeyCode.A))
			{
				Debug.Log(p);
				FXPoolController.CreateFxEffect(afterTowerHitEffectPrefab, null, p, Quaternion.identity);
			}

			if (Input.GetKey(KeyCode.S))
			{
				Debug.Log(p);
				FXPoolController.CreateFxEffect(afterChestHitEffectPrefab, null, p, Quaternion.identity);
			}

			if (Input.GetKey(KeyCode.D))
			{
				Debug.Log(p);
				FXPoolController.CreateFxEffect(spawnEffectPrefab, null, p, Quaternion.identity);
			}

			if (Input.GetKey(KeyCode.F))
			{
				Debug.Log(p);
				FXPoolController.CreateFxEffect(freezeEffectPrefab, null, p, Quaternion.identity);
			}
		}
    }
}
