/*
 * Menu view model that reports its MenuType field, cast to int, as Type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Coroutine = System.Collections.IEnumerator;

public class GUIBuildViewModel : MenuViewModel
{
    public override int Type => (int) MenuType;
    public GUIBuildViewModelType MenuType;
}
