/*
 * Keeps a navigation stack of the menu views on its direct children, keyed by their integer Type,
 * and moves between them with "Show" and "Hide" animator states. Awake registers the children, and
 * Start can hide them all and then open StartMenu. GoToMenu hides the top menu and pushes the
 * target, while GoBack pops the top and reshows the one below. While an animated hide runs,
 * isHiding is set and GoToMenu is refused until HideCoroutine clears it. Showing a menu raises
 * onMenuChanged and the static onAnyMenuControllerMenuChanged with the old and new type before
 * CurrentType is updated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[DefaultValueOnAppResetClass]
public class MenuController : MonoBehaviour
{
    public MenuViewModel StartMenu;
    public bool ShowStartMenuOnStart = true;

    public bool ShowStartMenuOnHideAll = true;

    public bool HideAllOnStart = true;

    [HideInInspector]
    public int CurrentType;

    protected bool isHiding;

    protected const string showAnimationName = "Show";
    protected const string hideAnimationName = "Hide";
    [DefaultValueOnAppReset(null)]
    public static event Action<int, int> onAnyMenuControllerMenuChanged;

    public event Action<int, int> onMenuChanged;

    public readonly Dictionary<int, MenuViewModel> MenuViewModels = new Dictionary<int, MenuViewModel>();

    protected List<MenuViewModel> NavigationHistory = new List<MenuViewModel>();

    /// <summary>
    /// Two entries mean one menu is open above the first one; one entry or none counts as the main
    /// menu.
    /// </summary>
    public bool IsAtFirstWindow { get { return NavigationHistory.Count == 2; } }

    public MenuViewModel LastMenu { get { return NavigationHistory.Count > 0 ? NavigationHistory.Last() : null; } }

    public bool IsInMainMenu { get { return NavigationHistory.Count <= 1; } }

    /// <summary>
    /// With two or more entries, pops the top and reshows the new top; otherwise runs
    /// noBackAvailable, or failing that opens StartMenu, which is reshown without a push when it is
    /// already the only entry.
    /// </summary>
    public virtual void GoBack(Action noBackAvailable = null)
    {
        if (NavigationHistory.Count > 1)
        {
            int index = NavigationHistory.Count - 1;
            var current = NavigationHistory[index];
            NavigationHistory.RemoveAt(index);

            Animate(current, false);
            Animate(NavigationHistory[index - 1], true);
        }
        else if (noBackAvailable != null)
        {
            noBackAvailable();
        }
        else if (StartMenu)
        {
            GoToMenu(StartMenu,true);
        }
    }

    /// <summary>
    /// Sets parameters on the menu below the top so they are in place when GoBack shows it again;
    /// GoBackWithClean clears them instead.
    /// </summary>
    public void GoBackWithParams(GUIViewModel.WindowModeParameters parameters)
    {
        if (NavigationHistory.Count > 1)
        {
            var previewMenu = NavigationHistory[NavigationHistory.Count - 2];
            previewMenu.windowModeParameters = parameters;
        }

        GoBack();
    }

    public void GoBackWithClean()
    {
        if (NavigationHistory.Count > 1)
        {
            var previewMenu = NavigationHistory[NavigationHistory.Count - 2];
            previewMenu.windowModeParameters = null;
        }

        GoBack();
    }

    /// <summary>
    /// Hides each visible menu, empties the stack, and may reopen StartMenu through ShowFirst.
    /// </summary>
    public virtual void HideAll(bool animate = true)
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

        NavigationHistory.Clear();
        
        if (ShowStartMenuOnHideAll)
        {
            ShowFirst();
        }
    }
    
    public void HideCurrent(bool animate = true)
    {
        if (animate)
        {
            // CurrentType must be a registered key, or the dictionary lookup throws.
            Hide(MenuViewModels[CurrentType]);
        }
        else
        {
            MenuViewModels[CurrentType].Hide();
        }

        NavigationHistory.Clear();
    }
    
    public void ShowCurrent(bool animate = true)
    {
        GoToMenu(MenuViewModels[CurrentType], animate);
    }
    
    public void ShowFirst(bool animate = true)
    {
        GoToMenu(StartMenu, animate);
    }

    /// <summary>
    /// Converts the enum to its underlying integer, so a member with value 3 opens the menu
    /// registered under Type 3.
    /// </summary>
    public void GoToMenu(Enum type, GUIViewModel.WindowModeParameters wmp = null, bool ignoreLastNavHistoryTarget = false)
    {
        if (MenuViewModels.TryGetValue(Convert.ToInt32(type), out var value))
        {
            GoToMenu(value, true, wmp, ignoreLastNavHistoryTarget);
        }
        else
        {
            Debug.LogError("Couldn't find menu: " + type);
        }
    }

    protected void GoToMenu(MenuViewModel target, bool animate = true, GUIViewModel.WindowModeParameters parameters = null,
        bool ignoreLastNavHistoryTarget = false)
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

        // A target already on top is left alone, except that a lone entry is shown again rather
        // than pushed twice; ignoreLastNavHistoryTarget skips this check so a menu can be pushed
        // on top of itself.
        if (NavigationHistory.Count > 0)
        {
            int index = NavigationHistory.Count - 1;
            var current = NavigationHistory[index];

            if (!ignoreLastNavHistoryTarget)
            {
                if (NavigationHistory.Count > 1)
                {
                    if (current == target)
                    {
                        return;
                    }
                }
                else if (current == target)
                {
                    Animate(current, true, true, parameters);
                    return;
                }
            }
            
            // The outgoing menu is hidden before the push, so with [A] and target B, A gets
            // sorting order 1 and B gets 2.
            Animate(current, false, true, parameters);
        }

        NavigationHistory.Add(target);
        Animate(target, true, true, parameters);
    }

    void Animate(MenuViewModel target, bool direction, bool animate = true, GUIViewModel.WindowModeParameters parameters = null)
    {
        if (target == null)
        {
            Debug.LogError("There is no menu view!");
            return;
        }

        var canvas = target.GetComponent<Canvas>();
        if (canvas != null)
        {
            canvas.overrideSorting = true;
            // Sorting order follows stack depth so later menus draw above earlier ones.
            canvas.sortingOrder = NavigationHistory.Count;
        }

        if (direction)
        {
            if (onMenuChanged != null)
            {
                onMenuChanged.Invoke(CurrentType, target.Type);
            }
            if (onAnyMenuControllerMenuChanged != null)
            {
                onAnyMenuControllerMenuChanged.Invoke(CurrentType, target.Type);
            }

            CurrentType = target.Type;
            Show(target, animate, parameters);
        }
        else
        {
            Hide(target, animate);
        }
    }

    protected virtual void Show(MenuViewModel menu, bool animate = true, GUIViewModel.WindowModeParameters parameters = null)
    {
        // Null parameters leave the menu's earlier windowModeParameters in place.
        if (parameters != null)
        {
            menu.windowModeParameters = parameters;
        }

        menu.Show();

        if (menu.Animator != null && animate)
        {
            menu.Animator.Play(showAnimationName);
        }
    }

    protected virtual void Hide(MenuViewModel menu, bool animate = true)
    {
        if (menu.Animator != null && animate)
        {
            isHiding = true;
            menu.Animator.Play(hideAnimationName);
            StartCoroutine(HideCoroutine(menu));
        }
        else
        {
            menu.Hide();
        }
    }

    /// <summary>
    /// Only direct children are scanned; two with the same Type make Dictionary.Add throw.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var menu = transform.GetChild(i).GetComponent<MenuViewModel>();

            if (menu)
            {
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
    /// The frame wait lets Play take effect before the Hide state's length is read; the menu is
    /// then hidden after 90% of it in scaled time, 0.45 s for a 0.5 s clip.
    /// </summary>
    IEnumerator HideCoroutine(MenuViewModel menu)
    {
        yield return null;
        yield return new WaitForSeconds(menu.Animator.GetCurrentAnimatorStateInfo(0).length * 0.9f);
        menu.Hide();
        isHiding = false;
    }
}
