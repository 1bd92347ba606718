using UnityEngine;
using ZenleRix;

/// <summary>
/// A sound as designed: the clips it picks from, its volume and pitch range, whether it loops and
/// its mixing category. It sits on a prefab (AssetType.AudioEventPrefab) and is played by the
/// AudioPool's emitters.
/// </summary>
public class AudioEvent : MonoBehaviour
{
	public AudioClip[] clips;

	[Range(0f, 1f)]
	public float volume = 1f;

	public float minPitch = 1f;

	public float maxPitch = 1f;

	public bool loop;

	public AudioCategoryType categoryType = AudioCategoryType.FX;

	/// <summary>
	/// Logs every use of this event.
	/// </summary>
	public bool debugLogUse;

	/// <summary>
	/// One of the clips at random; null when the event has none.
	/// </summary>
	public AudioClip PickClip()
	{
		if (clips == null || clips.Length == 0)
		{
			return null;
		}
		return clips[Random.Range(0, clips.Length)];
	}

	public float PickPitch()
	{
		return minPitch < maxPitch ? Random.Range(minPitch, maxPitch) : minPitch;
	}
}
