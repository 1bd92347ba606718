using UnityEngine;

/// <summary>
/// A screen driven by a MenuController: the controller registers it under Type, keeps the
/// navigation history and calls Show / Hide. Showing a menu refreshes its view.
/// </summary>
public class MenuViewModel : GUIViewModel
{
	private MenuController parentController;
	private MenuController controller;

	/// <summary>
	/// Key under which the controller registers this menu.
	/// </summary>
	public virtual int Type
	{
		get { return 0; }
	}

	/// <summary>
	/// The controller this menu belongs to (the menu is one of its children).
	/// </summary>
	public MenuController ParentController
	{
		get
		{
			if (parentController == null && transform.parent != null)
			{
				parentController = transform.parent.GetComponentInParent<MenuController>();
			}
			return parentController;
		}
	}

	/// <summary>
	/// The controller that navigates inside this menu: the menu's own sub-controller when it has
	/// one, otherwise the controller it belongs to.
	/// </summary>
	public MenuController Controller
	{
		get
		{
			if (controller == null)
			{
				foreach (var candidate in GetComponentsInChildren<MenuController>(true))
				{
					if (candidate != ParentController)
					{
						controller = candidate;
						break;
					}
				}
				if (controller == null)
				{
					controller = ParentController;
				}
			}
			return controller;
		}
	}

	public override void Show()
	{
		base.Show();
		UpdateView();
	}

	/// <summary>
	/// Back button: steps back in the controller's history.
	/// </summary>
	public virtual void GoBack()
	{
		ParentController.GoBack();
	}

	/// <summary>
	/// Close button: hides every menu of the controller.
	/// </summary>
	public virtual void HideAll()
	{
		ParentController.HideAll(true);
	}

	/// <summary>
	/// Hides every menu of the sub-controller and of the controller this menu belongs to.
	/// </summary>
	protected void HideAllBoth()
	{
		if (Controller != null && Controller != ParentController)
		{
			Controller.HideAll(true);
		}
		ParentController.HideAll(true);
	}

	protected void GoBackWithClean()
	{
		ParentController.GoBackWithClean();
	}

	protected void GoBackWithParams(WindowModeParameters parameters)
	{
		ParentController.GoBackWithParams(parameters);
	}
}
