/*
 * Target views for popups; each value is a distinct bit, so values can be combined with OR.
 */
using UnityEngine;

public enum PopupTargetView
{
    GUICommon = 1,
    GUIBuild = 2,
    GUIGameplay = 4,
    ChestView = 8,
}
