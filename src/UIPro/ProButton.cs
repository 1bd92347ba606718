/*
 * Makes a Selectable button driven by the required InteractableElement's pointer events, with
 * scale pops on press, fade-and-scale show/hide, click sounds and a floating message when a
 * non-interactable button is clicked. Pointer handlers and coroutines never move the animation
 * target directly: they write target scale and color into the "proper" fields and raise a flag,
 * and LateUpdate applies them. Awake must run first, since it picks the animation target and
 * records its default scale and color, which every reset returns to. Show and Hide run their
 * coroutine on the GameManager instance, so a newer call stops the older one.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Foundation.Databinding;
namespace UIPro {
[RequireComponent (typeof(InteractableElement))]
[AddComponentMenu ("UIPro/ProButton")]
public class ProButton : Selectable {
	[HideInInspector]
	public RectTransform customAnimationTarget;
	[HideInInspector]
	public bool showMoreAnimations=false;
	[HideInInspector]
	public bool useGenericAnimations=true;
	[HideInInspector]
	public bool useGenericShow=false;
	[HideInInspector]
	public bool useGenericHide=false;
	[HideInInspector]
	public bool useGenericClick=false;
	[HideInInspector]
	public bool useGenericDisabledClick=true;
	[HideInInspector]
	public bool useCanvasRendererGroup=false;
	public AudioEvent customClickSound;
	public string buttonKey;
	[HideInInspector]
	public bool overrideDisableText;
	[HideInInspector]
	public string disabledTextKey;
	[HideInInspector]
	public string disabledTextValue;
	[HideInInspector]
	public bool hasInactiveState=false;
	[HideInInspector]
	public string localizationFile;

	//cache
	private Graphic buttonGraphic;
	/// <summary>
	/// Lazily fetched by CRG; used instead of ButtonGraphic for color whenever
	/// useCanvasRendererGroup is set.
	/// </summary>
	private CanvasRendererGroup crg;
	private InteractableElementBinder ieBinder;
	/// <summary>
	/// Resolved in Start; while it is null PlayAudio plays nothing.
	/// </summary>
	private Camera mainCamera;
	private RectTransform animationTarget;
	/// <summary>
	/// While true, LateUpdate writes the proper scale and color every frame.
	/// </summary>
	private bool animationTargetDoLateUpdate=false;
	/// <summary>
	/// When set, LateUpdate does one last write and then clears both flags, so a reset is applied
	/// once and the target is then left alone.
	/// </summary>
	private bool animationTargetIsLastLateUpdate=false;
	private Coroutine AnimateDisabledClickCoroutine;
	private Coroutine AnimateShowAndHideCoroutine;
	
	/// <summary>
	/// Captured from the target in Awake; every animation starts from or returns to these values.
	/// </summary>
	private Vector3 animationTargetDefaultScale = Vector3.one;
	/// <summary>
	/// Only captured when useGenericShow or useGenericHide is set, the same condition under which
	/// color is ever written back.
	/// </summary>
	private Color animationTargetDefaultColor;

	/// <summary>
	/// Values LateUpdate copies onto the target; pointer handlers and coroutines only write here.
	/// </summary>
	private Vector3 animationTargetProperScale = Vector3.one;
	private Color animationTargetProperColor;
	private bool isPressed=false;

	/** Public Properties **/
	public bool interactable {
		// Reads and writes the InteractableElement, not the Selectable base state, so pointer
		// handlers receive this value as their interactable argument.
		get {
			return IElement.Interactable;
		}
		set {
			IElement.Interactable = value;
		}
	}

	public bool IsVisible { get { return gameObject.activeSelf; } }

	public Graphic ButtonGraphic {
		get {
			// An assigned targetGraphic wins; otherwise a ProImage on this object is looked up
			// once and cached.
			if (targetGraphic)
				return targetGraphic;
			return this.buttonGraphic ?? (this.buttonGraphic = GetComponent<ProImage>());
		}
	}

	public CanvasRendererGroup CRG {
		get {
			return this.crg ?? (this.crg = GetComponent<CanvasRendererGroup>());
		}
	}
	/** Public Properties End **/

	private InteractableElement iElement;
	private InteractableElement IElement {
		get {
			return this.iElement ?? (this.iElement = GetComponent<InteractableElement>());
		}
	}

	/** Public Methods **/
	public void Show (System.Action callback = null) {
		// Activation happens at once; the callback is only used on the animated path.
		gameObject.SetActive (true);
		if (useGenericAnimations && useGenericShow) {
			if (AnimateShowAndHideCoroutine != null)
				Core.GameManager.instance.StopCoroutine (AnimateShowAndHideCoroutine);
			AnimateShowAndHideCoroutine = Core.GameManager.instance.StartCoroutine (AnimateShowAndHide (true, callback));
		}
	}

	public void Hide (System.Action callback = null) {
		// Without the generic hide animation the object is deactivated and the callback runs
		// synchronously.
		if (!useGenericAnimations || !useGenericHide) {
			FinishHide (callback);
			return;
		}
		if (AnimateShowAndHideCoroutine != null)
			Core.GameManager.instance.StopCoroutine (AnimateShowAndHideCoroutine);
		// Deactivation is deferred to the coroutine's callback so the fade can finish while the
		// object is still visible.
		AnimateShowAndHideCoroutine = Core.GameManager.instance.StartCoroutine (AnimateShowAndHide (false, () => {
			FinishHide (callback);
		}));
	}

	/// <summary>
	/// Interpolates scale between 0.8 and the default, and alpha between 0 and the default alpha,
	/// over 0.2 s for show or 0.15 s for hide.
	/// </summary>
	public IEnumerator AnimateShowAndHide (bool doShow, System.Action callback = null) {
		Vector3 hiddenScale = new Vector3 (0.8f, 0.8f, 0.8f);
		Vector3 shownScale = animationTargetDefaultScale;
		float shownAlpha = animationTargetDefaultColor.a;

		float animTime = doShow ? 0.2f : 0.15f;
		Vector3 startScale = doShow ? hiddenScale : shownScale;
		Vector3 endScale = doShow ? shownScale : hiddenScale;
		float startAlpha = doShow ? 0 : shownAlpha;
		float endAlpha = doShow ? shownAlpha : 0;


		float startTime = Time.time;
		while (Time.time <= startTime + animTime) {
			// The clamp keeps the last frame from overshooting when Time.time passes the end
			// between frames.
			animationTargetProperScale = Vector3.Lerp (startScale, endScale, Mathf.Clamp01((Time.time - startTime) / animTime));
			float fraction = doShow ? Mathf.Clamp01((Time.time - startTime) / animTime) : 1 - Mathf.Clamp01((Time.time - startTime) / animTime);

			if (useCanvasRendererGroup) {
				// Alpha is the alpha range times fraction, with RGB kept from the current color;
				// e.g. hiding with default alpha 1, at 0.075 s of 0.15 s fraction is 0.5, giving
				// alpha 0.5.
				animationTargetProperColor = new Color (CRG.Color.r, CRG.Color.g, CRG.Color.b, Mathf.Abs (endAlpha - startAlpha) * fraction);
			} else {
				animationTargetProperColor = new Color (ButtonGraphic.color.r, ButtonGraphic.color.g, ButtonGraphic.color.b, Mathf.Abs (endAlpha - startAlpha) * fraction);
			}

			animationTargetDoLateUpdate = true;
			// If something else deactivated the object, the coroutine ends here and the callback
			// never runs.
			if (!gameObject.activeSelf)
				yield break;
			yield return null;
		}
		// Stops if the component was destroyed during the animation, since it runs on another
		// object.
		if (this == null) {
			yield break;
		}
		if (doShow) {
			// A finished show ends with a small 1.06 pop over 0.2 s, only if the component is
			// still active.
			if (IsActive ())
				yield return StartCoroutine (AnimateDisabledClick (0.2f, 1.06f));
			SetAnimationTargetToDefaultState ();
		} else {
			// On hide, the target is reset to its defaults before FinishHide deactivates the
			// object, so a later show without the generic animation starts from them.
			SetAnimationTargetToDefaultState ();
		}
		if (callback != null)
			callback ();
	}
	
	/// <summary>
	/// Builds a key from the bound data instance's type and the object name, e.g. type Game.ShopVM
	/// and object BuyBtn give "FT_Game.ShopVM_BuyBtn"; returns false and leaves buttonKey unchanged
	/// when no data instance is found.
	/// </summary>
	public bool GenerateButtonKey () {
		object ctx = this.GetDataInstanceFromContext ();
		if (ctx == null) {
			return false;
		}
		buttonKey = $"FT_{ctx.GetType().FullName}_{this.gameObject.name}";
		return true;
	}

	public void DebugButtonImageInfo ()
	{
		RectTransform proButRT = this.gameObject.GetComponent<RectTransform>();
		StringBuilder sb = new StringBuilder();
		sb.AppendLine($"DebufButtonImageInfo(): {this.gameObject.name}");
		sb.AppendLine($"proButRT.sizeDelta: {proButRT.sizeDelta}, proButRT.localScale: {proButRT.localScale}, proButRT.anchoredPosition: {proButRT.anchoredPosition}");
		if (animationTarget) {
			sb.AppendLine($"animationTarget: {animationTarget.name}, animationTarget.sizeDelta: {animationTarget.sizeDelta}, animationTarget.localScale: {animationTarget.localScale}, animationTarget.anchoredPosition: {animationTarget.anchoredPosition}");
		} else {
			sb.AppendLine("animationTarget is null");
		}
		if (ButtonGraphic) {
			sb.AppendLine($"ButtonGraphic.name: {ButtonGraphic.name}, ButtonGraphic.color: {ButtonGraphic.color}");
		} else {
			sb.AppendLine("ButtonGraphic is null");
		}
		if (CRG) {
			sb.AppendLine($"CRG.name: {CRG.name}, CRG.Color: {CRG.Color}");
		} else {
			sb.AppendLine("CRG is null");
		}
		sb.AppendLine($"animationTargetDefaultScale: {animationTargetDefaultScale}");
		sb.AppendLine($"animationTargetDefaultColor: {animationTargetDefaultColor}");
		sb.AppendLine($"animationTargetProperScale: {animationTargetProperScale}");
		sb.AppendLine($"animationTargetProperColor: {animationTargetProperColor}");
		Debug.Log(sb.ToString());
	}

	/** Public Methods End .**/

	/** Private Methods **/
	protected override void Awake () {
		base.Awake ();
		// Edit-mode instances skip subscription and caching, so none of the runtime state below
		// exists outside play mode.
		if (!Application.isPlaying)
			return;

		this.iElement = GetComponent<InteractableElement>();
		ieBinder = GetComponent<InteractableElementBinder> ();

		IElement.eventAlwaysCalledPointerClick += EventAlwaysCalledPointerClick;
		IElement.eventAlwaysCalledPointerDown += EventAlwaysCalledPointerDown;
		IElement.eventAlwaysCalledPointerUp += EventAlwaysCalledPointerUp;
		IElement.eventAlwaysCalledPointerExit += EventAlwaysCalledPointerExit;

		// Animations move customAnimationTarget when one is assigned, otherwise this button's own
		// RectTransform.
		if (customAnimationTarget) {
			this.animationTarget = customAnimationTarget;
		} else {
			this.animationTarget = GetComponent<RectTransform>();
		}
		animationTargetProperScale = animationTargetDefaultScale = this.animationTarget.transform.localScale;
		if (useCanvasRendererGroup) {
			if (useGenericShow || useGenericHide) {
				animationTargetProperColor = animationTargetDefaultColor = CRG.Color;
			}
		} else if (ButtonGraphic) {
			if (useGenericShow || useGenericHide) {
				animationTargetProperColor = animationTargetDefaultColor = ButtonGraphic.color;
			}
		}
	}

	protected override void Start () {
		base.Start ();
		if (!Application.isPlaying)
			return;
		// Prefers the CameraController's camera, then the GUIMenu's mainCamera, else null, which
		// silences click audio.
		mainCamera = DestroyableSingleton<CameraController>.instance ? DestroyableSingleton<CameraController>.instance.Cam : Singleton<GUIMenu>.instance ? Singleton<GUIMenu>.instance.mainCamera : null;
	}

	protected override void OnDisable () {
		base.OnDisable ();
	}

	protected override void OnEnable () {
		base.OnEnable ();
		// Clears a press left pending when the object was disabled mid-press.
		isPressed = false;
	}

	protected override void OnDestroy () {
		base.OnDestroy ();
		// Unsubscribes only if Awake cached the element, which happens only in play mode.
		if (iElement) {
			iElement.eventAlwaysCalledPointerClick -= EventAlwaysCalledPointerClick;
			IElement.eventAlwaysCalledPointerDown -= EventAlwaysCalledPointerDown;
			IElement.eventAlwaysCalledPointerUp -= EventAlwaysCalledPointerUp;
			IElement.eventAlwaysCalledPointerExit -= EventAlwaysCalledPointerExit;
		}
	}
	
	private void EventAlwaysCalledPointerDown (PointerEventData eventData, bool isMainPointer, bool interactable) {
		if (!interactable)
			return;
		if (!useGenericClick)
			return;

		isPressed=true;
		// Scales to 1.1 times the default and keeps LateUpdate writing every frame until up or
		// exit resets it.
		animationTargetProperScale = animationTargetDefaultScale * 1.1f;
		animationTargetDoLateUpdate = true;
		animationTargetIsLastLateUpdate = false;
	}

	private void EventAlwaysCalledPointerUp (PointerEventData eventData, bool isMainPointer, bool interactable) {
		if (!interactable)
			return;
		if (!useGenericClick)
			return;

		isPressed=false;
		SetAnimationTargetToDefaultState ();
	}

	private void EventAlwaysCalledPointerExit (PointerEventData eventData, bool isMainPointer, bool interactable) {
		if (!interactable)
			return;
		if (!useGenericClick)
			return;

		// Leaving the button only resets the scale while a press is active.
		if (isPressed) {
			SetAnimationTargetToDefaultState ();
		}
	}

	private void EventAlwaysCalledPointerClick (PointerEventData eventData, bool isMainPointer, bool interactable) {
		// Both gates run before audio, so a filtered click makes no sound and shows nothing.
		if (!InteractableElement.GUIMultitouchInteractivityCheck (eventData))
			return;

		if (ieBinder && !ieBinder.IsInputEventInEventsMask (InteractableElement.InputEvent.OnClick))
			return;

		PlayAudio (interactable);

		if (!interactable) {
			object ctx = this.GetDataInstanceFromContext ();
			if (ctx != null) {
				if (ctx is IInactiveButtonClickHandler) {
					var handler = (IInactiveButtonClickHandler)ctx;
					// overrideDisableText shows the text for disabledTextKey from
					// localizationFile, falling back to "localization error"; otherwise the data
					// instance, if it implements IInactiveButtonClickHandler, derives the key from
					// buttonKey, and an empty key shows nothing.
					if (overrideDisableText) {
						if (disabledTextKey.IsNotNullOrEmpty ()) {
							var disableTextLoc = Foundation.LocalizationService.Instance.GetFromFile (this.localizationFile, this.disabledTextKey, "localization error");
							FloatingText.instance.Show(disableTextLoc);
						}
					} else {
						string key = handler.GetInactiveClickKey (this.buttonKey, handler.InactiveClickKeyGenerators);
						if (key.IsNotNullOrEmpty ()) {
							var value = Foundation.LocalizationService.Instance.Get (key);
							FloatingText.instance.Show (value);
						}
					}
				}
			}
		}

		// Only non-interactable clicks pop; an earlier pop still running is stopped so they don't
		// fight over the scale.
		if (useGenericAnimations && !interactable) {
			if (AnimateDisabledClickCoroutine != null)
				StopCoroutine (AnimateDisabledClickCoroutine);
			AnimateDisabledClickCoroutine = StartCoroutine (AnimateDisabledClick ());
		}
	}

	private void PlayAudio (bool interactable) {
		if (!mainCamera) {
			return;
		}
		if (interactable) {
			if (customClickSound) {
				// Sounds play at the camera's position; a custom sound replaces only the normal
				// click, while disabled clicks always use the global container's sound.
				Singleton<ZenleRix.AudioPool>.instance.PlayEvent (customClickSound, mainCamera.transform.position, float.PositiveInfinity);
			} else if (PersistentSingleton<GlobalAudioContainer>.instance != null) {
				Singleton<ZenleRix.AudioPool>.instance.PlayEvent (PersistentSingleton<GlobalAudioContainer>.instance.buttonClick, mainCamera.transform.position, float.PositiveInfinity);
			}
		} else {
			if (PersistentSingleton<GlobalAudioContainer>.instance != null) {
				Singleton<ZenleRix.AudioPool>.instance.PlayEvent (PersistentSingleton<GlobalAudioContainer>.instance.buttonClickDisabled, mainCamera.transform.position, float.PositiveInfinity);
			}
		}
	}
	
	/// <summary>
	/// Scales up to popScaleModifier times the default in the first half and back in the second;
	/// e.g. with the defaults 0.2 s and 1.1, at 0.05 s the scale is 1.05 and at 0.15 s it is 1.05
	/// again.
	/// </summary>
	private IEnumerator AnimateDisabledClick (float animTime = 0.2f, float popScaleModifier = 1.1f) {
		float halfTime = animTime / 2;
		float startTime = Time.time;
		bool isFirstHalf = true;
		
		Vector3 startScale = animationTargetDefaultScale;
		Vector3 halfTimeScale = startScale * popScaleModifier;
		
		while (Time.time <= startTime + animTime) {
			if (Time.time > startTime + halfTime)
				isFirstHalf = false;
			if (isFirstHalf) {
				animationTargetProperScale = Vector3.Lerp (startScale, halfTimeScale, Mathf.Clamp01((Time.time - startTime) / halfTime));
			} else {
				animationTargetProperScale = Vector3.Lerp (halfTimeScale, startScale, Mathf.Clamp01((Time.time - (startTime + halfTime)) / halfTime));
			}
			animationTargetDoLateUpdate = true;
			if (!gameObject.activeSelf)
				yield break;
			yield return null;
		}
		
		// Ends by restoring the defaults and scheduling a single last LateUpdate write.
		SetAnimationTargetToDefaultState ();
	}

	private void FinishHide (System.Action callback) {
		gameObject.SetActive (false);
		if (callback != null)
			callback ();
	}

	private void SetAnimationTargetToDefaultState () {
		// Writes the target directly as well as the proper value, so the reset takes effect even
		// if LateUpdate does not run.
		animationTarget.localScale = animationTargetProperScale = animationTargetDefaultScale;
		if (useCanvasRendererGroup) {
			if (useGenericShow || useGenericHide) {
				CRG.Color = animationTargetProperColor = animationTargetDefaultColor;
			}
		} else if (ButtonGraphic) {
			if (useGenericShow || useGenericHide) {
				ButtonGraphic.color = animationTargetProperColor = animationTargetDefaultColor;
			}
		}
		
		animationTargetDoLateUpdate = true;
		animationTargetIsLastLateUpdate = true;
	}

	void LateUpdate () {
		// With generic animations off, none of the proper values are ever applied.
		if (!useGenericAnimations)
			return;
		if (!animationTargetDoLateUpdate)
			return;
		if (animationTargetIsLastLateUpdate) {
			animationTargetIsLastLateUpdate = false;
			animationTargetDoLateUpdate = false;
		}

		// Applied in LateUpdate, after all Update calls of the frame.
		animationTarget.localScale = animationTargetProperScale;
		if (useCanvasRendererGroup) {
			if (useGenericShow || useGenericHide) {
				CRG.Color = animationTargetProperColor;
			}
		} else {
			if (useGenericShow || useGenericHide) {
				ButtonGraphic.color = animationTargetProperColor;
			}
		}
	}

	private object GetDataInstanceFromContext () {
		var binder = GetComponent<InteractableElementBinder>();
		if (binder == null) {
			Debug.LogError("InteractableElementBinder not found");
			return null;
		}
		// Uses binder.Context when present, else the BindingContext on the BindingProxy; each
		// missing step logs an error and returns null.
		if (binder.Context == null && binder.BindingProxy == null) {
			Debug.LogError("binder.Context and binder.BindingProxy are null");
			return null;
		}
		var ctx = binder.Context != null ? binder.Context : binder.BindingProxy.GetComponent<BindingContext>();
		if (ctx.DataInstance == null) {
			Debug.LogError("context.DataInstance is null");
			return null;
		}
		return ctx.DataInstance;
	}
	/** Private Methods End **/
}
}
