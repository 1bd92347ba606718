// Stand-in for UnityEngine's Animator family (Animator, AnimatorStateInfo, AnimatorClipInfo, RuntimeAnimatorController,
// AnimationClip, StateMachineBehaviour) and the legacy Animation/AnimationState. No clips are played and no state
// machine runs: the Animator keeps its parameters (bools, triggers, floats, ints; by name or hash), records the
// state that Play/CrossFade asks for per layer, and lets that state's time run on the simulated clock at the
// animator's speed (length from the controller's clip of that name, else 1 second). The events of that clip
// (AnimationClip.events) are sent to the animator's object as their time passes, each frame, as Unity does.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9,
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2,
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2,
	}

	public sealed class AnimationEvent
	{
		public string functionName = string.Empty;
		public float time;
		public float floatParameter;
		public int intParameter;
		public string stringParameter = string.Empty;
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.DontRequireReceiver;

		// What Unity hands the receiving method: the string, object, float or int parameter that is set.
		internal object Argument
		{
			get
			{
				if (!string.IsNullOrEmpty(stringParameter)) return stringParameter;
				if ((object)objectReferenceParameter != null) return objectReferenceParameter;
				if (floatParameter != 0f) return floatParameter;
				if (intParameter != 0) return intParameter;
				return null;
			}
		}
	}

	public class AnimationClip : Object
	{
		[SerializeField] AnimationEvent[] m_Events = new AnimationEvent[0];

		public AnimationEvent[] events
		{
			get { return (AnimationEvent[])m_Events.Clone(); }
			set { m_Events = value ?? new AnimationEvent[0]; }
		}

		public void AddEvent(AnimationEvent evt)
		{
			List<AnimationEvent> list = new List<AnimationEvent>(m_Events);
			list.Add(evt);
			m_Events = list.ToArray();
		}

		internal AnimationEvent[] EventsShared { get { return m_Events; } }

		[field: SerializeField] public float length { get; set; } = 1f;
		[field: SerializeField] public float frameRate { get; set; } = 60f;
		[field: SerializeField] public WrapMode wrapMode { get; set; }
		[field: SerializeField] public bool legacy { get; set; }
		public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
	}

	public class RuntimeAnimatorController : Object
	{
		[SerializeField] AnimationClip[] m_Clips = new AnimationClip[0];

		public AnimationClip[] animationClips
		{
			get { return (AnimationClip[])m_Clips.Clone(); }
			set { m_Clips = value ?? new AnimationClip[0]; }
		}

		internal AnimationClip ClipFor(string stateName, int hash)
		{
			foreach (AnimationClip c in m_Clips)
				if (c != null && (c.name == stateName || Animator.StringToHash(c.name) == hash)) return c;
			return null;
		}
	}

	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		public AnimatorOverrideController() { }

		public AnimatorOverrideController(RuntimeAnimatorController controller)
		{
			runtimeAnimatorController = controller;
			if (controller != null) animationClips = controller.animationClips;
		}

		[field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal string m_LayerName;
		internal int m_ShortNameHash;
		internal float m_NormalizedTime;
		internal float m_Length;
		internal float m_Speed;
		internal bool m_Loop;

		public bool IsName(string name)
		{
			if (name == null) return false;
			return name == m_Name || name == m_LayerName + "." + m_Name || Animator.StringToHash(name) == m_ShortNameHash;
		}

		/// <summary>
		/// IsTag here always gives false and tagHash always 0, unlike Unity, where they reflect the
		/// tag set on the state.
		/// </summary>
		public bool IsTag(string tag) { return false; }
		public int shortNameHash { get { return m_ShortNameHash; } }
		public int nameHash { get { return fullPathHash; } }
		public int fullPathHash { get { return Animator.StringToHash(m_LayerName + "." + m_Name); } }
		public int tagHash { get { return 0; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return m_Speed; } }
		/// <summary>
		/// Fixed at 1 in this stub, unlike Unity, where a state's speed multiplier parameter can
		/// change it.
		/// </summary>
		public float speedMultiplier { get { return 1f; } }
		public bool loop { get { return m_Loop; } }
	}

	public struct AnimatorClipInfo
	{
		internal AnimationClip m_Clip;
		internal float m_Weight;

		public AnimationClip clip { get { return m_Clip; } }
		public float weight { get { return m_Weight; } }
	}

	public class AnimatorControllerParameter
	{
		[field: SerializeField] public string name { get; internal set; }
		public int nameHash { get { return Animator.StringToHash(name); } }
		[field: SerializeField] public AnimatorControllerParameterType type { get; internal set; }
		[field: SerializeField] public float defaultFloat { get; set; }
		[field: SerializeField] public int defaultInt { get; set; }
		[field: SerializeField] public bool defaultBool { get; set; }
	}

	/// <summary>
	/// Only OnStateEnter and OnStateExit are called in this stub, from Play, PlayInFixedTime and
	/// CrossFade when the state changes. Unity also calls OnStateUpdate and the other callbacks as
	/// its state machine runs.
	/// </summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	public class Animator : Behaviour
	{
		sealed class Param
		{
			public AnimatorControllerParameterType type;
			public string name;
			public float f;
			public int i;
			public bool b;
		}

		sealed class LayerState
		{
			public string name = string.Empty;
			public int hash;
			public float normalizedTime;
			public float lastTime;
			public float weight;
			// The state was entered and no time has run yet (its events at the entry time are still due).
			public bool entered;
		}

		static readonly Dictionary<int, string> s_HashNames = new Dictionary<int, string>();

		readonly Dictionary<int, Param> m_Params = new Dictionary<int, Param>();
		readonly List<LayerState> m_Layers = new List<LayerState>();
		readonly List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
		[SerializeField] RuntimeAnimatorController m_Controller;
		[SerializeField] float m_Speed = 1f;

		public Animator()
		{
			m_Layers.Add(new LayerState { weight = 1f, lastTime = Time.time });
		}

		// Unity hashes state and parameter names with CRC-32.
		public static int StringToHash(string name)
		{
			if (name == null) name = string.Empty;
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			int hash = (int)~crc;
			lock (s_HashNames) s_HashNames[hash] = name;
			return hash;
		}

		static string NameOf(int hash)
		{
			string n;
			lock (s_HashNames) return s_HashNames.TryGetValue(hash, out n) ? n : null;
		}

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				Rebind();
			}
		}

		public bool hasBoundPlayables { get { return m_Controller != null; } }
		public bool isInitialized { get { return m_Controller != null; } }
		[field: SerializeField] public Avatar avatar { get; set; }
		[field: SerializeField] public bool applyRootMotion { get; set; }
		[field: SerializeField] public AnimatorCullingMode cullingMode { get; set; }
		[field: SerializeField] public AnimatorUpdateMode updateMode { get; set; }
		[field: SerializeField] public bool keepAnimatorControllerStateOnDisable { get; set; }
		[field: SerializeField] public bool fireEvents { get; set; } = true;
		public int layerCount { get { return m_Layers.Count; } }

		public float speed
		{
			get { return m_Speed; }
			set
			{
				foreach (LayerState l in m_Layers) Advance(l);
				m_Speed = value;
			}
		}

		// ---- parameters ----

		Param Get(int hash, AnimatorControllerParameterType type, bool create)
		{
			Param p;
			if (!m_Params.TryGetValue(hash, out p) && create)
			{
				p = new Param { type = type, name = NameOf(hash) };
				m_Params[hash] = p;
			}
			return p;
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Get(id, AnimatorControllerParameterType.Float, true).f = value; }
		/// <summary>
		/// dampTime and deltaTime are ignored, so the value is set at once. Unity instead moves the
		/// parameter gradually toward the value.
		/// </summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { Param p = Get(id, 0, false); return p == null ? 0f : p.f; }

		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Get(id, AnimatorControllerParameterType.Int, true).i = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { Param p = Get(id, 0, false); return p == null ? 0 : p.i; }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Get(id, AnimatorControllerParameterType.Bool, true).b = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { Param p = Get(id, 0, false); return p != null && p.b; }

		// A trigger stays set until a transition would consume it; with no state machine that is ResetTrigger.
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { Param p = Get(id, AnimatorControllerParameterType.Trigger, true); p.type = AnimatorControllerParameterType.Trigger; p.b = true; }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { Param p = Get(id, AnimatorControllerParameterType.Trigger, false); if (p != null) p.b = false; }

		/// <summary>
		/// Always false in this stub, unlike Unity, which reports whether an animation curve drives
		/// the parameter.
		/// </summary>
		public bool IsParameterControlledByCurve(string name) { return false; }

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
				foreach (Param p in m_Params.Values)
					list.Add(new AnimatorControllerParameter { name = p.name, type = p.type, defaultFloat = p.f, defaultInt = p.i, defaultBool = p.b });
				return list.ToArray();
			}
		}

		public int parameterCount { get { return m_Params.Count; } }

		// ---- layers ----

		LayerState Layer(int layerIndex)
		{
			if (layerIndex < 0) layerIndex = 0;
			while (m_Layers.Count <= layerIndex) m_Layers.Add(new LayerState { lastTime = Time.time });
			return m_Layers[layerIndex];
		}

		/// <summary>
		/// Layer names are made up here from the index, unlike Unity, which gives the names defined
		/// in the controller.
		/// </summary>
		public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex; }
		public int GetLayerIndex(string layerName)
		{
			if (layerName == "Base Layer") return 0;
			for (int i = 1; i < m_Layers.Count; i++) if (GetLayerName(i) == layerName) return i;
			return -1;
		}
		public float GetLayerWeight(int layerIndex) { return layerIndex == 0 ? 1f : Layer(layerIndex).weight; }
		public void SetLayerWeight(int layerIndex, float weight) { if (layerIndex > 0) Layer(layerIndex).weight = weight; }

		// ---- states ----

		float LengthOf(LayerState l)
		{
			AnimationClip clip = m_Controller == null ? null : m_Controller.ClipFor(l.name, l.hash);
			return clip != null && clip.length > 0f ? clip.length : 1f;
		}

		bool Loops(LayerState l)
		{
			AnimationClip clip = m_Controller == null ? null : m_Controller.ClipFor(l.name, l.hash);
			return clip != null && clip.isLooping;
		}

		// Runs the layer's state time forward to now (only while the animator plays), sending the clip's events
		// whose time it passes.
		void Advance(LayerState l)
		{
			float now = Time.time;
			float dt = now - l.lastTime;
			l.lastTime = now;
			if (dt > 0f && enabled && gameObject != null && gameObject.activeInHierarchy)
			{
				float from = l.normalizedTime;
				l.normalizedTime += dt * m_Speed / LengthOf(l);
				FireEvents(l, from, l.normalizedTime);
			}
		}

		// The events in (from, to] of normalized time; one at the clip's start also fires when the state was just
		// entered (from is then the entry time, marked by eventsFrom). A looping clip repeats its events each cycle.
		void FireEvents(LayerState l, float from, float to)
		{
			AnimationClip clip = m_Controller == null ? null : m_Controller.ClipFor(l.name, l.hash);
			if (!fireEvents || clip == null || clip.EventsShared.Length == 0 || to <= from) return;
			bool loops = clip.isLooping;
			float length = clip.length > 0f ? clip.length : 1f;
			bool fromEntry = l.entered;
			l.entered = false;
			int state = l.hash;
			for (int cycle = loops ? (int)Math.Floor(from) : 0; cycle <= (loops ? (int)Math.Floor(to) : 0); cycle++)
			{
				foreach (AnimationEvent e in clip.EventsShared)
				{
					float at = cycle + e.time / length;
					bool passed = (at > from || fromEntry && at == from) && at <= to;
					if (!passed) continue;
					gameObject.SendMessage(e.functionName, e.Argument, e.messageOptions);
					// A handler that plays another state ends this clip's events.
					if (l.hash != state || m_Destroyed) return;
				}
			}
		}

		// Unity advances animators every frame.
		void Update()
		{
			foreach (LayerState l in m_Layers.ToArray()) Advance(l);
		}

		/// <summary>
		/// The added deltaTime moves each layer's state time without sending the clip's events for
		/// that span. Unity's Animator.Update(deltaTime) evaluates the animator, events included.
		/// </summary>
		public void Update(float deltaTime)
		{
			foreach (LayerState l in m_Layers)
			{
				Advance(l);
				l.normalizedTime += deltaTime * m_Speed / LengthOf(l);
			}
		}

		void Enter(int layer, string name, int hash, float normalizedTime)
		{
			LayerState l = Layer(layer);
			Advance(l);
			bool changed = l.hash != hash;
			AnimatorStateInfo old = Info(layer, l);
			if (changed)
				foreach (StateMachineBehaviour b in m_Behaviours.ToArray()) b.OnStateExit(this, old, layer);
			l.name = name ?? NameOf(hash) ?? string.Empty;
			l.hash = hash;
			if (changed || !float.IsNegativeInfinity(normalizedTime))
			{
				l.normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
				l.entered = true;
			}
			if (changed)
				foreach (StateMachineBehaviour b in m_Behaviours.ToArray()) b.OnStateEnter(this, Info(layer, l), layer);
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Enter(layer, stateName, StringToHash(stateName), normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
		public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(layer, null, stateNameHash, normalizedTime); }

		public void PlayInFixedTime(string stateName, int layer, float fixedTime)
		{
			Enter(layer, stateName, StringToHash(stateName), 0f);
			LayerState l = Layer(layer);
			l.normalizedTime = fixedTime / LengthOf(l);
		}

		// A cross-fade ends in the target state; with no blending here it is entered at once.
		public void CrossFade(string stateName, float normalizedTransitionDuration) { CrossFade(stateName, normalizedTransitionDuration, -1, float.NegativeInfinity); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { CrossFade(stateName, normalizedTransitionDuration, layer, float.NegativeInfinity); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Enter(layer, stateName, StringToHash(stateName), normalizedTimeOffset); }
		public void CrossFade(int stateHashName, float normalizedTransitionDuration) { CrossFade(stateHashName, normalizedTransitionDuration, -1, float.NegativeInfinity); }
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer) { CrossFade(stateHashName, normalizedTransitionDuration, layer, float.NegativeInfinity); }
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Enter(layer, null, stateHashName, normalizedTimeOffset); }
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { CrossFade(stateName, 0f); }
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer) { CrossFade(stateName, 0f, layer); }

		public bool HasState(int layerIndex, int stateID)
		{
			return Layer(layerIndex).hash == stateID || (m_Controller != null && m_Controller.ClipFor(NameOf(stateID), stateID) != null);
		}

		AnimatorStateInfo Info(int layer, LayerState l)
		{
			return new AnimatorStateInfo
			{
				m_Name = l.name,
				m_LayerName = GetLayerName(layer),
				m_ShortNameHash = l.hash,
				m_NormalizedTime = l.normalizedTime,
				m_Length = LengthOf(l),
				m_Speed = m_Speed,
				m_Loop = Loops(l),
			};
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState l = Layer(layerIndex);
			Advance(l);
			return Info(layerIndex, l);
		}

		/// <summary>
		/// Never reports a transition here, since cross-fades switch at once. In Unity, these
		/// return the target state during a transition.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			LayerState l = Layer(layerIndex);
			AnimationClip clip = m_Controller == null ? null : m_Controller.ClipFor(l.name, l.hash);
			return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { m_Clip = clip, m_Weight = 1f } };
		}

		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

		// ---- state machine behaviours ----

		internal void AddBehaviour(StateMachineBehaviour behaviour) { m_Behaviours.Add(behaviour); }

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			foreach (StateMachineBehaviour b in m_Behaviours) if (b is T) return (T)b;
			return null;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			List<T> list = new List<T>();
			foreach (StateMachineBehaviour b in m_Behaviours) if (b is T) list.Add((T)b);
			return list.ToArray();
		}

		// Back to the default state with parameters cleared, as when a controller is bound anew.
		public void Rebind()
		{
			m_Params.Clear();
			m_Layers.Clear();
			m_Layers.Add(new LayerState { weight = 1f, lastTime = Time.time });
		}

		/// <summary>
		/// Recording and playback mode do nothing in this stub, and WriteDefaultValues writes
		/// nothing.
		/// </summary>
		public void StopPlayback() { }
		public void StartPlayback() { }
		public void WriteDefaultValues() { }
	}

	public class Avatar : Object
	{
		/// <summary>
		/// Fixed values in this stub; in Unity, both depend on the avatar asset.
		/// </summary>
		public bool isValid { get { return true; } }
		public bool isHuman { get { return false; } }
	}

	// ---- legacy Animation ----

	public sealed class AnimationState
	{
		internal float m_Time;
		internal float m_LastTime;
		internal bool m_Playing;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			wrapMode = clip == null ? WrapMode.Default : clip.wrapMode;
		}

		[field: SerializeField] public AnimationClip clip { get; private set; }
		[field: SerializeField] public string name { get; set; }
		[field: SerializeField] public bool enabled { get; set; }
		[field: SerializeField] public float weight { get; set; } = 1f;
		[field: SerializeField] public float speed { get; set; } = 1f;
		[field: SerializeField] public WrapMode wrapMode { get; set; }
		[field: SerializeField] public int layer { get; set; }
		public float length { get { return clip == null ? 0f : clip.length; } }

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public float normalizedTime
		{
			get { return length <= 0f ? 0f : m_Time / length; }
			set { m_Time = value * length; }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable<AnimationState>
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();

		[field: SerializeField] public AnimationClip clip { get; set; }
		[field: SerializeField] public bool playAutomatically { get; set; } = true;
		[field: SerializeField] public WrapMode wrapMode { get; set; }
		[field: SerializeField] public bool animatePhysics { get; set; }
		[field: SerializeField] public AnimatorCullingMode cullingType { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States) if (s.name == name) return s;
				return null;
			}
		}

		public int GetClipCount() { return m_States.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState(clip, newName));
		}

		public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

		AnimationState DefaultState()
		{
			if (clip == null) return null;
			foreach (AnimationState s in m_States) if (s.clip == clip) return s;
			AnimationState added = new AnimationState(clip, clip.name);
			m_States.Add(added);
			return added;
		}

		// Moves the playing states' time to now; a non-looping state stops at its end.
		void Advance()
		{
			float now = Time.time;
			foreach (AnimationState s in m_States)
			{
				float dt = now - s.m_LastTime;
				s.m_LastTime = now;
				if (!s.m_Playing || dt <= 0f) continue;
				s.m_Time += dt * s.speed;
				WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				bool loops = mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever;
				if (!loops && s.m_Time >= s.length)
				{
					s.m_Time = 0f;
					s.m_Playing = false;
					s.enabled = false;
				}
			}
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				foreach (AnimationState s in m_States) if (s.m_Playing) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			Advance();
			AnimationState s = this[name];
			return s != null && s.m_Playing;
		}

		/// <summary>
		/// Every other state stops, whatever its layer, unlike Unity's default Play mode, which
		/// stops only states on the same layer.
		/// </summary>
		bool Start(AnimationState state)
		{
			if (state == null) return false;
			Advance();
			foreach (AnimationState s in m_States)
				if (s != state) { s.m_Playing = false; s.enabled = false; }
			state.m_Playing = true;
			state.enabled = true;
			state.m_LastTime = Time.time;
			return true;
		}

		public bool Play() { return Start(DefaultState()); }
		public bool Play(string animation) { return Start(this[animation]); }
		/// <summary>
		/// The fade length is ignored and the state starts at once, with no blend as in Unity.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState s in m_States) { s.m_Playing = false; s.enabled = false; s.m_Time = 0f; }
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s == null) return;
			s.m_Playing = false;
			s.enabled = false;
			s.m_Time = 0f;
		}

		public void Rewind()
		{
			Advance();
			foreach (AnimationState s in m_States) s.m_Time = 0f;
		}

		public void Rewind(string name)
		{
			Advance();
			AnimationState s = this[name];
			if (s != null) s.m_Time = 0f;
		}

		/// <summary>
		/// Does nothing here, unlike Unity, which applies the current animation state to the
		/// object.
		/// </summary>
		public void Sample() { }

		public IEnumerator<AnimationState> GetEnumerator() { return m_States.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return m_States.GetEnumerator(); }
	}
}
