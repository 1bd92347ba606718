/*
 * Replaces a ProImage's material with a bound Material in play mode, and exposes the last material
 * applied through the Material property; in the editor Init returns before wiring the binding.
 */
using System;
using UIPro;
using UnityEngine;

namespace Foundation.Databinding
{
	[AddComponentMenu("Foundation/Databinding/ProMaterialOverrideBinder")]
	[RequireComponent (typeof (ProImage))]
	public class ProMaterialOverrideBinder : BindingBase
	{
		protected bool IsInit				= false;
		protected ProImage image;
		
		[HideInInspector]
		public BindingBase.BindingInfo MaterialBinding = new BindingBase.BindingInfo()
		{
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] { typeof(Material) },
			BindingName		= "Material"
		};
		
		private Material material;
		public Material Material { get { return material; } }
		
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

			if(!Application.isPlaying)
			{
				return;
			}
			
			image = GetComponent<ProImage>();
			MaterialBinding.Action = UpdateState;
		}
		
		protected virtual void UpdateState(object arg)
		{
			// The argument must be a Material or null; a null argument is passed straight to the
			// image.
			material = (Material)arg;
			image.material = material;
		}
	}
}
