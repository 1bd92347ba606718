// Stand-in for UnityEngine.Behaviour: a component that can be enabled or disabled; enabling/disabling on an active
// GameObject runs OnEnable/OnDisable (see StandIn's runtime).
using System;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		[SerializeField] internal bool m_Enabled = true;

		// Lifecycle state, kept by the stand-in's runtime.
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_Started;
		[NonSerialized] internal bool m_Live;
		[NonSerialized] internal bool m_StartQueued;
		[NonSerialized] internal int m_UpdateSlot = -1;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				StandIn.Runtime.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Live && !m_Destroyed; } }
	}
}
