// The Unity stand-in's engine core (no Unity counterpart of its own): object registry, component lifecycle
// (Awake/OnEnable/Start/Update/LateUpdate/FixedUpdate/OnDisable/OnDestroy found by reflection), destroy queue, Invoke,
// coroutine scheduler, async operations, SendMessage, and the frame loop in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class StandIn
	{
		internal static partial class Runtime
		{
			// ---------------- registry ----------------

			static readonly List<GameObject> s_GameObjects = new List<GameObject>();
			static int s_GameObjectHoles;
			internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();

			internal static void Register(GameObject go)
			{
				if (!s_BeforeSceneLoadDone) RunInitializeOnLoad(RuntimeInitializeLoadType.BeforeSceneLoad);
				go.m_RegistryIndex = s_GameObjects.Count;
				s_GameObjects.Add(go);
			}

			static void Unregister(GameObject go)
			{
				int i = go.m_RegistryIndex;
				if (i >= 0 && i < s_GameObjects.Count && (object)s_GameObjects[i] == go)
				{
					s_GameObjects[i] = null;
					s_GameObjectHoles++;
				}
				go.m_RegistryIndex = -1;
			}

			static void CompactRegistry()
			{
				if (s_GameObjectHoles < 64 || s_GameObjectHoles * 2 < s_GameObjects.Count) return;
				int w = 0;
				for (int r = 0; r < s_GameObjects.Count; r++)
				{
					GameObject go = s_GameObjects[r];
					if ((object)go == null) continue;
					go.m_RegistryIndex = w;
					s_GameObjects[w++] = go;
				}
				s_GameObjects.RemoveRange(w, s_GameObjects.Count - w);
				s_GameObjectHoles = 0;
			}

			internal static IEnumerable<GameObject> LiveGameObjects()
			{
				int n = s_GameObjects.Count;
				for (int i = 0; i < n && i < s_GameObjects.Count; i++)
				{
					GameObject go = s_GameObjects[i];
					if ((object)go != null && !go.m_Destroyed) yield return go;
				}
			}

			internal static List<GameObject> RootsOfScene(int handle)
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in LiveGameObjects())
					if ((object)go.m_Transform.m_Parent == null && go.m_SceneHandle == handle) roots.Add(go);
				return roots;
			}

			internal static List<GameObject> RootsOfAll()
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in LiveGameObjects())
					if ((object)go.m_Transform.m_Parent == null) roots.Add(go);
				return roots;
			}

			internal static int RootIndex(Transform t)
			{
				List<GameObject> roots = RootsOfScene(t.m_GameObject.m_SceneHandle);
				return roots.IndexOf(t.m_GameObject);
			}

			internal static IEnumerable<Object> EnumerateObjects(Type type, bool includeInactive)
			{
				if (type == null) yield break;
				if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(ScriptableObject)))
				{
					foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
						if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
				}
				bool wantGameObjects = type.IsAssignableFrom(typeof(GameObject));
				bool wantComponents = !type.IsSealed || typeof(Component).IsAssignableFrom(type);
				if (!wantGameObjects && !(typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))) yield break;
				foreach (GameObject go in LiveGameObjects())
				{
					if (!includeInactive && !go.activeInHierarchy) continue;
					if (wantGameObjects) yield return go;
					if (!wantComponents) continue;
					List<Component> comps = go.m_Components;
					for (int i = 0; i < comps.Count; i++)
					{
						Component c = comps[i];
						if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
					}
				}
			}

			// ---------------- scripts (lifecycle methods by reflection) ----------------

			internal sealed class ScriptInfo
			{
				public Func<object, object> Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit;
				public MethodInfo OnApplicationPause, OnApplicationFocus, OnLevelWasLoaded;
				public bool Updates { get { return Update != null || LateUpdate != null || FixedUpdate != null; } }
			}

			static readonly Dictionary<Type, ScriptInfo> s_Scripts = new Dictionary<Type, ScriptInfo>();
			static readonly ScriptInfo s_NoScript = new ScriptInfo();

			internal static ScriptInfo InfoOf(object o)
			{
				Type t = o.GetType();
				ScriptInfo info;
				if (s_Scripts.TryGetValue(t, out info)) return info;
				// Scripts, and the Animator, which the engine advances every frame.
				if (!(o is MonoBehaviour) && !(o is ScriptableObject) && !(o is Animator)) info = s_NoScript;
				else
				{
					info = new ScriptInfo();
					info.Awake = Compile(FindMethod(t, "Awake", 0));
					info.OnEnable = Compile(FindMethod(t, "OnEnable", 0));
					info.Start = Compile(FindMethod(t, "Start", 0));
					info.Update = Compile(FindMethod(t, "Update", 0));
					info.LateUpdate = Compile(FindMethod(t, "LateUpdate", 0));
					info.FixedUpdate = Compile(FindMethod(t, "FixedUpdate", 0));
					info.OnDisable = Compile(FindMethod(t, "OnDisable", 0));
					info.OnDestroy = Compile(FindMethod(t, "OnDestroy", 0));
					info.OnApplicationQuit = Compile(FindMethod(t, "OnApplicationQuit", 0));
					info.OnApplicationPause = FindMethod(t, "OnApplicationPause", 1);
					info.OnApplicationFocus = FindMethod(t, "OnApplicationFocus", 1);
					info.OnLevelWasLoaded = FindMethod(t, "OnLevelWasLoaded", 1);
				}
				s_Scripts[t] = info;
				return info;
			}

			static readonly Type[] s_StopTypes = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(ScriptableObject), typeof(object) };

			// The most derived instance method of that name with the given number of parameters (any access).
			static MethodInfo FindMethod(Type t, string name, int paramCount)
			{
				for (Type cur = t; cur != null && Array.IndexOf(s_StopTypes, cur) < 0; cur = cur.BaseType)
				{
					foreach (MethodInfo m in cur.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
						if (m.GetParameters().Length != paramCount) continue;
						return m;
					}
				}
				return null;
			}

			static Func<object, object> Compile(MethodInfo m)
			{
				if (m == null) return null;
				ParameterExpression p = Expression.Parameter(typeof(object), "o");
				Expression call = Expression.Call(Expression.Convert(p, m.DeclaringType), m);
				Expression body = m.ReturnType == typeof(void)
					? (Expression)Expression.Block(call, Expression.Constant(null))
					: Expression.Convert(call, typeof(object));
				return Expression.Lambda<Func<object, object>>(body, p).Compile();
			}

			static object Call(Func<object, object> f, object target)
			{
				try
				{
					return f(target);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					return null;
				}
			}

			static object CallMethod(MethodInfo m, object target, object[] args)
			{
				try
				{
					return m.Invoke(target, args);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
					return null;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					return null;
				}
			}

			internal static void ScriptableObjectCreated(ScriptableObject so)
			{
				ScriptInfo info = InfoOf(so);
				if (info.Awake != null) Call(info.Awake, so);
				if (info.OnEnable != null) Call(info.OnEnable, so);
			}

			// ---------------- components ----------------

			// Behaviours having Update/LateUpdate/FixedUpdate, in creation order (holes are null).
			static readonly List<Behaviour> s_Updatables = new List<Behaviour>();
			static int s_UpdatableHoles;
			static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();

			internal static Component CreateComponent(GameObject go, Type type)
			{
				GameObject previous = Component.s_ConstructingFor;
				Component.s_ConstructingFor = go;
				try
				{
					Component c = (Component)Activator.CreateInstance(type, true);
					c.m_GameObject = go;
					return c;
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException ?? e;
				}
				finally
				{
					Component.s_ConstructingFor = previous;
				}
			}

			internal static Component AddComponent(GameObject go, Type type)
			{
				if (type == null || !typeof(Component).IsAssignableFrom(type))
				{
					Debug.LogError("AddComponent asking for invalid type");
					return null;
				}
				if (type.IsAbstract || type.IsInterface)
				{
					Debug.LogError("Cannot add component of type '" + type.Name + "' because it is abstract. Add component of type that is derived from '" + type.Name + "' instead.");
					return null;
				}
				if (typeof(Transform).IsAssignableFrom(type))
					return ReplaceTransform(go, type);
				if (IsDisallowedTwice(go, type))
				{
					Debug.LogError("The component " + type.Name + " can't be added because " + go.name + " already contains the same component.");
					return null;
				}
				foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				{
					AddRequired(go, req.m_Type0);
					AddRequired(go, req.m_Type1);
					AddRequired(go, req.m_Type2);
				}
				Component c = CreateComponent(go, type);
				AttachComponent(go, c);
				if (go.activeInHierarchy) ActivateComponent(c);
				return c;
			}

			// Adds without running Awake (Instantiate runs it once the copy is complete).
			internal static Component AddComponentQuiet(GameObject go, Type type)
			{
				Component c = CreateComponent(go, type);
				AttachComponent(go, c);
				return c;
			}

			static void AttachComponent(GameObject go, Component c)
			{
				go.m_Components.Add(c);
				Behaviour b = c as Behaviour;
				if ((object)b != null && InfoOf(b).Updates)
				{
					b.m_UpdateSlot = s_Updatables.Count;
					s_Updatables.Add(b);
				}
			}

			static void AddRequired(GameObject go, Type t)
			{
				if (t == null || (object)go.GetComponent(t) != null || t.IsAbstract) return;
				AddComponent(go, t);
			}

			static bool IsDisallowedTwice(GameObject go, Type type)
			{
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					if (!t.IsDefined(typeof(DisallowMultipleComponent), false)) continue;
					foreach (Component c in go.m_Components)
						if (!c.m_Destroyed && t.IsInstanceOfType(c)) return true;
				}
				return false;
			}

			static Component ReplaceTransform(GameObject go, Type type)
			{
				Transform old = go.m_Transform;
				if (type.IsInstanceOfType(old)) return old;
				Transform t = (Transform)CreateComponent(go, type);
				t.m_LocalPosition = old.m_LocalPosition;
				t.m_LocalRotation = old.m_LocalRotation;
				t.m_LocalScale = old.m_LocalScale;
				t.m_Parent = old.m_Parent;
				if ((object)old.m_Parent != null)
				{
					int i = old.m_Parent.m_Children.IndexOf(old);
					old.m_Parent.m_Children[i] = t;
				}
				foreach (Transform child in old.m_Children)
				{
					child.m_Parent = t;
					t.m_Children.Add(child);
				}
				old.m_Children.Clear();
				old.m_Parent = null;
				old.m_Destroyed = true;
				int idx = go.m_Components.IndexOf(old);
				go.m_Components[idx] = t;
				go.m_Transform = t;
				return t;
			}

			// The component has become part of an active hierarchy: Awake once, then OnEnable if enabled.
			internal static void ActivateComponent(Component c)
			{
				Behaviour b = c as Behaviour;
				if ((object)b == null || b.m_Destroyed) return;
				if (!b.m_Awoken)
				{
					b.m_Awoken = true;
					ScriptInfo info = InfoOf(b);
					if (info.Awake != null) Call(info.Awake, b);
				}
				if (b.m_Enabled && !b.m_Live && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) Enable(b);
			}

			static void Enable(Behaviour b)
			{
				b.m_Live = true;
				if (!b.m_Started && !b.m_StartQueued)
				{
					b.m_StartQueued = true;
					s_StartQueue.Add(b);
				}
				ScriptInfo info = InfoOf(b);
				if (info.OnEnable != null) Call(info.OnEnable, b);
			}

			static void Disable(Behaviour b)
			{
				b.m_Live = false;
				ScriptInfo info = InfoOf(b);
				if (info.OnDisable != null) Call(info.OnDisable, b);
			}

			internal static void EnabledChanged(Behaviour b)
			{
				if (b.m_Destroyed || (object)b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
				if (b.m_Enabled)
				{
					if (!b.m_Awoken) ActivateComponent(b);
					else if (!b.m_Live) Enable(b);
				}
				else if (b.m_Live) Disable(b);
			}

			// go's activeInHierarchy has changed to nowActive (go itself is activeSelf).
			internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
			{
				if (nowActive) ActivateTree(go);
				else DeactivateTree(go);
			}

			static void ActivateTree(GameObject go)
			{
				if (go.m_Destroyed) return;
				Component[] comps = go.m_Components.ToArray();
				foreach (Component c in comps)
				{
					if (!go.activeInHierarchy) return;
					ActivateComponent(c);
				}
				Transform[] children = go.m_Transform.m_Children.ToArray();
				foreach (Transform child in children)
				{
					if (!go.activeInHierarchy) return;
					if (child.m_GameObject.m_ActiveSelf) ActivateTree(child.m_GameObject);
				}
			}

			static void DeactivateTree(GameObject go)
			{
				Component[] comps = go.m_Components.ToArray();
				foreach (Component c in comps)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null) StopAllCoroutines(mb);
					Behaviour b = c as Behaviour;
					if ((object)b != null && b.m_Live && !b.m_Destroyed) Disable(b);
				}
				Transform[] children = go.m_Transform.m_Children.ToArray();
				foreach (Transform child in children)
					if (child.m_GameObject.m_ActiveSelf) DeactivateTree(child.m_GameObject);
			}

			// ---------------- destroy ----------------

			struct PendingDestroy
			{
				public Object Target;
				public double Time;
			}

			static readonly List<PendingDestroy> s_DestroyQueue = new List<PendingDestroy>();

			internal static void QueueDestroy(Object obj, float delay)
			{
				PendingDestroy p;
				p.Target = obj;
				p.Time = UnityEngine.Time.s_Time + (delay > 0f ? delay : 0f);
				s_DestroyQueue.Add(p);
			}

			static void ProcessDestroyQueue()
			{
				for (int guard = 0; guard < 100 && s_DestroyQueue.Count > 0; guard++)
				{
					List<Object> due = null;
					for (int i = s_DestroyQueue.Count - 1; i >= 0; i--)
					{
						PendingDestroy p = s_DestroyQueue[i];
						if (p.Target.m_Destroyed)
						{
							s_DestroyQueue.RemoveAt(i);
							continue;
						}
						if (p.Time > UnityEngine.Time.s_Time) continue;
						if (due == null) due = new List<Object>();
						due.Add(p.Target);
						s_DestroyQueue.RemoveAt(i);
					}
					if (due == null) return;
					for (int i = due.Count - 1; i >= 0; i--) DestroyNow(due[i]);
				}
			}

			internal static void DestroyNow(Object obj)
			{
				if (obj.m_Destroyed) return;
				GameObject go = obj as GameObject;
				if ((object)go != null)
				{
					DestroyGameObject(go);
					return;
				}
				if (obj is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				Component c = obj as Component;
				if ((object)c != null)
				{
					DestroyComponent(c, true);
					return;
				}
				ScriptableObject so = obj as ScriptableObject;
				if ((object)so != null)
				{
					ScriptInfo info = InfoOf(so);
					if (info.OnDisable != null) Call(info.OnDisable, so);
					if (info.OnDestroy != null) Call(info.OnDestroy, so);
					s_ScriptableObjects.Remove(so);
				}
				obj.m_Destroyed = true;
			}

			static void DestroyGameObject(GameObject go)
			{
				if (go.m_Destroyed || go.m_Dying) return;
				if (go.activeInHierarchy) DeactivateTree(go);
				MarkDying(go);
				SendOnDestroy(go);
				Transform t = go.m_Transform;
				if ((object)t.m_Parent != null)
				{
					t.m_Parent.m_Children.Remove(t);
					t.m_Parent = null;
				}
				MarkDestroyed(go);
			}

			static void MarkDying(GameObject go)
			{
				go.m_Dying = true;
				foreach (Transform child in go.m_Transform.m_Children) MarkDying(child.m_GameObject);
			}

			static void SendOnDestroy(GameObject go)
			{
				Component[] comps = go.m_Components.ToArray();
				foreach (Component c in comps)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null)
					{
						StopAllCoroutines(mb);
						CancelInvoke(mb, null);
					}
					Behaviour b = c as Behaviour;
					if ((object)b != null && b.m_Awoken && !b.m_Destroyed)
					{
						ScriptInfo info = InfoOf(b);
						if (info.OnDestroy != null) Call(info.OnDestroy, b);
					}
				}
				Transform[] children = go.m_Transform.m_Children.ToArray();
				foreach (Transform child in children) SendOnDestroy(child.m_GameObject);
			}

			static void MarkDestroyed(GameObject go)
			{
				foreach (Component c in go.m_Components)
				{
					c.m_Destroyed = true;
					RemoveUpdatable(c as Behaviour);
				}
				go.m_Destroyed = true;
				Unregister(go);
				foreach (Transform child in go.m_Transform.m_Children) MarkDestroyed(child.m_GameObject);
			}

			static void DestroyComponent(Component c, bool callbacks)
			{
				Behaviour b = c as Behaviour;
				if ((object)b != null && callbacks)
				{
					MonoBehaviour mb = b as MonoBehaviour;
					if ((object)mb != null)
					{
						StopAllCoroutines(mb);
						CancelInvoke(mb, null);
					}
					if (b.m_Live) Disable(b);
					if (b.m_Awoken)
					{
						ScriptInfo info = InfoOf(b);
						if (info.OnDestroy != null) Call(info.OnDestroy, b);
					}
				}
				c.m_Destroyed = true;
				RemoveUpdatable(b);
				if ((object)c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
			}

			static void RemoveUpdatable(Behaviour b)
			{
				if ((object)b == null || b.m_UpdateSlot < 0) return;
				int i = b.m_UpdateSlot;
				if (i < s_Updatables.Count && (object)s_Updatables[i] == b)
				{
					s_Updatables[i] = null;
					s_UpdatableHoles++;
				}
				b.m_UpdateSlot = -1;
			}

			static void CompactUpdatables()
			{
				if (s_UpdatableHoles < 32 || s_UpdatableHoles * 4 < s_Updatables.Count) return;
				int w = 0;
				for (int r = 0; r < s_Updatables.Count; r++)
				{
					Behaviour b = s_Updatables[r];
					if ((object)b == null) continue;
					b.m_UpdateSlot = w;
					s_Updatables[w++] = b;
				}
				s_Updatables.RemoveRange(w, s_Updatables.Count - w);
				s_UpdatableHoles = 0;
			}

			// ---------------- messages ----------------

			static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_MessageCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

			static MethodInfo[] MessageMethods(Type t, string name)
			{
				Dictionary<string, MethodInfo[]> byName;
				if (!s_MessageCache.TryGetValue(t, out byName))
				{
					byName = new Dictionary<string, MethodInfo[]>();
					s_MessageCache[t] = byName;
				}
				MethodInfo[] methods;
				if (byName.TryGetValue(name, out methods)) return methods;
				List<MethodInfo> found = new List<MethodInfo>();
				HashSet<string> seen = new HashSet<string>();
				for (Type cur = t; cur != null && Array.IndexOf(s_StopTypes, cur) < 0; cur = cur.BaseType)
				{
					foreach (MethodInfo m in cur.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract) continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length > 1) continue;
						string key = ps.Length == 0 ? "" : ps[0].ParameterType.FullName;
						if (!seen.Add(key)) continue;
						found.Add(m);
					}
				}
				methods = found.ToArray();
				byName[name] = methods;
				return methods;
			}

			// A message method: with a value, the one-parameter method that takes it (else the parameterless one);
			// without a value, the parameterless one (else a one-parameter method that takes null).
			static MethodInfo PickMessageMethod(Type t, string name, object value, out object[] args)
			{
				MethodInfo[] methods = MessageMethods(t, name);
				MethodInfo noArg = null;
				MethodInfo oneArg = null;
				foreach (MethodInfo m in methods)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0)
					{
						if (noArg == null) noArg = m;
						continue;
					}
					Type pt = ps[0].ParameterType;
					bool fits = value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value);
					if (fits && oneArg == null) oneArg = m;
				}
				if (oneArg != null && (value != null || noArg == null))
				{
					args = new object[] { value };
					return oneArg;
				}
				args = null;
				return noArg;
			}

			internal static bool SendMessageTo(GameObject go, string methodName, object value)
			{
				if (go.m_Destroyed || !go.activeInHierarchy) return false;
				bool received = false;
				Component[] comps = go.m_Components.ToArray();
				foreach (Component c in comps)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_Destroyed) continue;
					object[] args;
					MethodInfo m = PickMessageMethod(mb.GetType(), methodName, value, out args);
					if (m == null) continue;
					received = true;
					CallMethod(m, mb, args);
				}
				return received;
			}

			internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string methodName, object value)
			{
				object[] args;
				MethodInfo m = PickMessageMethod(mb.GetType(), methodName, value, out args);
				if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
				return CallMethod(m, mb, args) as IEnumerator;
			}

			// Sends OnLevelWasLoaded(level) to every active script.
			internal static void SendLevelWasLoaded(int level)
			{
				foreach (Behaviour b in LiveScripts())
				{
					ScriptInfo info = InfoOf(b);
					if (info.OnLevelWasLoaded != null && b.m_Live) CallMethod(info.OnLevelWasLoaded, b, new object[] { level });
				}
			}

			internal static void SendApplicationPause(bool paused)
			{
				foreach (Behaviour b in LiveScripts())
				{
					ScriptInfo info = InfoOf(b);
					if (info.OnApplicationPause != null && b.m_Live) CallMethod(info.OnApplicationPause, b, new object[] { paused });
				}
			}

			internal static void SendApplicationFocus(bool focus)
			{
				foreach (Behaviour b in LiveScripts())
				{
					ScriptInfo info = InfoOf(b);
					if (info.OnApplicationFocus != null && b.m_Live) CallMethod(info.OnApplicationFocus, b, new object[] { focus });
				}
			}

			internal static void SendApplicationQuit()
			{
				foreach (Behaviour b in LiveScripts())
				{
					ScriptInfo info = InfoOf(b);
					if (info.OnApplicationQuit != null && b.m_Live) Call(info.OnApplicationQuit, b);
				}
			}

			static List<Behaviour> LiveScripts()
			{
				List<Behaviour> list = new List<Behaviour>();
				foreach (GameObject go in LiveGameObjects())
				{
					if (!go.activeInHierarchy) continue;
					foreach (Component c in go.m_Components)
						if (c is MonoBehaviour && !c.m_Destroyed) list.Add((Behaviour)c);
				}
				return list;
			}

			// ---------------- Invoke ----------------

			sealed class InvokeEntry
			{
				public MonoBehaviour Owner;
				public string Method;
				public double Time;
				public float Rate;
				public bool Dead;
			}

			static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

			internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float rate)
			{
				if (owner.m_Destroyed) return;
				InvokeEntry e = new InvokeEntry();
				e.Owner = owner;
				e.Method = methodName;
				e.Time = UnityEngine.Time.s_Time + (delay > 0f ? delay : 0f);
				e.Rate = rate;
				s_Invokes.Add(e);
			}

			internal static void CancelInvoke(MonoBehaviour owner, string methodName)
			{
				foreach (InvokeEntry e in s_Invokes)
					if (e.Owner == (object)owner && (methodName == null || e.Method == methodName)) e.Dead = true;
			}

			internal static bool IsInvoking(MonoBehaviour owner, string methodName)
			{
				foreach (InvokeEntry e in s_Invokes)
					if (!e.Dead && e.Owner == (object)owner && (methodName == null || e.Method == methodName)) return true;
				return false;
			}

			static void ProcessInvokes()
			{
				int n = s_Invokes.Count;
				double now = UnityEngine.Time.s_Time;
				for (int i = 0; i < n; i++)
				{
					InvokeEntry e = s_Invokes[i];
					int guard = 0;
					while (!e.Dead && e.Time <= now && guard++ < 1000)
					{
						if (e.Owner.m_Destroyed)
						{
							e.Dead = true;
							break;
						}
						if (e.Rate > 0f) e.Time += e.Rate;
						else e.Dead = true;
						object[] args;
						MethodInfo m = PickMessageMethod(e.Owner.GetType(), e.Method, null, out args);
						if (m == null || m.GetParameters().Length != 0)
						{
							Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
							e.Dead = true;
							break;
						}
						CallMethod(m, e.Owner, null);
					}
				}
				s_Invokes.RemoveAll(x => x.Dead);
			}

			// ---------------- coroutines ----------------

			const int WaitNextFrame = 0, WaitSeconds = 1, WaitEndOfFrame = 2, WaitFixed = 3, WaitCoroutine = 4, WaitAsync = 5;

			static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

			internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
			{
				if (owner.m_Destroyed || (object)owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
				{
					Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
					return null;
				}
				Coroutine c = new Coroutine();
				c.m_Owner = owner;
				c.m_Root = routine;
				c.m_MethodName = methodName;
				c.m_Stack.Add(routine);
				if (owner.m_Coroutines == null) owner.m_Coroutines = new List<Coroutine>();
				owner.m_Coroutines.Add(c);
				s_Coroutines.Add(c);
				Step(c);
				return c;
			}

			internal static void StopCoroutine(Coroutine c)
			{
				Finish(c);
			}

			internal static void StopAllCoroutines(MonoBehaviour owner)
			{
				List<Coroutine> list = owner.m_Coroutines;
				if (list == null || list.Count == 0) return;
				foreach (Coroutine c in list.ToArray()) Finish(c);
			}

			static void Finish(Coroutine c)
			{
				if (c.m_Done) return;
				c.m_Done = true;
				c.m_Stack.Clear();
				c.m_WaitFor = null;
				if (c.m_Owner.m_Coroutines != null) c.m_Owner.m_Coroutines.Remove(c);
			}

			static void Step(Coroutine c)
			{
				c.m_StepFrame = UnityEngine.Time.s_FrameCount;
				while (!c.m_Done)
				{
					IEnumerator top = c.m_Stack[c.m_Stack.Count - 1];
					bool moved;
					try
					{
						moved = top.MoveNext();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						Finish(c);
						return;
					}
					if (c.m_Done) return;
					if (!moved)
					{
						c.m_Stack.RemoveAt(c.m_Stack.Count - 1);
						if (c.m_Stack.Count == 0)
						{
							Finish(c);
							// The coroutine waiting for this one goes on at once.
							Coroutine waiter = c.m_Waiter;
							c.m_Waiter = null;
							if (waiter != null && !waiter.m_Done && waiter.m_WaitKind == WaitCoroutine && waiter.m_WaitFor == c && !waiter.m_Owner.m_Destroyed) Step(waiter);
							return;
						}
						continue;
					}
					object y = top.Current;
					c.m_WaitFor = null;
					if (y == null)
					{
						c.m_WaitKind = WaitNextFrame;
						return;
					}
					WaitForSeconds ws = y as WaitForSeconds;
					if (ws != null)
					{
						c.m_WaitKind = WaitSeconds;
						c.m_WaitUntil = UnityEngine.Time.s_Time + ws.m_Seconds;
						return;
					}
					if (y is WaitForEndOfFrame)
					{
						c.m_WaitKind = WaitEndOfFrame;
						return;
					}
					if (y is WaitForFixedUpdate)
					{
						c.m_WaitKind = WaitFixed;
						return;
					}
					Coroutine other = y as Coroutine;
					if (other != null)
					{
						c.m_WaitKind = other.m_Done ? WaitNextFrame : WaitCoroutine;
						c.m_WaitFor = other;
						if (!other.m_Done) other.m_Waiter = c;
						return;
					}
					AsyncOperation op = y as AsyncOperation;
					if (op != null)
					{
						c.m_WaitKind = op.isDone ? WaitNextFrame : WaitAsync;
						c.m_WaitFor = op;
						return;
					}
					IEnumerator nested = y as IEnumerator;
					if (nested != null)
					{
						c.m_Stack.Add(nested);
						continue;
					}
					c.m_WaitKind = WaitNextFrame;
					return;
				}
			}

			static bool Ready(Coroutine c, int phase)
			{
				switch (c.m_WaitKind)
				{
					case WaitNextFrame:
						return phase == WaitNextFrame && c.m_StepFrame != UnityEngine.Time.s_FrameCount;
					case WaitSeconds:
						return phase == WaitNextFrame && c.m_StepFrame != UnityEngine.Time.s_FrameCount && UnityEngine.Time.s_Time >= c.m_WaitUntil;
					case WaitEndOfFrame:
						return phase == WaitEndOfFrame;
					case WaitFixed:
						return phase == WaitFixed;
					case WaitCoroutine:
						return phase == WaitNextFrame && ((Coroutine)c.m_WaitFor).m_Done;
					case WaitAsync:
						return phase == WaitNextFrame && ((AsyncOperation)c.m_WaitFor).isDone;
				}
				return false;
			}

			static void ResumeCoroutines(int phase)
			{
				int n = s_Coroutines.Count;
				bool any = false;
				for (int i = 0; i < n; i++)
				{
					Coroutine c = s_Coroutines[i];
					if (c.m_Done)
					{
						any = true;
						continue;
					}
					if (!Ready(c, phase)) continue;
					if (c.m_Owner.m_Destroyed)
					{
						Finish(c);
						continue;
					}
					Step(c);
				}
				if (any || s_Coroutines.Count > 0) s_Coroutines.RemoveAll(x => x.m_Done);
			}

			// ---------------- async operations ----------------

			sealed class PendingOp
			{
				public AsyncOperation Op;
				public int Frame;
				public bool IsSceneLoad;
			}

			static readonly List<PendingOp> s_PendingOps = new List<PendingOp>();

			// Completes op on the next frame (work runs then through op.m_OnFinish).
			internal static void AddPendingOperation(AsyncOperation op, bool isSceneLoad)
			{
				PendingOp p = new PendingOp();
				p.Op = op;
				// An operation here always finishes at the first frame after it is queued,
				// whatever its work, and its progress stays at 0 until then, or is held at 0.9 for
				// a scene load while allowSceneActivation is false. In Unity, how long an
				// operation takes and the progress it reports depend on the actual loading.
				p.Frame = UnityEngine.Time.s_FrameCount + 1;
				p.IsSceneLoad = isSceneLoad;
				op.m_Progress = 0f;
				s_PendingOps.Add(p);
			}

			static void ProcessPendingOperations()
			{
				if (s_PendingOps.Count == 0) return;
				PendingOp[] ops = s_PendingOps.ToArray();
				foreach (PendingOp p in ops)
				{
					if (p.Frame > UnityEngine.Time.s_FrameCount) continue;
					if (p.IsSceneLoad && !p.Op.allowSceneActivation)
					{
						p.Op.m_Progress = 0.9f;
						continue;
					}
					s_PendingOps.Remove(p);
					try
					{
						p.Op.Finish();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}

			// ---------------- frame loop ----------------

			static float s_FixedAccumulator;

			// ---------------- [RuntimeInitializeOnLoadMethod] ----------------

			static bool s_BeforeSceneLoadDone;
			static bool s_AfterSceneLoadDone;

			// Calls the static methods marked [RuntimeInitializeOnLoadMethod] of that load type, once per run:
			// BeforeSceneLoad ones before the first object is made, AfterSceneLoad ones at the first frame.
			static void RunInitializeOnLoad(RuntimeInitializeLoadType when)
			{
				if (when == RuntimeInitializeLoadType.BeforeSceneLoad) s_BeforeSceneLoadDone = true;
				else s_AfterSceneLoadDone = true;
				// Only the BeforeSceneLoad and AfterSceneLoad passes are ever asked for, so
				// methods marked with Unity's other load types, such as SubsystemRegistration, are
				// not run here. The AfterSceneLoad pass also runs at the first RunFrame rather
				// than after a scene has loaded.
				List<MethodInfo> methods = new List<MethodInfo>();
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (asm.IsDynamic) continue;
					string an = asm.GetName().Name;
					if (an.StartsWith("System", StringComparison.Ordinal) || an.StartsWith("Microsoft", StringComparison.Ordinal) || an == "mscorlib" || an == "netstandard" || an.StartsWith("Newtonsoft", StringComparison.Ordinal) || an.StartsWith("xunit", StringComparison.Ordinal)) continue;
					Type[] types;
					try
					{
						types = asm.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types;
					}
					foreach (Type t in types)
					{
						if (t == null) continue;
						foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						{
							RuntimeInitializeOnLoadMethodAttribute a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
							if (a == null || m.GetParameters().Length != 0 || m.ContainsGenericParameters) continue;
							if (a.loadType == when) methods.Add(m);
						}
					}
				}
				foreach (MethodInfo m in methods) CallMethod(m, null, null);
			}

			internal static void RunFrame()
			{
				if (!s_BeforeSceneLoadDone) RunInitializeOnLoad(RuntimeInitializeLoadType.BeforeSceneLoad);
				if (!s_AfterSceneLoadDone) RunInitializeOnLoad(RuntimeInitializeLoadType.AfterSceneLoad);
				AdvanceTime();
				ProcessPendingOperations();
				RunStarts();
				RunFixedUpdates();
				RunUpdate(0);
				ProcessInvokes();
				ResumeCoroutines(WaitNextFrame);
				RunStarts();
				RunUpdate(1);
				UnityEngine.Camera.RenderAll();
				ResumeCoroutines(WaitEndOfFrame);
				ProcessDestroyQueue();
				CompactUpdatables();
				CompactRegistry();
			}

			static void AdvanceTime()
			{
				// deltaTime comes from the configured StandIn.FrameTime, so every frame has the
				// same length before the clamp and the time scale are applied. Unity instead
				// measures how long the last frame really took. Only the real-time clock below
				// reads the elapsed time.
				float frame = StandIn.FrameTime;
				float dt = frame;
				if (dt > UnityEngine.Time.s_MaximumDeltaTime) dt = UnityEngine.Time.s_MaximumDeltaTime;
				dt *= UnityEngine.Time.s_TimeScale;
				UnityEngine.Time.s_FrameCount++;
				UnityEngine.Time.s_UnscaledDeltaTime = frame;
				UnityEngine.Time.s_UnscaledTime += frame;
				// A frame that ran longer than its time has already shown the later real time, which never runs backwards.
				UnityEngine.Time.s_Realtime += System.Math.Max(frame, UnityEngine.Time.s_FrameClock.Elapsed.TotalSeconds);
				UnityEngine.Time.s_FrameClock.Restart();
				UnityEngine.Time.s_DeltaTime = dt;
				UnityEngine.Time.s_Time += dt;
				UnityEngine.Time.s_SmoothDeltaTime = UnityEngine.Time.s_FrameCount == 1 ? dt : UnityEngine.Time.s_SmoothDeltaTime * 0.8f + dt * 0.2f;
			}

			static void RunStarts()
			{
				if (s_StartQueue.Count == 0) return;
				Behaviour[] queue = s_StartQueue.ToArray();
				s_StartQueue.Clear();
				foreach (Behaviour b in queue)
				{
					b.m_StartQueued = false;
					if (b.m_Destroyed || !b.m_Live || b.m_Started) continue;
					b.m_Started = true;
					ScriptInfo info = InfoOf(b);
					if (info.Start == null) continue;
					object result = Call(info.Start, b);
					IEnumerator routine = result as IEnumerator;
					MonoBehaviour mb = b as MonoBehaviour;
					if (routine != null && (object)mb != null && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, routine, "Start");
				}
			}

			static void RunFixedUpdates()
			{
				s_FixedAccumulator += UnityEngine.Time.s_DeltaTime;
				float step = UnityEngine.Time.s_FixedDeltaTime;
				int guard = 0;
				while (s_FixedAccumulator >= step && guard++ < 100)
				{
					s_FixedAccumulator -= step;
					UnityEngine.Time.s_FixedTime += step;
					UnityEngine.Time.s_FixedUnscaledTime += step;
					UnityEngine.Time.s_InFixedTimeStep = true;
					try
					{
						RunUpdate(2);
					}
					finally
					{
						UnityEngine.Time.s_InFixedTimeStep = false;
					}
					ResumeCoroutines(WaitFixed);
				}
			}

			// kind 0 Update, 1 LateUpdate, 2 FixedUpdate.
			static void RunUpdate(int kind)
			{
				int n = s_Updatables.Count;
				for (int i = 0; i < n; i++)
				{
					Behaviour b = s_Updatables[i];
					if ((object)b == null || !b.m_Live || !b.m_Started || b.m_Destroyed) continue;
					ScriptInfo info = InfoOf(b);
					Func<object, object> f = kind == 0 ? info.Update : kind == 1 ? info.LateUpdate : info.FixedUpdate;
					if (f == null) continue;
					try
					{
						f(b);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}

			// ---------------- reset ----------------

			internal static void ResetAll()
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in LiveGameObjects())
					if ((object)go.m_Transform.m_Parent == null) roots.Add(go);
				foreach (GameObject go in roots) DestroyNow(go);
				// What is left alive was moved by an OnDestroy under a root already destroyed: it goes too.
				foreach (GameObject go in new List<GameObject>(LiveGameObjects())) MarkDestroyed(go);
				foreach (ScriptableObject so in s_ScriptableObjects.ToArray()) DestroyNow(so);
				s_GameObjects.Clear();
				s_GameObjectHoles = 0;
				s_ScriptableObjects.Clear();
				s_Updatables.Clear();
				s_UpdatableHoles = 0;
				s_StartQueue.Clear();
				s_DestroyQueue.Clear();
				s_Invokes.Clear();
				s_Coroutines.Clear();
				s_PendingOps.Clear();
				s_FixedAccumulator = 0f;
				UnityEngine.Time.ResetAll();
				SceneManager.ResetAll();
				Screen.ResetAll();
				ResetHooks();
			}

			// Other parts of the stand-in add their own clearing here.
			static void ResetHooks()
			{
				if (OnReset != null) OnReset();
			}

			internal static event Action OnReset;
		}
	}
}
