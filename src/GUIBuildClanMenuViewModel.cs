/*
 * Base for clan sub-menus, reporting its inspector-set ClanMenuType as the integer Type.
 */
using Core.Enums;
using System;
using UIPro;
using UnityEngine;


public class GUIBuildClanMenuViewModel : MenuViewModel
{
    public abstract class ClanMenuMenuModeParametersSet
    {

    }

    public ClanMenuType menuType;

    public override int Type
    {
        get
        {
            return (int)menuType;
        }
    }
}
