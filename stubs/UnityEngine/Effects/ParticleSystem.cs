// Stand-in for UnityEngine's ParticleSystem (with its MainModule/EmissionModule, MinMaxCurve, ParticleSystemRenderer,
// ParticleSystemStopBehavior): state only, no particles are drawn. Play/Stop/Pause/Clear/Simulate keep the playing
// state and the system's time (running on the simulated clock at the playback speed); a non-looping system stops by
// itself after its duration. The modules are views onto the system, so setting their properties changes it.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior
	{
		StopEmittingAndClear = 0,
		StopEmitting = 1,
	}

	public enum ParticleSystemCurveMode
	{
		Constant = 0,
		Curve = 1,
		TwoCurves = 2,
		TwoConstants = 3,
	}

	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1,
		Custom = 2,
	}

	public enum ParticleSystemScalingMode
	{
		Hierarchy = 0,
		Local = 1,
		Shape = 2,
	}

	public enum ParticleSystemRenderMode
	{
		Billboard = 0,
		Stretch = 1,
		HorizontalBillboard = 2,
		VerticalBillboard = 3,
		Mesh = 4,
		None = 5,
	}

	public struct MinMaxCurve
	{
		public ParticleSystemCurveMode mode;
		public float constantMin;
		public float constantMax;
		public float curveMultiplier;
		public AnimationCurve curveMin;
		public AnimationCurve curveMax;

		public MinMaxCurve(float constant)
		{
			mode = ParticleSystemCurveMode.Constant;
			constantMin = constant;
			constantMax = constant;
			curveMultiplier = 1f;
			curveMin = null;
			curveMax = null;
		}

		public MinMaxCurve(float min, float max)
		{
			mode = ParticleSystemCurveMode.TwoConstants;
			constantMin = min;
			constantMax = max;
			curveMultiplier = 1f;
			curveMin = null;
			curveMax = null;
		}

		public float constant
		{
			get { return constantMax; }
			set { constantMin = value; constantMax = value; }
		}

		public float Evaluate(float time)
		{
			switch (mode)
			{
				case ParticleSystemCurveMode.Curve: return curveMax == null ? 0f : curveMax.Evaluate(time) * curveMultiplier;
				// Gives the midpoint of the two constants (min 2, max 6 gives 4), unlike Unity,
				// whose Evaluate(time) lerps from min to max by a factor of 1 and so gives the
				// max. The TwoCurves case below likewise averages the curves where Unity gives the
				// max curve.
				case ParticleSystemCurveMode.TwoConstants: return (constantMin + constantMax) * 0.5f;
				case ParticleSystemCurveMode.TwoCurves:
					return ((curveMin == null ? 0f : curveMin.Evaluate(time)) + (curveMax == null ? 0f : curveMax.Evaluate(time))) * 0.5f * curveMultiplier;
				default: return constantMax;
			}
		}

		public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
	}

	public struct MinMaxGradient
	{
		public Color colorMin;
		public Color colorMax;

		public MinMaxGradient(Color color)
		{
			colorMin = color;
			colorMax = color;
		}

		public Color color
		{
			get { return colorMax; }
			set { colorMin = value; colorMax = value; }
		}

		public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
	}

	public sealed class ParticleSystem : Component
	{
		// Settings (what the modules show).
		[SerializeField] internal float m_Duration = 5f;
		[SerializeField] internal bool m_Loop = true;
		/// <summary>
		/// Only stored: nothing in this stub plays the system when it awakes, so it stays stopped
		/// until Play or Simulate is called, unlike Unity, which starts a system with this set on
		/// its own.
		/// </summary>
		[SerializeField] internal bool m_PlayOnAwake = true;
		[SerializeField] internal MinMaxCurve m_StartDelay = 0f;
		[SerializeField] internal MinMaxCurve m_StartLifetime = 5f;
		[SerializeField] internal MinMaxCurve m_StartSpeed = 5f;
		[SerializeField] internal MinMaxCurve m_StartSize = 1f;
		[SerializeField] internal MinMaxCurve m_StartRotation = 0f;
		[SerializeField] internal Vector3 m_StartRotation3D;
		[SerializeField] internal MinMaxGradient m_StartColor = Color.white;
		[SerializeField] internal MinMaxCurve m_GravityModifier = 0f;
		[SerializeField] internal float m_SimulationSpeed = 1f;
		[SerializeField] internal bool m_UseUnscaledTime;
		[SerializeField] internal int m_MaxParticles = 1000;
		[SerializeField] internal ParticleSystemSimulationSpace m_SimulationSpace;
		[SerializeField] internal ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;
		[SerializeField] internal bool m_EmissionEnabled = true;
		[SerializeField] internal MinMaxCurve m_RateOverTime = 10f;
		[SerializeField] internal MinMaxCurve m_RateOverDistance = 0f;

		// State.
		bool m_Playing;
		bool m_Paused;
		bool m_Emitting;
		float m_Time;
		float m_LastClock = -1f;
		int m_Emitted;

		public struct MainModule
		{
			readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }

			public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public bool playOnAwake { get { return m_System.m_PlayOnAwake; } set { m_System.m_PlayOnAwake = value; } }
			public MinMaxCurve startDelay { get { return m_System.m_StartDelay; } set { m_System.m_StartDelay = value; } }
			public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
			public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
			public MinMaxCurve startRotation { get { return m_System.m_StartRotation; } set { m_System.m_StartRotation = value; } }
			public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
			public MinMaxCurve gravityModifier { get { return m_System.m_GravityModifier; } set { m_System.m_GravityModifier = value; } }
			public float simulationSpeed { get { return m_System.m_SimulationSpeed; } set { m_System.m_SimulationSpeed = value; } }
			public bool useUnscaledTime { get { return m_System.m_UseUnscaledTime; } set { m_System.m_UseUnscaledTime = value; } }
			public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return m_System.m_SimulationSpace; } set { m_System.m_SimulationSpace = value; } }
			public ParticleSystemScalingMode scalingMode { get { return m_System.m_ScalingMode; } set { m_System.m_ScalingMode = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }

			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
			public MinMaxCurve rateOverDistance { get { return m_System.m_RateOverDistance; } set { m_System.m_RateOverDistance = value; } }
			public MinMaxCurve rate { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
			public float rateOverTimeMultiplier { get { return m_System.m_RateOverTime.constantMax; } set { m_System.m_RateOverTime = value; } }
		}

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }

		// Legacy shortcuts onto the main module.
		public float duration { get { return m_Duration; } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public float startLifetime { get { return m_StartLifetime.constantMax; } set { m_StartLifetime = value; } }
		public float startSpeed { get { return m_StartSpeed.constantMax; } set { m_StartSpeed = value; } }
		public float startSize { get { return m_StartSize.constantMax; } set { m_StartSize = value; } }
		public float startDelay { get { return m_StartDelay.constantMax; } set { m_StartDelay = value; } }
		public float startRotation { get { return m_StartRotation.constantMax; } set { m_StartRotation = value; } }
		public Vector3 startRotation3D { get { return m_StartRotation3D; } set { m_StartRotation3D = value; m_StartRotation = value.z; } }
		public Color startColor { get { return m_StartColor.colorMax; } set { m_StartColor = value; } }
		public float playbackSpeed { get { return m_SimulationSpeed; } set { m_SimulationSpeed = value; } }
		public float emissionRate { get { return m_RateOverTime.constantMax; } set { m_RateOverTime = value; } }
		public bool enableEmission { get { return m_EmissionEnabled; } set { m_EmissionEnabled = value; } }
		public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = value; } }

		float Clock { get { return m_UseUnscaledTime ? Time.unscaledTime : Time.time; } }

		// Runs the system's time forward on the clock; a non-looping system stops emitting at its duration and is
		// done once its last particles would have died.
		void Advance()
		{
			float now = Clock;
			float dt = m_LastClock < 0f ? 0f : now - m_LastClock;
			m_LastClock = now;
			if (m_Playing && !m_Paused && dt > 0f) Step(dt * m_SimulationSpeed);
		}

		void Step(float t)
		{
			m_Time += t;
			if (!m_Loop && m_Time >= m_Duration)
			{
				m_Emitting = false;
				if (m_Time >= m_Duration + m_StartLifetime.constantMax)
				{
					m_Playing = false;
					m_Emitted = 0;
				}
			}
		}

		IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			yield return this;
			if (!withChildren) yield break;
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
				if (ps != this) yield return ps;
		}

		public bool isPlaying { get { Advance(); return m_Playing && !m_Paused; } }
		public bool isEmitting { get { Advance(); return m_Playing && !m_Paused && m_Emitting; } }
		public bool isPaused { get { Advance(); return m_Paused; } }
		public bool isStopped { get { Advance(); return !m_Playing && !m_Paused; } }
		/// <summary>
		/// Only Emit adds to this count. The rate-over-time and rate-over-distance settings add
		/// nothing while playing, and particles never expire one by one, unlike Unity, where a
		/// playing system fills up from its emission rate and loses particles as they die.
		/// </summary>
		public int particleCount { get { Advance(); return m_Playing ? m_Emitted : 0; } }

		public float time
		{
			get { Advance(); return m_Time; }
			set { Advance(); m_Time = value; }
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Advance();
				if (!ps.m_Playing) ps.m_Time = 0f;
				ps.m_Playing = true;
				ps.m_Paused = false;
				ps.m_Emitting = true;
			}
		}

		public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
		public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Advance();
				ps.m_Emitting = false;
				ps.m_Paused = false;
				// Without particles to wait for (no drawing here), stopping ends playback at once.
				ps.m_Playing = false;
				ps.m_Time = 0f;
				if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_Emitted = 0;
			}
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Advance();
				if (ps.m_Playing) ps.m_Paused = true;
			}
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren)) ps.m_Emitted = 0;
		}

		public void Emit(int count)
		{
			Advance();
			m_Emitted = Mathf.Min(m_MaxParticles, m_Emitted + Mathf.Max(0, count));
		}

		public bool IsAlive() { return IsAlive(true); }

		public bool IsAlive(bool withChildren)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Advance();
				// After a Stop without clearing, leftover emitted particles do not keep a stopped
				// system alive here, unlike Unity, where IsAlive stays true until the remaining
				// particles die out.
				if (ps.m_Playing || ps.m_Emitted > 0 && ps.m_Paused) return true;
			}
			return false;
		}

		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
		public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }

		// Moves the system by t seconds and leaves it paused there, as Unity's Simulate does.
		public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
		{
			foreach (ParticleSystem ps in Family(withChildren))
			{
				ps.Advance();
				if (restart) { ps.m_Time = 0f; ps.m_Emitted = 0; }
				ps.m_Playing = true;
				ps.m_Emitting = true;
				ps.Step(t);
				ps.m_Paused = ps.m_Playing;
			}
		}
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
		[field: SerializeField] public ParticleSystemRenderMode renderMode { get; set; }
		[field: SerializeField] public Mesh mesh { get; set; }
		[field: SerializeField] public float lengthScale { get; set; } = 2f;
		[field: SerializeField] public float velocityScale { get; set; }
		[field: SerializeField] public float maxParticleSize { get; set; } = 0.5f;
		[field: SerializeField] public float minParticleSize { get; set; }
		[field: SerializeField] public Material trailMaterial { get; set; }
	}
}
