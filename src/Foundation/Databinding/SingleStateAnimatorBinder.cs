/*
 * Plays the animator state named by a bound string, and lets animation events call GenericCallback
 * to reach a bound command. After each enable, the first OnModelChanged is not passed on to the
 * base class.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding
{
	[AddComponentMenu("Foundation/Databinding/SingleStateAnimatorBinder")]
	public class SingleStateAnimatorBinder : BindingBase
	{
		[HideInInspector]
		public BindingBase.BindingInfo SingleStateAnimatorBindingInfo = new BindingBase.BindingInfo()
		{
			BindingName		= "AnimatorSingleState",
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] { typeof(string) }
		};
		
		[HideInInspector]
		public BindingBase.BindingInfo AnimatorCallbackBinding = new BindingBase.BindingInfo()
		{
			BindingName		= "AnimatorCallback",
			Filters			= BindingBase.BindingFilter.Commands,
		};
		
		protected Animator Anim;
		
		private bool isInit							= false;
		
		private void Awake()
		{
			Init();
		}
		
		public override void Init()
		{
			if (isInit == true)
			{
				return;
			}
			Anim = GetComponent<Animator>();
			SingleStateAnimatorBindingInfo.Action = (arg) => { UpdatePosition(arg); };
			isInit = true;
		}
			
		private void UpdatePosition(object arg)
		{
			string value = (string) arg;
			if (!string.IsNullOrEmpty(value))		// skip empty state names
			{
				Anim.Play(value);
			}
		}
		
		public void GenericCallback()
		{
			// The member name is compared with the literal text "null", not with a null reference;
			// any other name is passed to SetValue with a null value.
			if (AnimatorCallbackBinding.MemberName != "null")
			{
				SetValue(AnimatorCallbackBinding.MemberName, null);
			}
		}

		protected bool skipModelChange 				= false;

		protected override void OnEnable()
        {
            // The flag is set before base.OnEnable, so it is already in place if a model change is
            // raised while enabling.
            skipModelChange = true;
            base.OnEnable();
        }

        protected override void OnModelChanged()
        {
            if (skipModelChange)
            {
                skipModelChange = false;
                return;
            }
            base.OnModelChanged();
        }
	}
}
