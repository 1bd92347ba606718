/*
 * Compares a bound int with objectIntValue and, depending on updateMode, sets a sibling Image's
 * color or sprite to one of two bound candidates, one for equal and one for not equal. The int and
 * both candidates can arrive in any order, because each candidate update reapplies the last int
 * received. In None mode values are stored but nothing on screen changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding
{
	[AddComponentMenu("Foundation/Databinding/SelectByIntBinder")]
	public class SelectByIntBinder : BindingBase
	{
		public enum UpdateMode
		{
			None,
			ImageColor,							// updates color of image onEqual/onNotEqual
			ImageSprite							// updates sprite of image onEqual/onNotEqual
		}
		
		protected bool IsInit					= false;
		public UpdateMode updateMode;			//action taken onEqual/onNotEqual value of objectIntValue.
		public int objectIntValue;				//value of objectIntValue to check
		
		private object onEqualValue;
		private object onNotEqualValue;
		private object lastIntValue;
		
		private Image image;
		
		[HideInInspector]
		public BindingBase.BindingInfo ValueBinding = new BindingBase.BindingInfo()
		{
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(int) },
			BindingName		= "Int value to listen"
		};
		
		[HideInInspector]
		public BindingBase.BindingInfo OnEqualBinding = new BindingBase.BindingInfo()
		{
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(object) },
			BindingName		= "On Equal"
		};
		
		[HideInInspector]
		public BindingBase.BindingInfo OnNotEqualBinding = new BindingBase.BindingInfo()
		{
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(object) },
			BindingName		= "On Not Equal"
		};
		

		private void Awake()
		{
			Init();
		}
		
		public override void Init()
		{
			if (IsInit == true)
			{
				return;
			}
			IsInit = true;

			// The Image is looked up only here, and only for the two image modes.
			switch (updateMode)
			{
			case UpdateMode.None:
				break;
			case UpdateMode.ImageColor:
			case UpdateMode.ImageSprite:
				image = GetComponent<Image>();
				break;
			default:
				break;
			}
			
			ValueBinding.Action = (arg) => { UpdateState(arg);  };
			OnEqualBinding.Action = (arg) => { UpdateOnEqualValue(arg); };
			OnNotEqualBinding.Action = (arg) => { UpdateOnNotEqualValue(arg); };

		}
		
		private void UpdateOnEqualValue(object arg)
		{
			onEqualValue = arg;
			// Nothing is applied until an int has arrived at least once.
			if (lastIntValue != null) UpdateState(lastIntValue);
		}
		
		private void UpdateOnNotEqualValue(object arg)
		{
			onNotEqualValue = arg;
			if (lastIntValue != null) UpdateState(lastIntValue);
		}
		
		private void UpdateState(object arg)
		{
			// Int updates are not applied until both candidates have arrived. An int that arrived
			// earlier is reapplied when they do.
			lastIntValue = arg;
			if (onEqualValue == null || onNotEqualValue == null)
			{
				return;
			}
			// Example: with objectIntValue 2, a bound 2 selects onEqualValue and a bound 3 selects
			// onNotEqualValue.
			bool isEqual = ((int)arg==objectIntValue ? true : false);
			switch (updateMode)
			{
			case UpdateMode.None:
				break;
			case UpdateMode.ImageColor:
				// Candidates are cast to Color here and to Sprite below, so their type must match
				// the mode or the cast throws.
				image.color = (isEqual ? (Color)onEqualValue : (Color)onNotEqualValue);
				break;
			case UpdateMode.ImageSprite:
				image.sprite = (isEqual ? (Sprite)onEqualValue : (Sprite)onNotEqualValue);
				break;
			default:
				break;
			}
		}
	}
}
