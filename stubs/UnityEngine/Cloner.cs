// Part of the stand-in for UnityEngine.Object.Instantiate (no Unity type of its own): copies a GameObject hierarchy with
// its components as Unity's serializer does: serialized fields (public, or [SerializeField], not [NonSerialized]) are
// copied, [Serializable] classes, arrays and lists deep-copied, references to objects inside the copied hierarchy
// point to their copies; other fields keep what the new component's constructor gave them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null || original.m_Destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if ((object)go == null && (object)comp == null) return CloneAsset(original);

			GameObject source = (object)go != null ? go : comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, null, map, true);
			copy.m_Name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				else if (pair.Key is Transform) CopyFields(pair.Key, pair.Value, map);
			}

			Transform t = copy.transform;
			if ((object)parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
				if (setPose)
				{
					t.position = position;
					t.rotation = rotation;
				}
				else if (worldPositionStays)
				{
					Transform st = source.transform;
					t.position = st.position;
					t.rotation = st.rotation;
				}
			}
			else if (setPose)
			{
				t.m_LocalPosition = position;
				t.m_LocalRotation = rotation;
			}
			else if ((object)source.transform.m_Parent != null)
			{
				// A child copied to the root keeps its world pose.
				Transform st = source.transform;
				t.m_LocalPosition = st.position;
				t.m_LocalRotation = st.rotation;
				t.m_LocalScale = st.lossyScale;
			}

			copy.m_ActiveSelf = source.m_ActiveSelf;
			if (copy.activeInHierarchy) StandIn.Runtime.HierarchyActivationChanged(copy, true);
			if ((object)comp != null)
			{
				Object result;
				return map.TryGetValue(comp, out result) ? result : null;
			}
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, bool isRoot)
		{
			GameObject copy = new GameObject(source.name, source.transform.GetType(), isRoot ? false : source.m_ActiveSelf);
			copy.m_Tag = source.m_Tag;
			copy.m_Layer = source.m_Layer;
			copy.isStatic = source.isStatic;
			copy.hideFlags = source.hideFlags;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if ((object)parent != null)
			{
				copy.transform.m_Parent = parent;
				parent.m_Children.Add(copy.transform);
			}
			foreach (Component c in source.m_Components.ToArray())
			{
				if (c.m_Destroyed || c is Transform) continue;
				Component cc = StandIn.Runtime.AddComponentQuiet(copy, c.GetType());
				map[c] = cc;
			}
			foreach (Transform child in source.transform.m_Children.ToArray())
				CopyTree(child.m_GameObject, copy.transform, map, false);
			return copy;
		}

		static Object CloneAsset(Object original)
		{
			Object copy;
			ScriptableObject so = original as ScriptableObject;
			if ((object)so != null)
			{
				copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, null);
				copy.m_Name = original.name + "(Clone)";
				ScriptableObject.Activate((ScriptableObject)copy);
				return copy;
			}
			copy = (Object)MemberwiseCloneOf(original);
			copy.m_InstanceID = Object.NewInstanceID();
			copy.m_Name = original.name + "(Clone)";
			CopyFields(original, copy, null);
			DetachCollections(copy);
			return copy;
		}

		// After a memberwise copy: arrays, lists, dictionaries and sets get their own copy, so the clone's state is
		// its own (objects they refer to stay shared).
		static void DetachCollections(object copy)
		{
			for (Type t = copy.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(copy);
					if (v == null) continue;
					Type vt = v.GetType();
					if (v is Array)
					{
						f.SetValue(copy, ((Array)v).Clone());
						continue;
					}
					if (!vt.IsGenericType) continue;
					Type def = vt.GetGenericTypeDefinition();
					if (def == typeof(List<>) || def == typeof(Dictionary<,>) || def == typeof(HashSet<>))
						f.SetValue(copy, Activator.CreateInstance(vt, v));
				}
			}
		}

		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object MemberwiseCloneOf(object o) { return s_MemberwiseClone.Invoke(o, null); }

		// ---- fields ----

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (s_Fields.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					// Auto-property backing fields are skipped, so a property marked [field:
					// SerializeField] keeps its constructor value in the copy, while Unity
					// serializes such backing fields.
					if (f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!IsSerializable(f.FieldType, 0)) continue;
					list.Add(f);
				}
			}
			fields = list.ToArray();
			s_Fields[type] = fields;
			return fields;
		}

		static bool IsSerializable(Type t, int depth)
		{
			if (depth > 3) return false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Nested collections such as int[][] or List<List<int>> pass these two checks and are
			// deep-copied, while Unity's serializer does not serialize a collection of
			// collections.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], depth + 1);
			if (t.IsInterface || t.IsAbstract && !t.IsSealed) return false;
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.IsGenericType && !t.IsValueType && t.GetGenericTypeDefinition() != typeof(List<>)) return IsSerializableType(t) && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
			if (t.IsValueType) return IsSerializableType(t) || t.Namespace == "UnityEngine";
			return IsSerializableType(t) && !t.Namespace.StartsWithOrdinal("System");
		}

		internal static bool IsSerializableType(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool StartsWithOrdinal(this string s, string prefix)
		{
			return s != null && s.StartsWith(prefix, StringComparison.Ordinal);
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			ISerializationCallbackReceiver before = from as ISerializationCallbackReceiver;
			if (before != null) before.OnBeforeSerialize();
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
			ISerializationCallbackReceiver after = to as ISerializationCallbackReceiver;
			if (after != null) after.OnAfterDeserialize();
		}

		static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
		{
			// A null field stays null in the copy, while Unity's serializer gives back null
			// arrays, lists and fields of [Serializable] classes as empty or newly constructed
			// values.
			if (value == null) return null;
			// The copy is built from the value's runtime type, so a subclass instance held in a
			// field declared as its [Serializable] base stays a subclass, while Unity stores such
			// a field as the declared type.
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
			Object uo = value as Object;
			if ((object)uo != null)
			{
				Object mapped;
				if (map != null && map.TryGetValue(uo, out mapped)) return mapped;
				return uo;
			}
			if (depth > 7) return null;
			Array arr = value as Array;
			if (arr != null)
			{
				Type et = t.GetElementType();
				Array copy = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), et, map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList copy = (IList)Activator.CreateInstance(t, src.Count);
				Type et = t.GetGenericArguments()[0];
				foreach (object item in src) copy.Add(CopyValue(item, et, map, depth + 1));
				return copy;
			}
			if (t.IsValueType)
			{
				if (SerializedFields(t).Length == 0) return value;
				object boxed = value;
				object copy = MemberwiseCloneOf(boxed);
				CopyInto(boxed, copy, map, depth);
				return copy;
			}
			if (!IsSerializable(t, 0)) return value;
			object instance;
			try
			{
				instance = Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException)
			{
				instance = RuntimeHelpers.GetUninitializedObject(t);
			}
			CopyInto(value, instance, map, depth);
			return instance;
		}

		static void CopyInto(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			ISerializationCallbackReceiver before = from as ISerializationCallbackReceiver;
			if (before != null) before.OnBeforeSerialize();
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth + 1));
			ISerializationCallbackReceiver after = to as ISerializationCallbackReceiver;
			if (after != null) after.OnAfterDeserialize();
		}
	}
}
