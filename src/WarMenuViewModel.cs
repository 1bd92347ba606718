/*
 * Exposes the inspector-chosen war menu type as the integer Type key.
 */
using System;
using UnityEngine;

public class WarMenuViewModel : MenuViewModel {

    public WarMenuViewModelType MenuType;

    public override int Type {
        get
        {
            return (int) MenuType;
        }
    }
}
