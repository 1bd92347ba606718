/*
 * Sets a ProImage's sprite and color from bound values, and remembers the sprite the image had at
 * Init so it can be restored. A bound Texture2D is wrapped in a new sprite covering the whole
 * texture and a bound Sprite is used directly. Any other value, null included, restores the
 * remembered sprite.
 */
using System;
using UIPro;
using UnityEngine;

namespace Foundation.Databinding
{
	[AddComponentMenu("Foundation/Databinding/ProImageBinder")]
	[RequireComponent (typeof (ProImage))]
	public class ProImageBinder : BindingBase
	{
		protected bool IsInit				= false;
		
		[HideInInspector]
		public BindingBase.BindingInfo ColorBinding = new BindingBase.BindingInfo()
		{
			BindingName		= "Color",
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(Color)}
		};
		
		[HideInInspector]
		public BindingBase.BindingInfo SpriteBinding = new BindingBase.BindingInfo()
		{
			BindingName		= "Sprite",
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(Texture2D), typeof(Sprite)}
		};
		
		protected Sprite original;
		protected ProImage Target;

		protected void Awake()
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
			Target = GetComponent<ProImage>();
			original = Target.sprite;
			
			SpriteBinding.Action = UpdateLabel;
			ColorBinding.Action = UpdateColor;
		}
		
		private void UpdateLabel(object arg)
		{
			if (Target)
			{
				if (arg is Texture2D)
				{
					Texture2D tex2D = (Texture2D) arg;
					// The sprite spans the full texture with its pivot at the bottom-left corner
					// (Vector2.zero); a new sprite is created on every such update.
					Target.sprite = Sprite.Create(tex2D, new Rect(0f, 0f, tex2D.width, tex2D.height), Vector2.zero);
				}
				else if (arg is Sprite)
				{
					Sprite sprite = (Sprite)arg;
					Target.sprite = sprite;
				}
				else
				{
					Target.sprite = original;
				}
			}
			else
			{
				Target.sprite = original;
			}
		}
		
		void UpdateColor(object arg)
		{
			if (Target)
			{
				// The argument must be a Color; any other type throws an invalid cast.
				Target.color = (Color)arg;
			}
		}
	}
}
