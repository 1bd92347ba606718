// Stand-in for UnityEngine.ScriptableObject: a data object not attached to a GameObject. CreateInstance makes one (its
// Awake/OnEnable run as in Unity); Resources.Load fills one from JSON.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(string className)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t;
				try
				{
					t = a.GetType(className, false);
				}
				catch
				{
					continue;
				}
				if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			}
			Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
			return null;
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || type.IsAbstract)
			{
				Debug.LogError("Instance of " + (type == null ? "null" : type.Name) + " couldn't be created because it is abstract.");
				return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.m_Name = string.Empty;
			Activate(so);
			return so;
		}

		// Registers a new instance and runs its Awake and OnEnable.
		internal static void Activate(ScriptableObject so)
		{
			StandIn.Runtime.s_ScriptableObjects.Add(so);
			StandIn.Runtime.ScriptableObjectCreated(so);
		}

		public void SetDirty() { }
	}
}
