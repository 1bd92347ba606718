using System;
using UnityEngine;

/// <summary>
/// Lets the player pick an image from the device's photo album. Picking needs the native album of
/// a phone; where there is none, the request fails at once.
/// </summary>
public static class ImageFromAlbumPicker
{
	/// <summary>
	/// What the picked image is for; it decides how far the image is scaled down.
	/// </summary>
	public enum ReduceQualityReason
	{
		ForTickets
	}

	public static void SelectFile(string title, ReduceQualityReason reason, Action<Texture2D> onPicked, Action onFailed)
	{
		// No native album on this platform: nothing can be picked.
		Debug.LogWarning("ImageFromAlbumPicker: no photo album on this platform");
		if (onFailed != null)
		{
			onFailed();
		}
	}
}
