// Stand-in for UnityEngine.GameObject: a named node holding components (a Transform first), active flag, tag, layer,
// scene; AddComponent/GetComponent family, Find*, SendMessage/BroadcastMessage. Activation runs Awake/OnEnable/OnDisable.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5,
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal string m_Tag = "Untagged";
		internal int m_Layer;
		internal int m_SceneHandle;
		internal int m_RegistryIndex = -1;
		internal bool m_Dying;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(typeof(Transform), name, null) { }

		public GameObject(string name, params Type[] components) : this(PickTransformType(components), name, components) { }

		static Type PickTransformType(Type[] components)
		{
			if (components != null)
				foreach (Type t in components)
					if (t != null && typeof(Transform).IsAssignableFrom(t)) return t;
			return typeof(Transform);
		}

		GameObject(Type transformType, string name, Type[] components)
		{
			m_Name = name;
			m_SceneHandle = SceneManager.ActiveHandle;
			m_Transform = (Transform)StandIn.Runtime.CreateComponent(this, transformType);
			m_Components.Add(m_Transform);
			StandIn.Runtime.Register(this);
			if (components != null)
				foreach (Type t in components)
					if (t != null && !typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		// Used by Instantiate: made inactive, activated once the whole copy is built.
		internal GameObject(string name, Type transformType, bool activeSelf)
		{
			m_Name = name;
			m_ActiveSelf = activeSelf;
			m_SceneHandle = SceneManager.ActiveHandle;
			m_Transform = (Transform)StandIn.Runtime.CreateComponent(this, transformType);
			m_Components.Add(m_Transform);
			StandIn.Runtime.Register(this);
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Unity fills the MeshFilter added below with the built-in mesh for the shape. This
			// stub leaves it with no mesh, so it holds no geometry.
			GameObject go = new GameObject(type.ToString());
			// A primitive is drawn with Unity's default material.
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			switch (type)
			{
				case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule: go.AddComponent<CapsuleCollider>(); break;
				case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
				case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
				// Here Plane and Quad get a BoxCollider that is flattened to zero thickness on one
				// axis. Unity gives both of these primitives a MeshCollider.
				case PrimitiveType.Plane:
				{
					BoxCollider b = go.AddComponent<BoxCollider>();
					b.size = new Vector3(10f, 0f, 10f);
					break;
				}
				case PrimitiveType.Quad:
				{
					BoxCollider b = go.AddComponent<BoxCollider>();
					b.size = new Vector3(1f, 1f, 0f);
					break;
				}
			}
			return go;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || m_Dying) return false;
				Transform t = m_Transform;
				while ((object)t != null)
				{
					if (!t.m_GameObject.m_ActiveSelf) return false;
					t = t.m_Parent;
				}
				return true;
			}
		}

		[Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_Dying || m_ActiveSelf == value) return;
			bool parentActive = (object)m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy;
			m_ActiveSelf = value;
			if (parentActive) StandIn.Runtime.HierarchyActivationChanged(this, value);
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is taken as a tag, and null or empty becomes Untagged. Unity instead
			// throws a UnityException when the tag is not defined in the project's tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag) { return m_Tag == tag; }

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for
			// other values.
			set { m_Layer = value; }
		}

		public bool isStatic { get; set; }

		public Scene scene { get { return SceneManager.SceneFromHandle(RootSceneHandle); } }

		internal int RootSceneHandle
		{
			get
			{
				Transform t = m_Transform;
				while ((object)t.m_Parent != null) t = t.m_Parent;
				return t.m_GameObject.m_SceneHandle;
			}
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed) return null;
			return StandIn.Runtime.AddComponent(this, componentType);
		}

		static bool Matches(Component c, Type type)
		{
			return !c.m_Destroyed && type.IsInstanceOfType(c);
		}

		public Component GetComponent(Type type)
		{
			List<Component> list = m_Components;
			for (int i = 0; i < list.Count; i++)
				if (Matches(list[i], type)) return list[i];
			return null;
		}

		public T GetComponent<T>()
		{
			List<Component> list = m_Components;
			for (int i = 0; i < list.Count; i++)
			{
				Component c = list[i];
				if (!c.m_Destroyed && c is T) return (T)(object)c;
			}
			return default(T);
		}

		public Component GetComponent(string type)
		{
			List<Component> list = m_Components;
			for (int i = 0; i < list.Count; i++)
			{
				Component c = list[i];
				if (c.m_Destroyed) continue;
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type || t.FullName == type) return c;
			}
			return null;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public bool TryGetComponent(Type type, out Component component)
		{
			component = GetComponent(type);
			return (object)component != null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			GetComponents(type, result);
			return result.ToArray();
		}

		public void GetComponents(Type type, List<Component> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
				if (Matches(c, type)) results.Add(c);
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			GetComponents<T>(result);
			return result.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) results.Add((T)(object)c);
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			return FindInChildren(this, type, includeInactive);
		}

		static Component FindInChildren(GameObject go, Type type, bool includeInactive)
		{
			Component c = go.GetComponent(type);
			if ((object)c != null) return c;
			List<Transform> children = go.m_Transform.m_Children;
			for (int i = 0; i < children.Count; i++)
			{
				GameObject child = children[i].m_GameObject;
				if (!includeInactive && !child.m_ActiveSelf) continue;
				c = FindInChildren(child, type, includeInactive);
				if ((object)c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			if (includeInactive || activeInHierarchy) CollectInChildren(this, type, includeInactive, result);
			return result.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, Type type, bool includeInactive, List<T> result)
		{
			foreach (Component c in go.m_Components)
				if (Matches(c, type)) result.Add((T)(object)c);
			List<Transform> children = go.m_Transform.m_Children;
			for (int i = 0; i < children.Count; i++)
			{
				GameObject child = children[i].m_GameObject;
				if (!includeInactive && !child.m_ActiveSelf) continue;
				CollectInChildren(child, type, includeInactive, result);
			}
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren<T>(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren<T>(false, results); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			if (includeInactive || activeInHierarchy) CollectInChildren(this, typeof(T), includeInactive, results);
		}

		public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			Transform t = m_Transform;
			while ((object)t != null)
			{
				GameObject go = t.m_GameObject;
				if (includeInactive || go.activeInHierarchy)
				{
					Component c = go.GetComponent(type);
					if ((object)c != null) return c;
				}
				t = t.m_Parent;
			}
			return null;
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

		public T GetComponentInParent<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInParent(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInParent(Type type) { return GetComponentsInParent(type, false); }

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			CollectInParent(type, includeInactive, result);
			return result.ToArray();
		}

		void CollectInParent<T>(Type type, bool includeInactive, List<T> result)
		{
			Transform t = m_Transform;
			while ((object)t != null)
			{
				GameObject go = t.m_GameObject;
				if (includeInactive || go.activeInHierarchy)
					foreach (Component c in go.m_Components)
						if (Matches(c, type)) result.Add((T)(object)c);
				t = t.m_Parent;
			}
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			CollectInParent(typeof(T), includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			CollectInParent(typeof(T), includeInactive, results);
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = StandIn.Runtime.SendMessageTo(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
				received |= StandIn.Runtime.SendMessageTo(t.m_GameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = Broadcast(this, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object parameter)
		{
			bool received = StandIn.Runtime.SendMessageTo(go, methodName, parameter);
			Transform[] children = go.m_Transform.m_Children.ToArray();
			foreach (Transform child in children)
				received |= Broadcast(child.m_GameObject, methodName, parameter);
			return received;
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool isPath = name.IndexOf('/') >= 0;
			if (isPath)
			{
				bool rooted = name[0] == '/';
				string path = rooted ? name.Substring(1) : name;
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				string rest = slash < 0 ? null : path.Substring(slash + 1);
				foreach (GameObject go in StandIn.Runtime.LiveGameObjects())
				{
					if (go.name != first || !go.activeInHierarchy) continue;
					if (rooted && (object)go.m_Transform.m_Parent != null) continue;
					if (rest == null) return go;
					Transform t = go.m_Transform.Find(rest);
					if ((object)t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (GameObject go in StandIn.Runtime.LiveGameObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// An undefined tag matches nothing here, so the call gives null. Unity throws a
		/// UnityException for a tag that is missing from the tag list.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in StandIn.Runtime.LiveGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in StandIn.Runtime.LiveGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) result.Add(go);
			return result.ToArray();
		}
	}
}
