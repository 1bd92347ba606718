using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the game's cameras (each registers itself through CameraToManagerAttacher) and tells the
/// aspect ratio of the viewport they draw into.
/// </summary>
public class CameraManager : PersistentSingleton<CameraManager>
{
	private readonly List<Camera> cameras = new List<Camera>();

	public void Add(Camera camera)
	{
		if (!cameras.Contains(camera))
		{
			cameras.Add(camera);
		}
	}

	public void Remove(Camera camera)
	{
		cameras.Remove(camera);
	}

	/// <summary>
	/// Width over height of the viewport: the first live managed camera's, else the screen's.
	/// </summary>
	public float GetViewportAspectRatio()
	{
		cameras.RemoveAll(camera => camera == null);
		if (cameras.Count > 0)
		{
			Rect rect = cameras[0].pixelRect;
			if (rect.height > 0f)
			{
				return rect.width / rect.height;
			}
		}
		return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
	}
}
