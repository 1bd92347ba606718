// Stand-in for the Foundation databinding library for Unity (Foundation.Databinding): BindingBase, the base of every
// binder, with the game's fork additions (Logic/LogicOperator, ParameterTypeEnum, HierarchySort). A binder declares
// BindingInfo fields, each naming a member of the model (MemberName) and the binder's OnChange (Action). When enabled
// it joins the nearest BindingContext (on BindingProxy if set, else on itself or a parent); the context then pushes
// the model's values into the property bindings, at once and on every change the model notifies. SetValue writes a
// model property or calls a model command; GetValue reads a member.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Foundation.Databinding
{
	public abstract class BindingBase : MonoBehaviour
	{
		[Flags]
		public enum BindingFilter
		{
			Properties = 1,
			Commands = 2,
		}

		/// <summary>Where a command parameter's value comes from.</summary>
		public enum ParameterTypeEnum
		{
			Static,
			Binding,
			Context,
			EventData,
		}

		/// <summary>Where a bound value puts the object among its siblings.</summary>
		public enum HierarchySort
		{
			None,
			First,
			Last,
		}

		public enum LogicOperator
		{
			And,
			Or,
		}

		/// <summary>One binding of a binder: the model member it follows or calls, and what the binder does with a value.</summary>
		[Serializable]
		public class BindingInfo
		{
			/// <summary>The binding's name, as shown to whoever wires the binder.</summary>
			public string BindingName;

			/// <summary>The model's property, field or command this binding uses (null or empty: unbound).</summary>
			public string MemberName;

			public BindingFilter Filters;

			/// <summary>The member types that fit this binding.</summary>
			public Type[] FilterTypes;

			/// <summary>The binder's OnChange: called with each value of the member.</summary>
			[NonSerialized]
			public System.Action<object> Action;
		}

		/// <summary>When set, the context is the one on this object instead of the nearest one up the hierarchy.</summary>
		public GameObject BindingProxy;

		public BindingContext Context { get; protected set; }

		BindingInfo[] bindingInfos;

		/// <summary>Wires the binder's bindings (sets their Actions); binders call it from Awake.</summary>
		public abstract void Init();

		protected virtual void OnEnable()
		{
			Rebind();
		}

		protected virtual void OnDisable()
		{
			if (Context != null)
			{
				Context.RemoveBinder(this);
			}
		}

		/// <summary>Joins the nearest context and takes the model's current values.</summary>
		internal void Rebind()
		{
			var context = BindingProxy != null ? BindingProxy.GetComponent<BindingContext>() : GetComponentInParent<BindingContext>();
			if (Context != null && Context != context)
			{
				Context.RemoveBinder(this);
			}
			Context = context;
			if (Context != null)
			{
				Context.AddBinder(this);
				OnModelChanged();
			}
		}

		/// <summary>The whole model changed (new data, or the binder joined): every property binding takes its member's value.</summary>
		protected virtual void OnModelChanged()
		{
			if (Context == null || Context.DataInstance == null)
			{
				return;
			}
			foreach (var info in GetBindingInfos())
			{
				if (IsBoundProperty(info))
				{
					info.Action(Context.GetMemberValue(info.MemberName));
				}
			}
		}

		internal void ModelChanged()
		{
			OnModelChanged();
		}

		/// <summary>One member of the model changed: the property bindings on it take the value.</summary>
		internal void MemberChanged(string memberName, object value)
		{
			foreach (var info in GetBindingInfos())
			{
				if (IsBoundProperty(info) && info.MemberName == memberName)
				{
					info.Action(value);
				}
			}
		}

		static bool IsBoundProperty(BindingInfo info)
		{
			return info != null && info.Action != null && !string.IsNullOrEmpty(info.MemberName)
				&& (info.Filters & BindingFilter.Properties) != 0;
		}

		/// <summary>The BindingInfo fields of this binder, its own and its base classes'.</summary>
		public BindingInfo[] GetBindingInfos()
		{
			if (bindingInfos == null)
			{
				var found = new List<BindingInfo>();
				for (var type = GetType(); type != null && type != typeof(BindingBase); type = type.BaseType)
				{
					foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (field.FieldType == typeof(BindingInfo))
						{
							var info = (BindingInfo)field.GetValue(this);
							if (info != null)
							{
								found.Add(info);
							}
						}
					}
				}
				bindingInfos = found.ToArray();
			}
			return bindingInfos;
		}

		/// <summary>Writes the model's property, or calls the model's command with the value as its argument(s).</summary>
		protected void SetValue(string memberName, object value)
		{
			if (Context == null)
			{
				Debug.LogWarning("[Databinding] " + name + " has no context to set " + memberName);
				return;
			}
			Context.SetMemberValue(memberName, value);
		}

		/// <summary>The model member's value; null without a context or model.</summary>
		protected object GetValue(string memberName)
		{
			return Context == null ? null : Context.GetMemberValue(memberName);
		}

		protected bool Logic(LogicOperator logicOperator, bool value1, bool value2)
		{
			switch (logicOperator)
			{
				case LogicOperator.Or:
					return value1 || value2;
				default:
					return value1 && value2;
			}
		}
	}
}
