// Stand-in for UnityEngine.MonoBehaviour: the base of scripts. The stand-in's runtime finds the lifecycle methods
// (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationPause/Focus/Quit,
// OnLevelWasLoaded) by reflection, public or not; Invoke/InvokeRepeating and coroutines run on its frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal List<Coroutine> m_Coroutines;

		public bool useGUILayout { get; set; }
		/// <summary>
		/// Only stored in this stub; in Unity, setting it lets the script run in edit mode inside
		/// the editor.
		/// </summary>
		public bool runInEditMode { get; set; }

		public static void print(object message) { Debug.Log(message); }

		// ---- Invoke ----

		public void Invoke(string methodName, float time)
		{
			StandIn.Runtime.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			if (repeatRate <= 1E-05f && repeatRate != 0f)
				throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
			StandIn.Runtime.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke() { StandIn.Runtime.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { StandIn.Runtime.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return StandIn.Runtime.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return StandIn.Runtime.IsInvoking(this, methodName); }

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			return StandIn.Runtime.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = StandIn.Runtime.CallForEnumerator(this, methodName, value);
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StandIn.Runtime.StartCoroutine(this, routine, methodName);
		}

		[Obsolete("StartCoroutine_Auto has been deprecated. Use StartCoroutine instead")]
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine == null || m_Coroutines == null) return;
			foreach (Coroutine c in m_Coroutines.ToArray())
				if (c.m_Root == routine) StandIn.Runtime.StopCoroutine(c);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null || routine.m_Owner != this) return;
			StandIn.Runtime.StopCoroutine(routine);
		}

		public void StopCoroutine(string methodName)
		{
			if (m_Coroutines == null) return;
			foreach (Coroutine c in m_Coroutines.ToArray())
				if (c.m_MethodName == methodName) StandIn.Runtime.StopCoroutine(c);
		}

		public void StopAllCoroutines()
		{
			StandIn.Runtime.StopAllCoroutines(this);
		}
	}
}
