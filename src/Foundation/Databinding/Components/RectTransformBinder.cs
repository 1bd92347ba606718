/*
 * Drives a RectTransform's anchored position, rotation, scale and size from four bound values, and
 * can gate them with a bound bool flag. Init can first resize to another RectTransform, then
 * captures the transform's starting values as defaults. Each bound value is stored, and
 * UpdateState combines it with those defaults and writes it to the transform. With
 * OverrideDoNotListen set, bound values are still stored, but only a flag change reapplies, and
 * the inspector override values are used instead. LateUpdate separately watches the sibling
 * Image's sprite and resizes when it changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Foundation.Databinding.Components
{
	[AddComponentMenu("Foundation/Databinding/RectTransformBinder")]
	public class RectTransformBinder : BindingBase
	{
		public bool resizeToTarget;						//resize to a rectTransform component
		public RectTransform resizeTarget;
		public bool useImageNativeSizeToResize;
		/// <summary>
		/// Multiplier applied to the image's size delta after each sprite change in LateUpdate; 1
		/// keeps the size, 2 doubles both width and height.
		/// </summary>
		public float scaleFactor = 1;

		/// <summary>
		/// When set, a false flag makes UpdateState restore the captured defaults, and that
		/// includes the time before any flag has arrived.
		/// </summary>
		public bool flagDependent = false;
		/// <summary>
		/// When set, bound or override values are added to the captured defaults, so a bound
		/// position of (10,0,0) on a default of (5,5,0) gives (15,5,0); scale is added the same
		/// way, so a default scale of (1,1,1) needs a bound (0,0,0) to stay unchanged.
		/// </summary>
		public bool countAsDiffs = false;
		/// <summary>
		/// Makes UpdateState write all four override values whatever has been bound, and stops
		/// position, rotation, scale and size updates from triggering a reapply; flag updates still
		/// reapply.
		/// </summary>
		public bool OverrideDoNotListen = false;
		public UnityEngine.Vector3 overridePosition;
		public UnityEngine.Vector3 overrideRotation;
		public UnityEngine.Vector3 overrideScale;
		public UnityEngine.Vector2 overrideSize;
		
		protected RectTransform rt;
		private Image image;
		
		private UnityEngine.Vector3 defaultPosition;
		private UnityEngine.Vector3 defaultRotation;
		private UnityEngine.Vector3 defaultScale;
		private UnityEngine.Vector2 defaultSize;

		private UnityEngine.Vector3 currentPosition;
		private UnityEngine.Vector3 currentRotation;
		private UnityEngine.Vector3 currentScale;
		private UnityEngine.Vector2 currentSize;
		
		/// <summary>
		/// Each is set once the matching value has arrived; outside override mode UpdateState
		/// writes only the components whose flag is set and leaves the rest as they are.
		/// </summary>
		private bool positionInit						= false;
		private bool rotationInit						= false;
		private bool scaleInit							= false;
		private bool sizeInit							= false;
		private bool currentFlagValue					= false;
		
		private bool isInit 							= false;
		/// <summary>
		/// Last sprite handled by LateUpdate; it starts null, so an image that already has a sprite
		/// is resized on the first LateUpdate.
		/// </summary>
		private Sprite cachedImage;
		
		[HideInInspector]
		public BindingBase.BindingInfo FlagBinding = new BindingBase.BindingInfo()
		{
			BindingName		= "Flag",
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(bool)}
		};
		
		[HideInInspector]
		public BindingBase.BindingInfo PositionBinding = new BindingBase.BindingInfo()
		{
			BindingName		= "Position",
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(Vector3) }
		};
		
		[HideInInspector]
		public BindingBase.BindingInfo RotationBinding = new BindingBase.BindingInfo()
		{
			BindingName		= "Rotation",
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(Vector3) }
		};
		
		[HideInInspector]
		public BindingBase.BindingInfo ScaleBinding = new BindingBase.BindingInfo()
		{
			BindingName		= "Scale",
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(Vector3) }
		};
		
		[HideInInspector]
		public BindingBase.BindingInfo SizeBinding = new BindingBase.BindingInfo()
		{
			BindingName		= "Size",
			Filters			= BindingBase.BindingFilter.Properties,
			FilterTypes		= new System.Type[] {typeof(Vector2) }
		};

		private void Awake()
		{
			Init();
		}
		
		public override void Init()
		{
			// Init is public and is also called from Awake, so this guard keeps the defaults from
			// being captured a second time.
			if (isInit == true)
			{
				return;
			}

			rt = gameObject.GetComponent<RectTransform>();
			image = GetComponent<Image>();
			// Resizing runs before the defaults are read, so defaultSize is the resized size
			// rather than the authored one.
			ResizeToTarget();

			defaultPosition	= rt.anchoredPosition;
			defaultRotation = rt.localRotation.eulerAngles;
			defaultScale = rt.localScale;
			defaultSize = rt.sizeDelta;
			
			FlagBinding.Action = (arg) => { UpdateFlag(arg); };
			PositionBinding.Action = (arg) => { UpdatePosition(arg); };
			RotationBinding.Action = (arg) => { UpdateRotation(arg); };
			ScaleBinding.Action = (arg) => { UpdateScale(arg); };
			SizeBinding.Action = (arg) => { UpdateSize(arg); };

			isInit = true;
		}
		
		private void LateUpdate ()
		{
			// Comparing with the cached sprite makes the resize run once per sprite change rather
			// than every frame.
			if(image != null && image.sprite != cachedImage) 
			{
				if (resizeToTarget && resizeTarget != null)
				{
					ResizeToTarget();
				}
				else if (useImageNativeSizeToResize)
				{
					image.SetNativeSize();
				}
				// Scales whatever size the branch above left, so with scaleFactor 0.5 a native
				// size of 200x100 becomes 100x50.
				image.rectTransform.sizeDelta = new Vector2(image.rectTransform.sizeDelta.x * scaleFactor, 
					image.rectTransform.sizeDelta.y * scaleFactor);

				cachedImage = image.sprite;
			}
		}
		
		private void UpdateFlag(object arg)
		{
			// The argument must be a bool; any other type throws an invalid cast.
			currentFlagValue = (bool)arg;
			UpdateState();
		}
		
		private void UpdatePosition(object arg)
		{
			currentPosition = (Vector3)arg;
			positionInit = true;
			if (OverrideDoNotListen == false)
				UpdateState();
		}
		
		private void UpdateRotation(object arg)
		{
			currentRotation = (Vector3)arg;
			rotationInit = true;
			if (OverrideDoNotListen == false)
				UpdateState();
		}
		
		private void UpdateScale(object arg)
		{
			currentScale = (Vector3)arg;
			scaleInit = true;
			if (OverrideDoNotListen == false)
				UpdateState();
		}
		
		private void UpdateSize(object arg)
		{
			currentSize = (Vector2)arg;
			sizeInit = true;
			if (OverrideDoNotListen == false)
				UpdateState();
		}
		
		/// <summary>
		/// Fits rt into the target's rect through the extension helper, and passes the image as
		/// well only when native-size resizing is requested.
		/// </summary>
		private void ResizeToTarget()		
		{
			if (resizeToTarget && resizeTarget != null)
			{
				if (useImageNativeSizeToResize && image != null)
				{
					RectTransformExtensions.ResizeToContainer(rt, resizeTarget.rect, image);
				}
				else
				{
					RectTransformExtensions.ResizeToContainer(rt, resizeTarget.rect);
				}
			}
		}

		private void  UpdateState()
		{
			Vector3 position;
			Vector3 rotation;
			Vector3 scale;
			Vector2 size;
			
			// A false flag takes precedence over every other setting, including the override
			// values, so all four defaults are written back.
			if (flagDependent && !currentFlagValue)
			{
				position = defaultPosition;
				rotation = defaultRotation;
				scale = defaultScale;
				size = defaultSize;
			}
			else
			{
				position = (OverrideDoNotListen ? overridePosition : currentPosition) 
					+ (countAsDiffs ? defaultPosition : Vector3.zero);

				rotation = 	(OverrideDoNotListen ? overrideRotation : currentRotation) 
					+ (countAsDiffs ? defaultRotation : Vector3.zero);

				scale = (OverrideDoNotListen ? overrideScale : currentScale) 
					+ (countAsDiffs ? defaultScale : Vector3.zero);

				size = (OverrideDoNotListen ? overrideSize : currentSize) 
					+ (countAsDiffs ? defaultSize : Vector2.zero);
			}
			
			// Override mode writes all four components without checking the init flags, so an
			// override field left at zero writes a zero scale or size.
			if (OverrideDoNotListen == true)
			{
				rt.anchoredPosition = position;
				rt.localRotation = Quaternion.Euler(rotation);
				rt.localScale = scale;
				rt.sizeDelta = size;
			}
			else
			{
				if (positionInit)
				{
					rt.anchoredPosition = position;
				}
				if (rotationInit)
				{
					rt.localRotation = Quaternion.Euler(rotation);
				}
				if (scaleInit)
				{
					rt.localScale = scale;
				}
				if (sizeInit)
				{
					rt.sizeDelta = size;
				}
			}
		}
	}
}
