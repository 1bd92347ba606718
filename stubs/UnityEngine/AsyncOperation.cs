// Stand-in for UnityEngine.AsyncOperation: an operation (scene load, bundle load, web request) that a coroutine can
// yield on; the stand-in completes it on a later frame (isDone, progress, allowSceneActivation, completed).
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		internal bool m_AllowSceneActivation = true;
		internal Action m_OnFinish;
		Action<AsyncOperation> m_Completed;

		public bool isDone { get { return m_IsDone; } }

		public float progress { get { return m_Progress; } }

		public int priority { get; set; }

		public bool allowSceneActivation
		{
			get { return m_AllowSceneActivation; }
			set { m_AllowSceneActivation = value; }
		}

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (m_IsDone) value(this);
				else m_Completed += value;
			}
			remove { m_Completed -= value; }
		}

		// Finishes the operation: runs its work, marks it done, tells the listeners.
		internal void Finish()
		{
			if (m_IsDone) return;
			if (m_OnFinish != null) m_OnFinish();
			m_Progress = 1f;
			m_IsDone = true;
			Action<AsyncOperation> handler = m_Completed;
			m_Completed = null;
			if (handler != null) handler(this);
		}
	}
}
