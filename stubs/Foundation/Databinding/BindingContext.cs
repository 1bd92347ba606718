// Stand-in for the Foundation databinding library for Unity (Foundation.Databinding): BindingContext, the component
// that holds the model (DataInstance, of DataType; the scene may give it a view model) for the binders on its object
// and below. It listens to the model's PropertyChanged and hands each change to the binders bound to that member; it
// finds members by name through reflection (property, field, or command method).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Foundation.Databinding
{
	public class BindingContext : MonoBehaviour
	{
		const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		readonly List<BindingBase> binders = new List<BindingBase>();

		object dataInstance;

		/// <summary>The model the scene gives the context (a view model of its object), held until code gives another.</summary>
		[SerializeField] MonoBehaviour viewModel;

		/// <summary>The type of model this context holds: set with the context, else taken from the first model given.</summary>
		public Type DataType { get; set; }

		/// <summary>The model. Setting it moves the listening to the new model and refreshes every binder.</summary>
		public object DataInstance
		{
			get { return dataInstance; }
			set
			{
				var oldModel = dataInstance as IObservableModel;
				if (oldModel != null)
				{
					oldModel.PropertyChanged -= OnModelPropertyChanged;
				}
				dataInstance = value;
				if (DataType == null && value != null)
				{
					DataType = value.GetType();
				}
				var newModel = dataInstance as IObservableModel;
				if (newModel != null)
				{
					newModel.PropertyChanged += OnModelPropertyChanged;
				}
				foreach (var binder in binders.ToArray())
				{
					binder.ModelChanged();
				}
			}
		}

		void Awake()
		{
			if (dataInstance == null && viewModel != null)
			{
				DataInstance = viewModel;
			}
		}

		void OnEnable()
		{
			// Binders enabled before this context existed join it now.
			foreach (var binder in GetComponentsInChildren<BindingBase>())
			{
				if (binder.Context == null && binder.BindingProxy == null)
				{
					binder.Rebind();
				}
			}
		}

		void OnDestroy()
		{
			var model = dataInstance as IObservableModel;
			if (model != null)
			{
				model.PropertyChanged -= OnModelPropertyChanged;
			}
			binders.Clear();
		}

		internal void AddBinder(BindingBase binder)
		{
			if (!binders.Contains(binder))
			{
				binders.Add(binder);
			}
		}

		internal void RemoveBinder(BindingBase binder)
		{
			binders.Remove(binder);
		}

		void OnModelPropertyChanged(string memberName, object value)
		{
			foreach (var binder in binders.ToArray())
			{
				binder.MemberChanged(memberName, value);
			}
		}

		/// <summary>The value of the model's property or field; null when there is no model or no such member.</summary>
		public object GetMemberValue(string memberName)
		{
			if (dataInstance == null || string.IsNullOrEmpty(memberName))
			{
				return null;
			}
			var member = FindMember(dataInstance.GetType(), memberName);
			var property = member as PropertyInfo;
			if (property != null && property.CanRead)
			{
				return property.GetValue(dataInstance, null);
			}
			var field = member as FieldInfo;
			if (field != null)
			{
				return field.GetValue(dataInstance);
			}
			if (member == null)
			{
				Debug.LogWarning("[Databinding] " + dataInstance.GetType().Name + " has no member " + memberName);
			}
			return null;
		}

		/// <summary>
		/// Writes the model's property or field, or calls its command: with no parameter, with the value as its one
		/// argument, or with the value's items (an object[]) as its arguments.
		/// </summary>
		public void SetMemberValue(string memberName, object value)
		{
			if (dataInstance == null || string.IsNullOrEmpty(memberName))
			{
				return;
			}
			var member = FindMember(dataInstance.GetType(), memberName);
			var property = member as PropertyInfo;
			var field = member as FieldInfo;
			var method = member as MethodInfo;
			if (property != null && property.CanWrite)
			{
				property.SetValue(dataInstance, ConvertTo(value, property.PropertyType), null);
			}
			else if (field != null)
			{
				field.SetValue(dataInstance, ConvertTo(value, field.FieldType));
			}
			else if (method != null)
			{
				var parameters = method.GetParameters();
				object[] arguments;
				var items = value as object[];
				if (parameters.Length == 0)
				{
					arguments = null;
				}
				else if (parameters.Length > 1 && items != null && items.Length == parameters.Length)
				{
					arguments = new object[items.Length];
					for (int i = 0; i < items.Length; i++)
					{
						arguments[i] = ConvertTo(items[i], parameters[i].ParameterType);
					}
				}
				else
				{
					arguments = new object[parameters.Length];
					arguments[0] = ConvertTo(value, parameters[0].ParameterType);
					for (int i = 1; i < parameters.Length; i++)
					{
						arguments[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : ConvertTo(null, parameters[i].ParameterType);
					}
				}
				method.Invoke(dataInstance, arguments);
			}
			else
			{
				Debug.LogWarning("[Databinding] " + dataInstance.GetType().Name + " has no settable member " + memberName);
			}
		}

		/// <summary>The member of that name on the type or a base type: a property, a field, or a method (a command).</summary>
		static MemberInfo FindMember(Type type, string memberName)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var property = t.GetProperty(memberName, MemberFlags);
				if (property != null && property.GetIndexParameters().Length == 0)
				{
					return property;
				}
				var field = t.GetField(memberName, MemberFlags);
				if (field != null)
				{
					return field;
				}
				foreach (var method in t.GetMethods(MemberFlags))
				{
					if (method.Name == memberName && !method.IsGenericMethodDefinition)
					{
						return method;
					}
				}
			}
			return null;
		}

		static object ConvertTo(object value, Type type)
		{
			if (value == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type.IsInstanceOfType(value))
			{
				return value;
			}
			if (type.IsEnum)
			{
				var text = value as string;
				return text != null ? Enum.Parse(type, text) : Enum.ToObject(type, value);
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			{
				return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			return value;
		}
	}
}
