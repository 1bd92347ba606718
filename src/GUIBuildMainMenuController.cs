using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Main-menu controller that switches the world camera with menu depth and closes any open editing
/// when a second menu level opens.
/// </summary>
public class GUIBuildMainMenuController : MenuController, IInactiveButtonClickHandler
{
    private Dictionary<string, Func<string>> inactiveClickKeyGenerators;
    private readonly GUIViewType[] viewTypesWithEnabledBaseCamera = new GUIViewType[] { GUIViewType.GUARDIAN_WINDOW };

    public Dictionary<string, Func<string>> InactiveClickKeyGenerators
    {
        get { return inactiveClickKeyGenerators; }
    }

    public override void HideAll(bool animate = true)
    {
        base.HideAll(animate);

        // default value in GUIWindow.CameraMode.TYPE0 parameters - enable window viewer camera
        DestroyableSingleton<CameraController>.instance.Cam.enabled = true;
    }

    protected override void Show(MenuViewModel menu, bool animate = true, GUIViewModel.WindowModeParameters parameters = null)
    {
        base.Show(menu, animate, parameters);

        // Two or more history entries mean a menu is stacked over the base view; only then is the
        // world camera turned off, except for the view types listed in
        // viewTypesWithEnabledBaseCamera.
        if (NavigationHistory.Count >= 2)
        {
            DestroyableSingleton<CameraController>.instance.Cam.enabled = viewTypesWithEnabledBaseCamera.Contains(menu.ViewType);

            // one of the canvas region views with buttons visible, hide them
            Singleton<GUIBuild>.instance.BuildViewButtons.Hide();

            // Editing is stopped before the new window is used, with false passed, so a build view
            // edit cannot stay open under another window.
            if (DestroyableSingleton<Core.BuildManager>.instance.CurrentEditedBuildView)
            {
                // another edit window opened while some build view editing, fix for ui bugs
                DestroyableSingleton<Core.BuildManager>.instance.CurrentEditedBuildView.StopEditing(false);
            }

            if (DestroyableSingleton<Core.BuildManager>.instance.CurrentEditedMapGridElement != null)
            {
                // same as for building, another edit window opened while some map crid element editing, fix for ui bugs
                DestroyableSingleton<Core.BuildManager>.instance.CurrentEditedMapGridElement.CancelEditing(false);
            }

            Singleton<GUIBuild>.instance.InGameChat.HideChat(false);
        }
    }

    protected override void Hide(MenuViewModel menu, bool animate = true)
    {
        // Checked before base.Hide changes the history, so the count still includes the menu being
        // hidden; two or fewer means the base view comes back and needs the camera.
        if (NavigationHistory.Count <= 2)
        {
            // default value in GUIWindow.CameraMode.TYPE0 parameters - enable window viewer camera
            DestroyableSingleton<CameraController>.instance.Cam.enabled = true;
        }

        base.Hide(menu, animate);
    }

    public string GetInactiveClickKey(string buttonKey, Dictionary<string, Func<string>> generatorsDictionary)
    {
        return GUIViewModel.ResolveInactiveButtonClick(buttonKey, generatorsDictionary);
    }

    /// <summary>
    /// Leaves the dictionary empty; until this runs, InactiveClickKeyGenerators returns null.
    /// </summary>
    public void SetupKeyGenerators()
    {
        inactiveClickKeyGenerators = new Dictionary<string, Func<string>>();
    }
}
