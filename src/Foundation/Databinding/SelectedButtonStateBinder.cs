/*
 * Swaps a sibling Image's sprite between a bound "selected" sprite and the sprite it had at Init.
 * The choice comes from either a bound bool or a bound int compared with objectIntValue. Whichever
 * source delivers a value first is used for the life of the component, and later values from the
 * other source are ignored. The selected sprite is only stored when it arrives and shows on the
 * next bool or int update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding
{
	[AddComponentMenu("Foundation/Databinding/SelectedButtonStateBinder")]
	[RequireComponent(typeof(UnityEngine.UI.Image),typeof(UnityEngine.UI.Button))] // required for button image sprite change.
	public class SelectedButtonStateBinder : BindingBase
	{
		protected bool IsInit 					= false;
		public int objectIntValue;
		private Sprite onSelected;
		private Image image;
		private Button button;
		
		private Sprite imageSpriteCache;
		
		private bool isIntValueInit				= false;
		private bool isBoolValueInit			= false;
		
		[HideInInspector]
		public BindingBase.BindingInfo IntValueBinding = new BindingBase.BindingInfo()
		{
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(int) },
			BindingName		= "IntValueToListen"
		};
		
		[HideInInspector]
		public BindingBase.BindingInfo BoolValueBinding = new BindingBase.BindingInfo()
		{
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(bool) },
			BindingName		= "BoolValueToListen"
		};

		[HideInInspector]
		public BindingBase.BindingInfo OnSelectedBinding = new BindingBase.BindingInfo()
		{
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(Sprite) },
			BindingName		= "OnSelected"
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

			image = GetComponent<Image>();
			button = GetComponent<Button>();
			// This sprite, taken at Init, is what the not-selected state restores.
			imageSpriteCache = image.sprite;
			
			IntValueBinding.Action = (arg) => { UpdateIntValue(arg);  };
			BoolValueBinding.Action = (arg) => { UpdateBoolValue(arg);  };
			OnSelectedBinding.Action = (arg) => { UpdateOnSelectedValue(arg);  };

		}
		
		private void UpdateOnSelectedValue(object arg)
		{
			onSelected = (Sprite)arg;
		}
		
		private void UpdateIntValue(object arg)
		{
			if (isBoolValueInit)
			{
				// choose bool over int
				return;
			}

			isIntValueInit = true;
			UpdateState(arg);
		}
		
		private void UpdateBoolValue(object arg)
		{
			// Once an int has been received, bool updates are dropped, matching the check in
			// UpdateIntValue.
			if (isIntValueInit)
			{
				return;
			}

			isBoolValueInit = true;
			UpdateState(arg);
		}
		
		private void UpdateState(object arg)
		{
			// The argument is cast to the type of the source that was accepted, so it must be a
			// bool or an int to match.
			if (isBoolValueInit)
			{
				if ((bool)arg)
				{
					SetButtonAsSelected();
				}
				else
				{
					SetButtonAsNotSelected();
				}
			}
			else if (isIntValueInit)
			{
				// Example: with objectIntValue 3, a bound 3 shows the selected sprite and any
				// other int restores the cached one.
				if ((int)arg==objectIntValue)
				{
					SetButtonAsSelected();
				}
				else
				{
					SetButtonAsNotSelected();
				}
			}
		}
		
		private void SetButtonAsSelected()
		{
			image.sprite = onSelected;
		}
		
		private void SetButtonAsNotSelected()
		{
			image.sprite = imageSpriteCache;
		}
	}
}
