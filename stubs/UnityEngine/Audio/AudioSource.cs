// Stand-in for UnityEngine's audio (AudioSource, AudioListener, AudioClip, AudioMixer, AudioMixerGroup): state only,
// no sound. A source playing a clip that does not loop stops by itself after the clip's length (at its pitch) on
// the unscaled clock; Stop/Pause end or hold playback.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		[field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }

		/// <summary>
		/// Any name is accepted and true is returned. Unity returns false for a parameter the mixer
		/// does not expose. Because of that, GetFloat here finds only names that were set earlier.
		/// </summary>
		public bool SetFloat(string name, float value) { m_Floats[name] = value; return true; }

		public bool GetFloat(string name, out float value) { return m_Floats.TryGetValue(name, out value); }

		public bool ClearFloat(string name) { return m_Floats.Remove(name); }
	}

	public class AudioMixerGroup : Object
	{
		[field: SerializeField] public AudioMixer audioMixer { get; set; }
	}
}

namespace UnityEngine
{
	using UnityEngine.Audio;

	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2,
	}

	public sealed class AudioClip : Object
	{
		[field: SerializeField] public float length { get; set; }
		public int samples { get { return Mathf.RoundToInt(length * frequency); } }
		[field: SerializeField] public int channels { get; set; } = 2;
		[field: SerializeField] public int frequency { get; set; } = 44100;
		[field: SerializeField] public bool loadInBackground { get; set; }

		/// <summary>
		/// The stream flag is ignored and no sample data exists. Only the length, channels and
		/// frequency are kept.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency <= 0 ? 0f : (float)lengthSamples / frequency, channels = channels, frequency = frequency };
		}

		public bool LoadAudioData() { return true; }
		public bool UnloadAudioData() { return true; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		bool m_Paused;
		float m_Time;
		float m_LastClock;
		float m_StartAt = -1f;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1f;
		[field: SerializeField] public float pitch { get; set; } = 1f;
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public bool mute { get; set; }
		[field: SerializeField] public bool playOnAwake { get; set; } = true;
		[field: SerializeField] public float spatialBlend { get; set; }
		[field: SerializeField] public float panStereo { get; set; }
		[field: SerializeField] public int priority { get; set; } = 128;
		[field: SerializeField] public float minDistance { get; set; } = 1f;
		[field: SerializeField] public float maxDistance { get; set; } = 500f;
		[field: SerializeField] public float dopplerLevel { get; set; } = 1f;
		[field: SerializeField] public float spread { get; set; }
		[field: SerializeField] public AudioRolloffMode rolloffMode { get; set; }
		[field: SerializeField] public bool ignoreListenerPause { get; set; }
		[field: SerializeField] public bool ignoreListenerVolume { get; set; }
		[field: SerializeField] public bool bypassEffects { get; set; }
		[field: SerializeField] public bool bypassListenerEffects { get; set; }
		[field: SerializeField] public bool bypassReverbZones { get; set; }

		// Moves playback to now; a delayed start begins when due, a clip that does not loop ends at its length.
		void Advance()
		{
			float now = Time.unscaledTime;
			float dt = now - m_LastClock;
			m_LastClock = now;
			if (!m_Playing || m_Paused || (AudioListener.pause && !ignoreListenerPause)) return;
			if (m_StartAt >= 0f)
			{
				if (now < m_StartAt) return;
				dt = now - m_StartAt;
				m_StartAt = -1f;
			}
			if (dt <= 0f) return;
			m_Time += dt * Mathf.Abs(pitch);
			float length = clip == null ? 0f : clip.length;
			if (length <= 0f)
			{
				m_Playing = false;
				m_Time = 0f;
			}
			else if (m_Time >= length)
			{
				if (loop) m_Time %= length;
				else
				{
					m_Playing = false;
					m_Time = 0f;
				}
			}
		}

		public bool isPlaying { get { Advance(); return m_Playing && !m_Paused && m_StartAt < 0f; } }

		public float time
		{
			get { Advance(); return m_Time; }
			set { Advance(); m_Time = Mathf.Max(0f, value); }
		}

		public int timeSamples
		{
			get { return clip == null ? 0 : Mathf.RoundToInt(time * clip.frequency); }
			set { time = clip == null || clip.frequency == 0 ? 0f : (float)value / clip.frequency; }
		}

		public void Play()
		{
			Advance();
			m_Playing = clip != null;
			m_Paused = false;
			m_Time = 0f;
			m_StartAt = -1f;
		}

		public void Play(ulong delay) { PlayDelayed(delay / 44100f); }

		public void PlayDelayed(float delay)
		{
			Play();
			if (m_Playing && delay > 0f) m_StartAt = Time.unscaledTime + delay;
		}

		/// <summary>
		/// Unity reads this time on the AudioSettings.dspTime clock. This stub measures it against
		/// Time.unscaledTime instead.
		/// </summary>
		public void PlayScheduled(double time) { PlayDelayed((float)time - Time.unscaledTime); }

		// A one-shot neither changes the clip nor the playing state of the source.
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
			m_StartAt = -1f;
		}

		public void Pause()
		{
			Advance();
			if (m_Playing) m_Paused = true;
		}

		public void UnPause()
		{
			Advance();
			m_Paused = false;
		}

		/// <summary>
		/// Both overloads do nothing in this stub. Unity creates a temporary object with an
		/// AudioSource, plays the clip and destroys the object when the clip ends.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
