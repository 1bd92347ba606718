/*
 * Extends the menu controller with a navigation stack whose entries pair each menu with a
 * GUIBuildDataModel, which is handed to the menu's Prepare before every Show. It declares its own
 * menu dictionary, events, stack and lookup members under the same names as the base class, so
 * non-virtual calls through a MenuController reference reach the base's separate dictionary and
 * history. StartMenu, the start flags, CurrentType and isHiding are shared with the base. Going
 * back can also step back the parent menu controller when the top entry's data model came from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[DefaultValueOnAppResetClass]
public class ProMenuController : MenuController
{
    MenuController parentMenuController;

    protected const string showAnimationName = "Show";
    protected const string hideAnimationName = "Hide";
    [DefaultValueOnAppReset(null)]
    public static event Action<int, int> onAnyMenuControllerMenuChanged;

    public event Action<int, int, GUIDataModel> onMenuChanged;

    public readonly Dictionary<int, MenuViewModel> MenuViewModels = new Dictionary<int, MenuViewModel>();
    
    private List<MenuViewModelWithDataModel> navigationHistory = new List<MenuViewModelWithDataModel>();
    
    private List<MenuViewModelWithDataModel> NavigationHistory2
    {
        get
        {
            return navigationHistory;
        }
        set
        {
            navigationHistory = value;
        }
    }
    
    public bool IsAtFirstWindow { get { return NavigationHistory2.Count == 2; } }

    public MenuViewModel LastMenu { get { return NavigationHistory2.Count > 0 ? NavigationHistory2.Last().MenuViewModel : null; } }

    public bool IsInMainMenu { get { return NavigationHistory2.Count <= 1; } }

    public MenuController ParentMenuController
    {
        get
        {
            // Looked up on the parent transform on first use and cached; if no component is found
            // the field stays null and the lookup repeats on later calls.
            if (parentMenuController == null)
            {
                parentMenuController = transform.parent.GetComponent<MenuController>();
            }

            return parentMenuController;
        }
    }

    /// <summary>
    /// Unlike the base, this pops even the last entry, leaving the stack empty with nothing
    /// reshown: [A] becomes [].
    /// </summary>
    public override void GoBack(Action noBackAvailable = null)
    {
        if (NavigationHistory2.Count >= 1)
        {
            int index = NavigationHistory2.Count - 1;

            // Converting through object yields null when the data model is a different type or
            // null.
            GUIBuildClanMenuDataModel clanMenu = (object)NavigationHistory2[index].DataModel as GUIBuildClanMenuDataModel;
            // A clan menu opened from the parent controller also makes the parent step back.
            if (clanMenu != null && clanMenu.SourceMenu == ParentMenuController)
            {
                ParentMenuController.GoBack();
            }

            var current = NavigationHistory2[index];
            NavigationHistory2.RemoveAt(index);

            Animate(current, false);
            if (index > 0)
            {
                Animate(NavigationHistory2[index - 1], true);
            }
        }
        else if (noBackAvailable != null)
        {
            noBackAvailable();
        }
        else if (StartMenu)
        {
            // Resolves to the private MenuViewModel overload with no data model and animate set.
            GoToMenu(StartMenu, null, true);
        }
    }

    public void GoBackWithDataModle(GUIBuildDataModel dataModel)
    {
        // With fewer than two entries the data model is dropped and a plain GoBack runs.
        if (NavigationHistory2.Count > 1)
        {
            var previewMenu = NavigationHistory2[NavigationHistory2.Count - 2];
            // The list entry is replaced so the previous menu is shown with the given data model.
            NavigationHistory2[NavigationHistory2.Count - 2] = new MenuViewModelWithDataModel(previewMenu.MenuViewModel, dataModel);
        }

        GoBack();
    }

    public override void HideAll(bool animate = true)
    {
        if (animate)
        {
            foreach (var view in MenuViewModels)
            {
                // To prevent hidden windows showing animations
                if (view.Value.IsVisible)
                {
                    Hide(view.Value, animate);
                }
            }
        }
        else
        {
            foreach (var view in MenuViewModels)
            {
                // To prevent hidden windows showing animations
                if (view.Value.IsVisible)
                {
                    view.Value.Hide();
                }
            }
        }

        // Clears this class's stack, not the base history.
        NavigationHistory2.Clear();
        
        if (ShowStartMenuOnHideAll)
        {
            ShowFirst();
        }
    }

    public void ShowFirst(bool animate = true)
    {
        GoToMenu(StartMenu, null, animate);
    }

    /// <summary>
    /// Looks up only this class's dictionary, filled in its own Awake; an enum value of 3 opens the
    /// menu with Type 3.
    /// </summary>
    public void GoToMenu(Enum type, GUIBuildDataModel dataModel = null)
    {
        if (MenuViewModels.TryGetValue(Convert.ToInt32(type), out var value))
        {
            GoToMenu(value, dataModel);
        }
        else
        {
            Debug.LogError("Couldn't find menu: " + type);
        }
    }

    void GoToMenu(MenuViewModel target, GUIBuildDataModel dataModel = null, bool animate = true)
    {
        if (isHiding)
        {
            Debug.LogWarning("Opening new menu isn't possible when previous one didn't finished hiding process!");
            return;
        }

        if (target == null)
        {
            Debug.LogError("There is no menu view!");
            return;
        }

        if (NavigationHistory2.Count > 0)
        {
            int index = NavigationHistory2.Count - 1;
            var current = NavigationHistory2[index];

            // Same rules as the base: a target already on top is ignored, and a lone matching
            // entry is reshown with its stored data model instead of being pushed.
            if (NavigationHistory2.Count > 1)
            {
                if (current.MenuViewModel == target)
                {
                    return;
                }
            }
            else if (current.MenuViewModel == target)
            {
                Animate(current, true);
                return;
            }
            
            Animate(current, false);
        }

        // Each push stores a new pair, so the same menu can appear at several depths with
        // different data models.
        var newItem = new MenuViewModelWithDataModel(target, dataModel);
        NavigationHistory2.Add(newItem);
        Animate(newItem, true);
    }

    void Animate(MenuViewModelWithDataModel target, bool direction, bool animate = true)
    {
        if (target == null)
        {
            Debug.LogError("There is no menu view!");
            return;
        }

        var canvas = target.MenuViewModel.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.overrideSorting = true;
            // Sorting order follows stack depth; with [A], the hidden A gets 1 and the pushed B
            // gets 2.
            canvas.sortingOrder = NavigationHistory2.Count;
        }

        if (direction)
        {
            // Only the instance event is raised here, with the old type, new type and the entry's
            // data model.
            if (onMenuChanged != null)
            {
                onMenuChanged.Invoke(CurrentType, target.MenuViewModel.Type, target.DataModel);
            }

            CurrentType = target.MenuViewModel.Type;
            Show(target, animate);
        }
        else
        {
            Hide(target.MenuViewModel, animate);
        }
    }

    protected virtual void Show(MenuViewModelWithDataModel mvmwdm, bool animate = true)
    {
        // Prepare runs first and receives the data model even when it is null.
        mvmwdm.MenuViewModel.Prepare(mvmwdm.DataModel);
        mvmwdm.MenuViewModel.Show();

        if (mvmwdm.MenuViewModel.Animator != null && animate)
        {
            mvmwdm.MenuViewModel.Animator.Play(showAnimationName);
        }
    }

    /// <summary>
    /// Sets the isHiding flag shared with the base, so a running hide here also blocks the base's
    /// GoToMenu.
    /// </summary>
    protected virtual void Hide(MenuViewModel menuViewModel, bool animate = true)
    {
        if (menuViewModel.Animator != null && animate)
        {
            isHiding = true;
            menuViewModel.Animator.Play(hideAnimationName);
            StartCoroutine(HideCoroutine(menuViewModel));
        }
        else
        {
            menuViewModel.Hide();
        }
    }

    void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var menu = transform.GetChild(i).GetComponent<MenuViewModel>();

            if (menu)
            {
                // Duplicate Type values among direct children make Add throw.
                MenuViewModels.Add(menu.Type, menu);
            }
        }
    }

    void Start()
    {
        if (HideAllOnStart)
        {
            HideAll(false);
        }

        if (ShowStartMenuOnStart)
        {
            ShowFirst();
        }
    }

    /// <summary>
    /// Waits one frame for Play to take effect, then 90% of the Hide state's length in scaled time,
    /// before hiding and clearing isHiding.
    /// </summary>
    IEnumerator HideCoroutine(MenuViewModel menu)
    {
        yield return null;
        yield return new WaitForSeconds(menu.Animator.GetCurrentAnimatorStateInfo(0).length * 0.9f);
        menu.Hide();
        isHiding = false;
    }
}
