/*
 * Drives one float property of a ProImage's material from a bound value, and can gate it with a
 * bound bool flag. In play mode Init gives the image its own copy of its material, so changes do
 * not reach other users of the original, and records the property's starting value as the default.
 * Each flag or value update stores its argument and calls UpdateState. The readiness check and the
 * flag source used by UpdateState are virtual, so subclasses can replace them.
 */
using System;
using UIPro;
using UnityEngine;

namespace Foundation.Databinding
{
	[AddComponentMenu("Foundation/Databinding/ProMaterialBinder")]
	[RequireComponent (typeof (ProImage))]
	public class ProMaterialBinder : BindingBase
	{
		public bool flagDependent 			= false;
		public string propertyName			= "_Progress";
		public string textureName			= "_MainTex";
		
		protected bool IsInit				= false;
		
		[HideInInspector]
		public BindingBase.BindingInfo FlagBinding = new BindingBase.BindingInfo()
		{
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] { typeof(bool) },
			BindingName		= "Flag"
		};

		[HideInInspector]
		public BindingBase.BindingInfo ValueBinding = new BindingBase.BindingInfo()
		{
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] { typeof(float) },
			BindingName		= "Value"
		};
		
		protected Material material;
		protected bool currentFlag 			= false;
		protected bool currentFlagInit		= false;
		protected float currentValue;
		protected float defaultValue;
		
		private Material mat1;
		private Material mat2;
		private int matIndex				= 1;
		private ProImage image;
		
		protected virtual void Awake()
		{
			Init();
		}
		
		public override void Init()
		{
			if(IsInit == true)
			{
				return;
			}
			IsInit = true;

			// Outside play mode no material is copied and no actions are wired, so bound values
			// are not applied in the editor.
			if(!Application.isPlaying)
			{
				return;
			}
			
			image = GetComponent<ProImage>();

			material = new Material(image.material);
			image.material = material;
			
			// The current value and the default both start at the material's value, so a
			// flag-dependent binder shows that value until the flag turns true.
			currentValue = defaultValue = material.GetFloat(propertyName);
			
			FlagBinding.Action = (arg) => { UpdateFlag(arg); };
			ValueBinding.Action = (arg) => { UpdateValue(arg); };
		}
		
		private void UpdateFlag(object arg)
		{
			currentFlag = (bool)arg;
			currentFlagInit = true;
			UpdateState();
		}
		
		private void UpdateValue(object arg)
		{
			currentValue = (float)arg;
			UpdateState();
		}
		
		protected virtual bool UpdateStateReady()
		{
			// A flag-dependent binder waits for its first flag; values that arrive earlier are
			// stored and applied once the flag arrives.
			if (flagDependent && !currentFlagInit)
			{
				return false;
			}
			return true;
		}
		
		protected virtual bool UpdateStateFlag()
		{
			return currentFlag;
		}
		
		protected virtual void UpdateState()
		{
			if(!UpdateStateReady())
			{
				return;
			}
			
			bool flag = UpdateStateFlag();
			
			float targetValue;
			if (flagDependent)
			{
				// Example: with the flag false the property returns to the default read in Init,
				// whatever value is bound.
				targetValue = (flag? currentValue : defaultValue);
			}
			else
			{
				targetValue = currentValue;
			}

			material.SetFloat(propertyName, targetValue);
		}
	}
}
