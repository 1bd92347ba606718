using System;
using UnityEngine;

namespace ZenleRix
{
	/// <summary>
	/// One mixing category of the AudioPool: its type and its volume scalar (0 to 1, default 1).
	/// Emitters playing a sound of this type scale their volume by it.
	/// </summary>
	[Serializable]
	public class AudioCategory
	{
		public AudioCategoryType categoryType;

		[Range(0f, 1f)]
		[SerializeField]
		private float volumeScalar = 1f;

		public void SetVolumeScalar(float volume)
		{
			volumeScalar = Mathf.Clamp01(volume);
		}

		public float GetVolumeScalar()
		{
			return volumeScalar;
		}
	}
}
