/*
 * Registers this object's Camera with the persistent CameraManager on Awake and unregisters it on
 * destroy, doing nothing if either is missing.
 */
using UnityEngine;

public class CameraToManagerAttacher : MonoBehaviour
{
	Camera camera;

	void Awake()
	{
		camera = GetComponent<Camera>();
		if( PersistentSingleton<CameraManager>.instance != null && camera != null )
			PersistentSingleton<CameraManager>.instance.Add( camera );
	}


	void OnDestroy()
	{
		if( PersistentSingleton<CameraManager>.instance != null && camera != null )
			PersistentSingleton<CameraManager>.instance.Remove( camera );
	}
}
