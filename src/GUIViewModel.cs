using System;
using System.Collections.Generic;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
/// Base of the GUI panels: a view model over the databinding library. It keeps the panel's state
/// and raises property changes; the bound views follow. Life cycle: Init once (with the owning view
/// model), Prepare with a data model, UpdateView, Show / Hide; Dispose when the panel goes away.
/// </summary>
public class GUIViewModel : ObservableBehaviour, IGUIViewModel, IInactiveButtonClickHandler
{
	/// <summary>
	/// Options a window is opened with (which mode, which tab...). Subclasses of the windows add
	/// their own fields; the menu controllers hand them over before Show.
	/// </summary>
	public class WindowModeParameters
	{
	}

	/// <summary>
	/// Key of the message shown for a disabled button that has no reason of its own.
	/// </summary>
	protected const string genericInactiveClickKey = "FT_GENERIC_INACTIVE_CLICK";

	/// <summary>
	/// The GUIManager view this panel stands for while it is shown; None leaves the view alone.
	/// </summary>
	public GUIViewType viewType = GUIViewType.None;

	[NonSerialized]
	[HideInInspector]
	public WindowModeParameters windowModeParameters;

	public event Action onHide;

	protected bool isInited;

	/// <summary>
	/// Generators of inactive-click message keys, keyed by button key. Rebuilt by
	/// SetupKeyGenerators.
	/// </summary>
	protected Dictionary<string, Func<string>> keyGenerators;

	private bool isVisible;
	private Animator animator;
	private RectTransform rectTransform;

	public GUIViewType ViewType
	{
		get { return viewType; }
	}

	public bool IsVisible
	{
		get { return isVisible; }
		protected set
		{
			isVisible = value;
			NotifyProperty("IsVisible", IsVisible);
		}
	}

	public Animator Animator
	{
		get
		{
			if (animator == null)
			{
				animator = GetComponent<Animator>();
			}
			return animator;
		}
	}

	public RectTransform RectTransform
	{
		get
		{
			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}
			return rectTransform;
		}
	}

	public Dictionary<string, Func<string>> InactiveClickKeyGenerators
	{
		get { return keyGenerators; }
	}

	/// <summary>
	/// The same dictionary as keyGenerators, under the name some panels use.
	/// </summary>
	protected Dictionary<string, Func<string>> labelKeyGenerators
	{
		get { return keyGenerators; }
	}

	protected override void Awake()
	{
		base.Awake();
		SetupKeyGenerators();
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	public virtual void Init(GUIViewModel parent)
	{
		isInited = true;
	}

	/// <summary>
	/// Init without an owning view model.
	/// </summary>
	public void Init()
	{
		Init(null);
	}

	public virtual void Prepare(GUIDataModel dataModel)
	{
	}

	/// <summary>
	/// Prepare without a data model.
	/// </summary>
	public void Prepare()
	{
		Prepare(null);
	}

	public virtual void UpdateView()
	{
	}

	public virtual void Show()
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		IsVisible = true;

		if (viewType != GUIViewType.None && PersistentSingleton<GUIManager>.instance != null)
		{
			PersistentSingleton<GUIManager>.instance.CurrentView = viewType;
		}

		OnShown();
	}

	public virtual void Hide()
	{
		IsVisible = false;
		CallOnHideEvent();
		ResetViewType();

		if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}

		OnHidden();
	}

	/// <summary>
	/// Releases what Init and Prepare took; the owner calls it when the panel is done with.
	/// </summary>
	public virtual void Dispose()
	{
	}

	protected virtual void OnShown()
	{
	}

	protected virtual void OnHidden()
	{
	}

	protected void CallOnHideEvent()
	{
		if (onHide != null)
		{
			onHide();
		}
	}

	/// <summary>
	/// Called on Hide: gives the GUIManager view back when this panel had set it.
	/// </summary>
	protected virtual void ResetViewType()
	{
		if (viewType != GUIViewType.None && PersistentSingleton<GUIManager>.instance != null
			&& PersistentSingleton<GUIManager>.instance.CurrentView == viewType)
		{
			PersistentSingleton<GUIManager>.instance.SetIdleView();
		}
	}

	/// <summary>
	/// Overrides call this first to get a fresh dictionary, then add their generators.
	/// </summary>
	public virtual void SetupKeyGenerators()
	{
		keyGenerators = new Dictionary<string, Func<string>>();
	}

	public string GetInactiveClickKey(string buttonKey, Dictionary<string, Func<string>> generatorsDictionary)
	{
		return ResolveInactiveButtonClick(buttonKey, generatorsDictionary);
	}

	/// <summary>
	/// Runs the generator registered for the button key and returns the key of the message it
	/// picks; a button without a generator gets the generic message.
	/// </summary>
	public static string ResolveInactiveButtonClick(string buttonKey, Dictionary<string, Func<string>> generatorsDictionary)
	{
		Func<string> generator;
		if (generatorsDictionary != null && buttonKey != null && generatorsDictionary.TryGetValue(buttonKey, out generator) && generator != null)
		{
			return generator();
		}
		return genericInactiveClickKey;
	}
}
