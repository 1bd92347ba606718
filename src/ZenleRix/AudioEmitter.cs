using UnityEngine;

namespace ZenleRix
{
	/// <summary>
	/// Plays one AudioEvent at a time through an AudioSource on the same object. The volume follows
	/// the event's volume, its category volume in the AudioPool and the mute settings.
	/// </summary>
	public class AudioEmitter : MonoBehaviour
	{
		public enum PlayMode
		{
			/// <summary>
			/// A new event stops the one playing.
			/// </summary>
			Interrupt
		}

		public PlayMode m_PlayMode = PlayMode.Interrupt;

		/// <summary>
		/// Category of the event being played.
		/// </summary>
		public AudioCategoryType audioCategoryType = AudioCategoryType.FX;

		private AudioSource source;
		private AudioEvent lastPlayedAudioEvent;
		private bool isMuted;

		public AudioEvent LastPlayedAudioEvent
		{
			get { return lastPlayedAudioEvent; }
		}

		private AudioSource Source
		{
			get
			{
				if (source == null)
				{
					source = GetComponent<AudioSource>();
					if (source == null)
					{
						source = gameObject.AddComponent<AudioSource>();
					}
					source.playOnAwake = false;
				}
				return source;
			}
		}

		public void Play(AudioEvent audioEvent)
		{
			if (audioEvent == null)
			{
				return;
			}

			// Interrupt: whatever plays now is cut off.
			Source.Stop();

			lastPlayedAudioEvent = audioEvent;
			audioCategoryType = audioEvent.categoryType;

			AudioClip clip = audioEvent.PickClip();
			if (clip == null)
			{
				return;
			}

			Source.clip = clip;
			Source.loop = audioEvent.loop;
			Source.pitch = audioEvent.PickPitch();
			isMuted = IsCategoryMuted(audioCategoryType);
			Source.mute = isMuted;
			Source.volume = CurrentVolume();
			Source.Play();
		}

		public void Stop()
		{
			if (source != null)
			{
				source.Stop();
			}
		}

		public void Mute(bool mute)
		{
			isMuted = mute;
			if (source != null)
			{
				source.mute = mute;
			}
		}

		/// <summary>
		/// With an event, true only while that event is the one playing; without, true while
		/// anything plays.
		/// </summary>
		public bool GetIsPlaying(AudioEvent audioEvent = null)
		{
			if (source == null || !source.isPlaying)
			{
				return false;
			}
			return audioEvent == null || audioEvent == lastPlayedAudioEvent;
		}

		private void Update()
		{
			// Category volumes can change while a sound plays (settings sliders).
			if (source != null && source.isPlaying)
			{
				source.volume = CurrentVolume();
			}
		}

		private float CurrentVolume()
		{
			float eventVolume = lastPlayedAudioEvent != null ? lastPlayedAudioEvent.volume : 1f;
			AudioPool pool = Singleton<AudioPool>.instance;
			float categoryVolume = pool != null ? pool.GetCategoryVolume(audioCategoryType) : 1f;
			return eventVolume * categoryVolume;
		}

		private static bool IsCategoryMuted(AudioCategoryType type)
		{
			GameSettings settings = PersistentSingleton<GameSettings>.instance;
			if (settings == null)
			{
				return false;
			}
			return type == AudioCategoryType.Music ? settings.IsMusicMuted : settings.IsSfxMuted;
		}
	}
}
